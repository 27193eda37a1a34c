/*
 * Two named sources: LOG (zero, the default) and VIM.
 */
namespace TelbeTia
{
    public enum OmegaVerifyFSFormatSource { LOG, VIM };
}
