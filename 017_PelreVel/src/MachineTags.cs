namespace PelreVel
{
    /// <summary>
    /// Tags of a machine (or of one of its ports) as returned by GetMachineTags.
    /// </summary>
    public class MachineTags
    {
        public string tag_1 { get; set; }
        public string tag_2 { get; set; }
        public string tag_3 { get; set; }
    }
}
