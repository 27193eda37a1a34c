using DrareVel.LinqHelper;
using DrareVel.SCM2.Services;
using ObleDor;
using DrareVel.Common;

namespace ZenriZo
{
    public partial class AuditEventFieldMap
    {
    }
}
