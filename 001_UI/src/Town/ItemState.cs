/*
 * States of a town item; Undefined is zero, so it is the enum default.
 */
namespace Town
{
    public enum ItemState
    { 
		Undefined = 0,
		Normal = 1,
		Locked = 2,
		Bought = 3,
		Damaged = 4,
		Destroyed = 5
	};
}
