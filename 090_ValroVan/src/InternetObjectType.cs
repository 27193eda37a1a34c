/*
 * Kinds of internet service object; member values follow declaration order from zero.
 */
namespace ValroVan
{
    public enum InternetObjectType
    {
        URL,
        Mail,
        FTP,
        ping
    }
}
