/*
 * Lists the four kinds of brag: a steal or three attack outcomes.
 */
using Utils;


namespace Utils
{
	public enum BragTypes
	{
		Steal,
		AttackWithShield,
		AttackAndDamage,
		AttackAndDestroy
	};
}
