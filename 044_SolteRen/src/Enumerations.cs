namespace SolteRen
{
    // Values of the legacy (AT) Exchange rule definitions that SyroRix's ImportATRules reads; only the members it uses.

    /// <summary>Validation status of a legacy rule: 0 new, 1 fixed up, 2 fix-up failed, 3 not found, 4 approved.</summary>
    public enum OmegaValidationStatus
    {
        FinalApproved = 4,
    }

    /// <summary>Critical setting of a legacy rule when its definition holds none.</summary>
    public enum OmegaCriticalStatus
    {
        DoNotCare = 0,
    }

    /// <summary>Recipient kind of a legacy mail flow test rule (SendTo).</summary>
    public enum OmegaRecipientType
    {
        MailboxAddress = 0,
    }
}
