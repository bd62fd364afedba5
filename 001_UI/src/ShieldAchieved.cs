/*
 * Flies a shield object into the UI shield counter and then removes it. On enable the shield
 * animation stops, and the object shrinks to zero while moving to the counter's position, both
 * over one second. When the move ends, or at once if no target is found, the object is destroyed
 * and the client refreshes.
 */
using UnityEngine;
using Network;
using Core;
using Prime31.ZestKit;

public class ShieldAchieved : MonoBehaviour
{
    [SerializeField]
    private Animator m_ShieldAnim;

    public void OnEnable()
    {
        m_ShieldAnim.enabled = false;
        FlyToUIShields();
    }

    private void MovementFinished()
    {
        Destroy(gameObject);

        // Client refresh in order to refresh the number of shields when we gain or lose em shop
        Client.instance.SuperRefresh(-1);
    }

    private void FlyToUIShields()
    {
        transform.ZKlocalScaleTo(Vector3.zero, 1.0f).setEaseType(EaseType.BackIn).start();

        Vector3 endPos = Vector3.zero;
        // The target is projected onto a plane facing back through the shield's current position.
        if (UI.UIManager.instance.GetUIShieldsPos(new Plane(Vector3.back, transform.position),
                                                                    out endPos))
        {
            transform.ZKpositionTo(endPos, 1.0f).setEaseType(EaseType.BackIn).setCompletionHandler((t) =>
            {
                MovementFinished();
            }).start();
        }
        else
        {
            Debug.LogError("Really bad stuff going on");

            MovementFinished();
        }
    }
}
