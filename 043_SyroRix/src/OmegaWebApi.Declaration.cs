using DrareVel;

namespace SyroRix
{
    public partial class OmegaWebApi : MyMarshalByRefObject, TellaVo.OmegaWebApiInterface
    {
    }
}
