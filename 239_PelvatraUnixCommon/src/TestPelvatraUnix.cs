// Stand-in for the Unix agent client (namespace PelvatraUnixCommon), which the tree does not hold: the secure
// agent and relay protocols are not in the first commit, so these classes only report that no agent answered.
using System;
using System.ComponentModel;
using NorviRa;

namespace PelvatraUnixCommon
{
    public enum UnixErrorType
    {
        [Description("No Error")] None,
        [Description("Unix Agent Not Available")] AgentNotAvailable,
    }

    public static class UnixErrorTypeExtension
    {
        public static string GetDescription(this UnixErrorType e)
        {
            var f = typeof(UnixErrorType).GetField(e.ToString());
            var a = f == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute));
            return a?.Description ?? e.ToString();
        }
    }

    /// <summary>Runs a script on a Unix node through an agent and keeps its output.</summary>
    public abstract class TestPelvatraUnix
    {
        protected readonly OmegaCMDBXEntity node;
        protected readonly string source;

        protected TestPelvatraUnix(OmegaCMDBXEntity node, string source) { this.node = node; this.source = source; }

        public string OutputString { get; protected set; }

        public virtual bool ExecuteScript(string script, ref string reason, out int iRC, out UnixErrorType e)
        {
            iRC = -1;
            e = UnixErrorType.AgentNotAvailable;
            OutputString = string.Empty;
            return false;
        }
    }

    public class TestSecureAgent : TestPelvatraUnix
    {
        public bool bScriptAgent { get; }
        public TestSecureAgent(OmegaCMDBXEntity node, string source, bool bScriptAgent) : base(node, source) { this.bScriptAgent = bScriptAgent; }
    }

    public class TestRelay : TestPelvatraUnix
    {
        public string relay_host { get; set; }
        public bool bSequential { get; set; }
        public TestRelay(OmegaCMDBXEntity node, string source) : base(node, source) { }
    }
}
