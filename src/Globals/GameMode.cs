/*
 * Declares three game mode states, numbered 0, 1 and 2 in order.
 */
namespace Globals
{
	public enum GameMode
	{
		GameModeinit,
		GameModeInitStart,
		GameModeStart
	}
}
