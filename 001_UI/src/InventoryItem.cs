/*
 * Drives one inventory slot's look and click behaviour through four state methods: Sold,
 * Available, Locked and Repairable. Each one first clears the button's runtime listeners. It then
 * either binds the given action and enables the button, or leaves the button disabled. It also
 * sets which of the price, sold marker, repair marker and action label are shown. The canBuy flag
 * picks between an outlined full-size price with an action label and a plainer price without one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InventoryItem : MonoBehaviour {
	#region Editor
	[SerializeField]
	private Button m_Button;

	[SerializeField]
	private TextMeshProUGUI m_PriceM;
	
	[SerializeField]
	private Material m_NormalFontMaterial;	
	[SerializeField]
	private Material m_OutlineFontMaterial;

	[SerializeField]
	private Image m_Icon;
	/// <summary>
	/// Write-only; the value goes straight into the price text.
	/// </summary>
	public string price {set {m_PriceM.text = value;}}

	[SerializeField]
    private Image m_PriceSold;
	
    [SerializeField]
    private Image m_Repair;

	[SerializeField]
	private TextMeshProUGUI m_BuyM;

	#endregion

	private static Color s_YellowColor = new Color(0.92941177f, 0.8039216f, 0.23529412f, 1f);
	private static Color s_RedColor = new Color(0.73333335f, 0.2901961f, 0.13725491f, 1f);
	private static Color s_WhiteColor = new Color(1f, 1f, 1f, 1f);
	/// <summary>
	/// Colors built from three components get an alpha of 1.
	/// </summary>
	private static Color s_BlueColor = new Color(0.3254902f, 0.17254902f, 0.08627451f);
	private static Color s_BrownColor = new Color(0.41960785f, 0.2509804f, 0.07450981f);
	private static Color s_LockedColor = new Color(0.42745098f, 0.29803923f, 0.23137255f, 1f);

	public Image icon {
		get { return m_Icon; }
		set { m_Icon = value; }
	}

	public Button button { get { return m_Button; } }

    public void Sold(){
		m_Button.onClick.RemoveAllListeners();
		// Disabling the Button component stops clicks even though the slot stays visible.
		m_Button.enabled = false;
		m_Icon.color = s_WhiteColor;
		m_PriceSold.gameObject.SetActive(true);
		m_Repair.gameObject.SetActive(false);
		m_PriceM.gameObject.SetActive(false);
		m_BuyM.gameObject.SetActive(false);
    }

    public void Available(UnityEngine.Events.UnityAction action, bool canBuy = true){
		m_Button.onClick.RemoveAllListeners();
		// Removing first means that calling a state method again replaces the earlier action
		// instead of adding a second one.
		m_Button.onClick.AddListener(action);
		m_Button.enabled = true;

		// The button stays enabled when canBuy is false, so the action still runs on click. Only
		// the price styling and the label change.
		if(canBuy) {
			m_PriceM.fontMaterial = m_OutlineFontMaterial;
			m_PriceM.color  = s_WhiteColor;
			m_PriceM.outlineColor = s_BrownColor;
			m_PriceM.fontStyle = FontStyles.Normal;
			
			m_PriceM.transform.localScale = new Vector3(1,1,1);
			m_BuyM.text = Language.Get("INVNETORY_BUYITEM_TEXT");
			m_BuyM.gameObject.SetActive(true);
		}
		else {
			m_PriceM.fontMaterial = m_NormalFontMaterial;
			m_PriceM.color  = s_BlueColor;
			m_PriceM.fontStyle = FontStyles.Normal;

			m_PriceM.transform.localScale = new Vector3(.8f, .8f, .8f);
			m_BuyM.gameObject.SetActive(false);
		}
		
		m_Icon.color = s_WhiteColor;
		m_PriceSold.gameObject.SetActive(false);
		m_Repair.gameObject.SetActive(false);
		m_PriceM.gameObject.SetActive(true);
	}

    public void Locked(){
		m_Button.onClick.RemoveAllListeners();
		m_Button.enabled = false;

		m_PriceSold.gameObject.SetActive(false);
		m_Repair.gameObject.SetActive(false);
		m_PriceM.gameObject.SetActive(true);
		m_BuyM.gameObject.SetActive(false);


		m_PriceM.fontMaterial = m_NormalFontMaterial;
		m_PriceM.color  = s_BrownColor;
		m_PriceM.fontStyle = FontStyles.Normal;
		m_PriceM.transform.localScale = new Vector3(.8f, .8f, .8f);

		// This is the only state that tints the icon; every other state resets it to white.
		m_Icon.color = s_LockedColor;
    }

    public void Repairable(UnityEngine.Events.UnityAction action, bool canBuy = true){
		m_Button.onClick.RemoveAllListeners();
		m_Button.onClick.AddListener(action);
		m_Button.enabled = true;

		if(canBuy) {
			m_PriceM.fontMaterial = m_OutlineFontMaterial;
			m_PriceM.color  = s_WhiteColor;
			m_PriceM.outlineColor = s_BrownColor;
			m_PriceM.fontStyle = FontStyles.Normal;

			m_PriceM.transform.localScale = new Vector3(1,1,1);
			
			m_BuyM.text = Language.Get("INVNETORY_FIXITEM_TEXT");
			m_BuyM.gameObject.SetActive(true);
		}
		else {
			// Unlike Available, this branch leaves the price's scale and font style as the
			// previous state set them.
			m_PriceM.fontMaterial = m_NormalFontMaterial;
			m_PriceM.color  = s_BlueColor;

			m_BuyM.gameObject.SetActive(false);
		}
		
		m_Icon.color = s_WhiteColor;
		m_PriceSold.gameObject.SetActive(false);
		m_Repair.gameObject.SetActive(true);
		m_PriceM.gameObject.SetActive(true);
    }
}
