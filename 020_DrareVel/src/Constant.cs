namespace DrareVel
{
    /// <summary>Line end of the test-connect reports (018 AldeZo).</summary>
    public static class Constant
    {
        public const string EOL = "\r\n";
    }
}
