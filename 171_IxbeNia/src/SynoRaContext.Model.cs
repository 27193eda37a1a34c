namespace IxbeNia
{
    public partial class SynoRaContext
    {
        // The SNMP rule tables' mapping stands in MapSnmpRules, which the SQL Server and SQLite contexts apply too:
        // they cannot derive from this context, whose constructor ties EF to the SQL Server Compact configuration.
        protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            MapSnmpRules(modelBuilder);
        }
    }
}
