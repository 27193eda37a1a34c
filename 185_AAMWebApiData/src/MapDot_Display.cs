/*
 * Lists five map dot display options; an unset value is zero, which is SE_DISPLAY_NONE.
 */
namespace AAMWebApiData
{
    public enum MapDot_Display
    {
        SE_DISPLAY_NONE = 0,
        SE_DISPLAY_LEFT = 1,
        SE_DISPLAY_RIGHT = 2,
        SE_DISPLAY_TOP = 3,
        SE_DISPLAY_BOTTOM = 4
    }
}
