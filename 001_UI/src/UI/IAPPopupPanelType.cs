/*
 * Names the three kinds of in-app purchase popup panel.
 */
namespace UI
{
	public enum IAPPopupPanelType
	{
		Spins,
		Coins,
		Keys
	}
}
