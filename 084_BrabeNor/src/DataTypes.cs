namespace BrabeNor
{
    /// <summary>
    /// Generic SNMP trap types
    /// </summary>
    public enum SSNMPGenericTrap
    {
        /// <summary>
        /// ColdStart trap signifies that the SNMPv2 entity, acting in an agent role, is reinitializing itself and that its configuration may have been altered.
        /// </summary>    
        coldStart = 0,

        /// <summary>
        /// WarmStart trap signifies that the SNMPv2 entity, acting in an agent role, is reinitializing itself such that its configuration is unaltered.
        /// </summary>
        warmStart = 1,

        /// <summary>
        /// LinkDown trap signifies that the SNMPv2 entity, acting in an agent role, recognizes a failure in one of the communication links represented in the agent's configuration.
        /// </summary>  
        linkDown = 2,

        /// <summary>
        /// LinkUp trap signifies that the SNMPv2 entity, acting in an agent role, recognizes that one of the communication links represented in the agent's configuration has come up.
        /// </summary>   
        linkUp = 3,

        /// <summary>
        /// AuthenticationFailure trap signifies that the SNMPv2 entity, acting in an agent role, is the addressee of a protocol message that is not properly authenticated.  While implementations of the SNMPv2 must be capable of generating this trap, they must also be capable of suppressing the emission of such traps via an implementation-specific mechanism.
        /// </summary>    
        authenticationFailure = 4,

        /// <summary>
        /// EGPNeighborLoss trap signifies that an EGP neighbor for whom the SNMPv2 entity was an EGP peer has been marked down and the peer relationship no longer obtains. 
        /// </summary>   
        egpNeighborLoss = 5,

        /// <summary>
        /// EnterpriseSpecific trap signifies that the SNMPv2 entity, acting in an agent role, recognizes that something happened that is specific to the enterprise.
        /// </summary>
        enterpriseSpecific = 6
    }

    /// <summary>
    /// Sends an email
    /// </summary>
    /// <param name="recipients">semicolon separated email recipients</param>
    /// <param name="subject">email subject</param>
    /// <param name="message">email body</param>  
    public delegate void SendEmail(string recipients, string subject, string message);

    /// <summary>
    /// Replaces macros in notification recipients
    /// </summary>
    /// <param name="recipients">Replaced semicolon separated email recipients</param>
    public delegate void ReplaceRecipientMacro(ref string recipients);
}
