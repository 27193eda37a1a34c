/*
 * Declares the log4net logger shared by the OmegaWebApi partial class.
 */
namespace DrateVo
{
    public partial class OmegaWebApi
    {
        internal static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
