/*
 * Names four corner placements for a logo, with explicit values 0 to 3.
 */
namespace AlriRio
{
	public enum LogoPosition
	{
		TOP_RIGHT = 0,
		TOP_LEFT = 1,
		BOTTOM_RIGHT = 2,
		BOTTOM_LEFT = 3
	}
}
