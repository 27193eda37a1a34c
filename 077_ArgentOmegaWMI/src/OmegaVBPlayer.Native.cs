// Gap: the native half of OmegaVBPlayer (the C++ VBScript host NativeVBPlayer and the delegate types of its
// callbacks) is not in the tree, and no VBScript engine runs here: there is never a native player to free.
namespace ArgentOmegaWMI
{
    public delegate void fnEventHandle(string message);
    public delegate void fnPredictorHandle(string instance, double value);
    public delegate void fnMessageHandle(string message);
    public delegate string fnParamHandle(string name);
    public delegate string fnGetCMDBXVarHandle(string name);
    public delegate string fnGetCMDBXExtraVarHandle(string name, string vendor);

    public struct NativeVBPlayer
    {
    }

    public partial class OmegaVBPlayer
    {
        private unsafe void FreeNativePlayer()
        {
            this.m_pNativePlayer = null;
        }
    }
}
