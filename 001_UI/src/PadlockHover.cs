/*
 * One tappable padlock in the daily reward scene: on screen DRP a tap asks the daily reward
 * manager to open the ticket for padlockId. Its public methods toggle its collider, show or hide
 * the lock and gift box together, and shake it.
 */
using UnityEngine;

public class PadlockHover : MonoBehaviour
{
    [SerializeField] private GameObject m_Lock;

    [SerializeField] private GameObject m_GiftBox;
    private BoxCollider m_Collider;
    public int padlockId;

    public void ActivatePadLock(bool activate)
    {
        if (m_Collider == null)
        {
            m_Collider = gameObject.GetComponent<BoxCollider>();
        }

        m_Collider.enabled = activate;
    }

    public void Unlock(bool unlock)
    {
        m_Lock.gameObject.SetActive(unlock);
        m_GiftBox.gameObject.SetActive(unlock);
    }

    /// <summary>
    /// Needs an ObjectShake on the same object; a refused open gives a 0.3 shake, a hit effect and
    /// the can't-open sound, while an allowed one gives a 1.0 shake and the gift sound.
    /// </summary>
    public void Shake(bool canOpen = false)
    {

        if (!canOpen)
        {
            gameObject.GetComponent<ObjectShake>().ShakeIt(0.3f);
            Core.Singleton<FXManager>.instance.InstantiateHitFxDR(gameObject.transform);
            AudioController.Play("sfxCantOpen");
        }
        else
        {
            gameObject.GetComponent<ObjectShake>().ShakeIt(1.0f);
            AudioController.Play("sfxOpenGift");
        }
    }

    private void OnFingerDown(FingerDownEvent e)
    {
        if (Core.Singleton<UI.UIManager>.instance.CurrentScreen == UI.UIManager.Screen.DRP)
        {
            Debug.Log("PADLOCK ID SELECTED : " + padlockId);
            Core.Singleton<GameReferences>.instance.dailyRewardManager.OpenDailyTicket(padlockId);
        }
    }
}
