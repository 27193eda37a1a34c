/*
 * Declares one delegate type that turns a string into another string.
 */
namespace ElsaLia
{
    /// <summary>
    /// Any method taking one string and returning a string fits.
    /// </summary>
    public delegate string delegateAssemblyPrefix2Vendor(string assemblyPrefix);
}
