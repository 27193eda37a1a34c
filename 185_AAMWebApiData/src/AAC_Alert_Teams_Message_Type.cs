/*
 * Lists three message formats with fixed int values 0, 1 and 2.
 */
namespace AAMWebApiData
{
    public enum AAC_Alert_Teams_Message_Type : int
    {
        PLAIN_TEXT = 0,
        HTML = 1,
        ADAPTIVE_CARD = 2,
    }
}
