/*
 * Declares two plain enums, FXEventType and FXFlyingType; FXFlyingType includes a NONE member.
 */
namespace UI
{
	public enum FXEventType
	{
		BUTTON_DOWN,
		BUTTON_UP,
		PLAY,
	}
	
	public enum FXFlyingType
	{
		NONE,
		ESSENCE,
		EMERALDS,
		ENERGY,
		PLAYER_XP,
		GENERIC
	}
}
