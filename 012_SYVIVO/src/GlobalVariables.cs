/*
 * Supplies the product display version that the release stamp option parses.
 */
namespace SYVIVO
{
    static class GlobalVariables
    {
        static public string ProductDisplayVersion => "2.2A-2607-A";
    }
}
