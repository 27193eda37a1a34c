/*
 * Asks for a reset of occurrence state for a machine, relator and rule. GetOccurKeyword uses the
 * same expression as FireEventReq's, so equal inputs give equal keys.
 */
using System.Linq;
using System.Xml.Serialization;

using AAMCommon;

namespace AAMWO
{
    public class ResetEventOccurReq : WOBase
    {
        [XmlElement("MACHINE")]         public string Machine { get; set; }
        [XmlElement("RELATOR")]         public string Relator { get; set; }
        [XmlElement("RULE")]            public string Rule { get; set; }
        [XmlElement("FIRE_INDIVIDUAL")] public bool Fire_Individual { get; set; }

        [XmlArray("KEYWORDS")]
        [XmlArrayItem("KEYWORD")]
        public string[] Keywords { get; set; }

        public string GetOccurKeyword()
        {
            // Keywords has no initializer, so when it is null or empty in individual mode the
            // result is null.
            return Fire_Individual ? Keywords?.FirstOrDefault() : "{MULTIPLE}";
        }
    }
}
