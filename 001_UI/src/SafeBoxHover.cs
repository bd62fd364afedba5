/*
 * Tappable safe box in the daily reward scene whose response depends on two flags set from
 * outside. On screen DR or DRSBox, a tap moves to the strong box when not near it, calls
 * OpenSpecialPrice when near and allowed, and otherwise shakes with the can't-open sound.
 */
using UnityEngine;
using TMPro;

public class SafeBoxHover : MonoBehaviour
{
    [SerializeField] private TextMeshPro m_DaysLeftText;
    private BoxCollider m_Collider;

    private bool canOpen;
    private bool nearSafeBox;

    public void ActivateSafeBox(bool activate)
    {
        if (m_Collider == null)
        {
            m_Collider = gameObject.GetComponent<BoxCollider>();
        }

        m_Collider.enabled = activate;
    }

    public void SetCanOpen(bool aValue)
    {
        canOpen = aValue;
    }

    public void SetNearSafeBox(bool aValue)
    {
        nearSafeBox = aValue;
    }

    public void SetRemainigDaysText(string text)
    {
        m_DaysLeftText.text = text;
    }

    private void Shake()
    {
        gameObject.GetComponent<ObjectShake>().ShakeIt(0.2f);
        AudioController.Play("sfxCantOpen");
    }

    private void OnFingerDown(FingerDownEvent e)
    {
        if (Core.Singleton<UI.UIManager>.instance.CurrentScreen == UI.UIManager.Screen.DR ||
            Core.Singleton<UI.UIManager>.instance.CurrentScreen == UI.UIManager.Screen.DRSBox)
        {
            // Checked first, so canOpen only matters once nearSafeBox is set; both start false, so
            // a tap travels unless SetNearSafeBox(true) was called before.
            if (!nearSafeBox)
            {
                Core.Singleton<GameReferences>.instance.dailyRewardManager.GoToStrongBox();
            }
            else if (canOpen)
            {
                Core.Singleton<GameReferences>.instance.dailyRewardManager.OpenSpecialPrice();
            }
            else
            {
                Shake();
            }
        }
    }
}
