/*
 * Plays a collected key's flight. On enable it tweens the key to zero scale and to the UI key
 * position from UIManager over one second with BackIn easing, then destroys it. Without a UI
 * position it is destroyed at once.
 */
using Prime31.ZestKit;
using UnityEngine;

public class KeyAchieved : MonoBehaviour
{
    [SerializeField] private Animator m_KeyAnim;

    public void OnEnable()
    {
        // Turned off so the Animator cannot write over the transform the tweens animate.
        m_KeyAnim.enabled = false;
        FlyToUIKey();
    }

    private void MovementFinished()
    {
        Destroy(gameObject);
    }


    void FlyToUIKey()
    {
        transform.ZKlocalScaleTo (Vector3.zero,1.0f).setEaseType (EaseType.BackIn).start ();
        
        Vector3 uiPoint = Vector3.zero;
        if (Core.Singleton<UI.UIManager>.instance.GetUIKeyPos(new Plane(Vector3.back, transform.position), out uiPoint))
        {
            transform.ZKpositionTo (uiPoint,1.0f).setEaseType (EaseType.BackIn).setCompletionHandler (
            t => {
                this.MovementFinished();
            }
            ).start ();
        }
        else
        {
            //ERROR
            Debug.LogError("Really bad stuff going on");
            MovementFinished();
        }
    }
}
