/*
 * Shows a count, hiding the whole badge whenever the count isn't positive.
 */
using UnityEngine;
using TMPro;

public class Badge : MonoBehaviour {
    [SerializeField]
    TextMeshProUGUI m_Text;

	public void Set(int num)
    {
        gameObject.SetActive(num > 0);
        m_Text.text = num.ToString();
    }
}
