/*
 * A clickable pickup that, once collected, freezes its physics and tweens toward a position given
 * by UIManager.GetCatPos. It then destroys itself and raises the static OnPick event with its
 * island level, category and level. Pick collects after a three-second delay, while a click
 * cancels that delay and collects at once. Enabled instances are tracked in the shared pickups
 * list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using Config;
using Core;
using UI;
using Network;
using Prime31.ZestKit;
public class CatPickup : MonoBehaviour, IPointerClickHandler
{
    public int islandLevel = 0;
    public int category = 0;
    public int level = 0;
    public static Action<int,int,int> OnPick = null;
    public static List<CatPickup> pickups = new List<CatPickup>();

    #region IPointerClickHandler implementation

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // Clears a pending delayed DoPick so the pickup isn't collected twice.
        CancelInvoke();
        DoPick();
    }

    #endregion
    public void Pick()
    {
        Invoke("DoPick",3);
    }
    private void OnEnable()
    {
        pickups.Add(this);
    }
    private void OnDisable()
    {
        pickups.Remove(this);
    }
    void FinishPick()
    {
        Destroy(gameObject);
        AudioController.Play("sfxXp");
        Client.instance.SuperRefresh(-1);
        if (OnPick != null)
        {
            OnPick(islandLevel,category,level);
        }
    }
    void DoPick()
    {
        var rb = GetComponent<Rigidbody>();
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        // Once it is kinematic and its collider is disabled, the body stops reacting to physics,
        // so only the tween moves it.
        rb.isKinematic = true;
        var col = GetComponent<BoxCollider>();
        col.enabled = false;
        var pos = Vector3.zero;
        if( Singleton<UIManager>.instance.GetCatPos(new Plane(Vector3.back, transform.position),out pos) == true)
        {
                    transform
                    .ZKpositionTo(pos, 1f)
                    .setEaseType(EaseType.BackIn)
                    .setCompletionHandler(t => {
							FinishPick();
							})
							.start();
        }
        else
        {
            Debug.LogError("Really bad stuff going on");
            FinishPick();
        }
    }
}
