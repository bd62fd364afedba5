using UnityEngine;


// Resolves an attack with this item when it is touched during attack or steal selection
public class HoverChangeScale : MonoBehaviour
{
    public float hoverScaleFactor = 1.5f;
    public int itemType = -1;
    
    //Called when a finger touches this object
    private void OnFingerDown(FingerDownEvent e)
    {
        if (Core.Singleton<CameraController>.instance.currentState == "Attack" || Core.Singleton<CameraController>.instance.currentState == "Steal")
        {
            // Only types 0 through 4 resolve an attack; the default -1 is rejected, so each
            // instance needs a type set in the inspector.
            if (itemType >= 0 && itemType < 5)
            {
                // The selection sprites are turned off before the attack resolves.
                Core.Singleton<Town.TownManager>.instance.DisableAttackSelectionSprites(false);
                AudioController.Play("sfxBtnClick");
                Core.Singleton<Manager.AttackManager>.instance.ResolveAttack(itemType, -1);
            }
            else
            {
                Debug.Log("Not valid item type");
            }
        }
    }
}
