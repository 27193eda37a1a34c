/*
 * Plain data holder for a node's name, alternative IP address, alias, OS, type, subtype, location
 * and contact, all as settable strings with no logic.
 */
namespace PelreVel
{
    public class OmegaCMDBXSelectNode2
    {
        public string name { get; set; }

        public string alternative_ipaddress { get; set; }

        public string @alias { get; set; }

        public string OS { get; set; }

        public string type { get; set; }

        public string subtype { get; set; }

        public string location { get; set; }

        public string contact { get; set; }
    }
}
