namespace AAMHelper
{
    /// <summary>
    /// When an item of an e-mail (or SMS) address macro applies, by the tier of the alert being sent
    /// (value_1/value_2 of the item); FALLBACK is the address used when no other item applies.
    /// </summary>
    public enum EmailMacroItemOption
    {
        ALWAYS = 0,
        HIGHER_TIER_THAN = 1,
        EQUAL_TIER_AS = 2,
        LOWER_TIER_THAN = 3,
        WITHIN_TIER_OF = 4,
        TIERLESS_THAN = 5,
        FALLBACK = 6,
    }
}
