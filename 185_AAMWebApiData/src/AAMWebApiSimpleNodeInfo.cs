/*
 * Describes a node by its name, alias, type, subtype and licensed product names.
 */
namespace AAMWebApiData
{
    public class AAMWebApiSimpleNodeInfo
    {
        public string name { get; set; }
        public string alias { get; set; }
        public string type { get; set; }
        public string subtype { get; set; }
        public string[] licensed_products { get; set; }
    }
}
