// Gap: the native half of AAMVBPlayer (the C++ VBScript host NativeVBPlayer and its delegate types) is not in the tree.
// No VBScript engine runs here: Run reports that in `error` and returns false, as the player does on a failed script.
using System;

namespace LorvoRa {
    public delegate void fnMessageHandle(string message);
    public delegate string fnParamHandle(string name);
    public delegate string fnGetCMDBXVarHandle(string name);
    public delegate string fnGetCMDBXExtraVarHandle(string name, string vendor);

    public struct NativeVBPlayer
    {
    }

    public partial class AAMVBPlayer
    {
        private unsafe void DestroyNativePlayer()
        {
            this.m_pNativePlayer = null;
        }

        public bool Run(string script)
        {
            this.m_ErrorStatus = true;
            this.m_error = "The native VBScript player (NativeVBPlayer) is not available in this build";
            return false;
        }
    }
}
