/*
 * Holds one OID-to-type pair; LoadDetection deserializes a list of these from JSON.
 */
namespace DalbeVel
{
    public class DetectMib
    {
        public DetectMib()
        {
        }

        public string oid { get; set; }
        public string type { get; set; }
    }
}
