/*
 * Decides how a route picks the node for its next spawn.
 */
namespace Uncle
{
	public enum SpawnOrder
	{
		Random,
		Sequential
	}
}
