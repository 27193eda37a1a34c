/*
 * Pairs a location key with a display name, both as settable strings with no validation.
 */
namespace NorviRa
{
    public class AZLocation
    {
        public string Location { get; set; }
        public string DisplayName { get; set; }
    }
}
