/*
 * Kinds of town item, each fixed to an explicit integer value.
 */
namespace Town
{
	public enum ItemType
	{
		landscape = 0,
		monument = 1,
		pet = 2,
		home = 3,
        native = 4
	}
}
