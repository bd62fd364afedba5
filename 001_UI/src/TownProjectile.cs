/*
 * On each collision, spawns an impact at the hit object's pose facing this projectile and plays a
 * shield sound, then raises a static event with the hit object.
 */
using UnityEngine;
using System;
using Town;

public class TownProjectile : MonoBehaviour {

	[SerializeField] private GameObject impactPrefab;
	private GameObject impactGO;

    public static event Action<GameObject> OnCollisionWithProjectile;

    public void OnCollisionEnter(Collision collision)
    {
        CreateImpact(collision.transform);
        if (OnCollisionWithProjectile != null)
        {
            OnCollisionWithProjectile(collision.gameObject);
        }

    }

    private void CreateImpact(Transform collisionTransform)
    {
        impactGO = Instantiate(impactPrefab, collisionTransform.transform.position, collisionTransform.transform.rotation) as GameObject;

        AudioController.Play("sfxShieldCollision");

        impactGO.transform.LookAt(transform);

        // Keeps the world pose while reparenting; needs TownManager to hold an attack town.
        impactGO.transform.SetParent(TownManager.instance.GetAttackParent(), true);

    }


}
