using ObleDor;

namespace ZenriZo
{
    public partial class AuditEventFieldMap
    {
    }
}
