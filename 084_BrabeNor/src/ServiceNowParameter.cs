/*
 * Holds a single name and value pair as two settable strings.
 */
namespace BrabeNor
{ 
   public class ServiceNowParameter
            {
                public string name { get; set; }
                public string value { get; set; }
            }
}
