/*
 * An audit entity that adds no members to DbAuditTableBase.
 */
using GarroLia;

namespace ArgentGSO_DATA.Models
{
    public class OmegaAuditTable : DbAuditTableBase
    {
    }
}
