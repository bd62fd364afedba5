/*
 * Moves a projectile along a computed ballistic arc from this object toward a target, spinning its
 * child on the way. Launch turns off the rigidbody's mass and gravity, subscribes to
 * TownProjectile collisions and starts the flight coroutine. A collision hands the body back to
 * physics with an impulse. SetPosAsInitial later restores the body and the saved start position
 * and drops the subscription.
 */
using UnityEngine;
using System.Collections;

public class LaunchObject : MonoBehaviour
{

	[SerializeField]
	private Transform m_Projectile;
	[SerializeField]
	private Transform m_ProjectileChild;
    [SerializeField]
    private float m_FiringAngle = 45.0f;
    [SerializeField]
    private float m_Gravity = 9.8f;

	[SerializeField]
	private Rigidbody m_ProjectileRigid;

	[SerializeField]
	private Vector3 m_InitOffset;
	[SerializeField]
	private Vector3 m_FinalOffset;

	[SerializeField]
	private Vector3 m_RotateFactor;

	private Vector3 m_initialPosition;

	private bool m_enableMovement;

	public Coroutine Launch(Transform targetPosition)
	{
		m_ProjectileRigid.mass	= 0;
		m_ProjectileRigid.useGravity = false;
		m_enableMovement = true;
		TownProjectile.OnCollisionWithProjectile += HandleOnCollisionWithProjectile;
		return StartCoroutine(LaunchingObject(targetPosition));
	}

	// A flight cut short by disabling or destroying the launcher leaves no handler behind.
	void OnDisable()
	{
		TownProjectile.OnCollisionWithProjectile -= HandleOnCollisionWithProjectile;
	}

	void HandleOnCollisionWithProjectile (GameObject obj)
	{
		m_ProjectileRigid.mass	= 20;
		m_ProjectileRigid.useGravity = true;
		m_ProjectileRigid.AddForce(30.0f,80.0f,-50.0f,ForceMode.Impulse);
		m_enableMovement = false;
		Invoke ("SetPosAsInitial", 2.0f);
	}

    IEnumerator LaunchingObject(Transform targetPosition)
    {
		// Saved so SetPosAsInitial can put the projectile back where it stood before launch, not
		// at the launch offset.
		m_initialPosition = m_Projectile.transform.position;
        m_Projectile.position = transform.position + m_InitOffset;
		Vector3 finalPosition = targetPosition.position + m_FinalOffset;

        float targetDistance = Vector3.Distance(m_Projectile.position, finalPosition);
        // The range formula solved for speed squared. With 45 degrees, gravity 9.8 and a 10-unit
        // distance, sin(90°)=1 gives 98, whose root 9.9 makes Vx = Vy ≈ 7.0. The flight then lasts
        // 10/7 ≈ 1.43 s, which equals 2·Vy/g, so the arc ends at launch height.
        float projectileVelocity = targetDistance / (Mathf.Sin(2.0f * m_FiringAngle * Mathf.Deg2Rad) / m_Gravity);
        float Vx = Mathf.Sqrt(projectileVelocity) * Mathf.Cos(m_FiringAngle * Mathf.Deg2Rad);
        float Vy = Mathf.Sqrt(projectileVelocity) * Mathf.Sin(m_FiringAngle * Mathf.Deg2Rad);

        float flightDuration = targetDistance / Vx;
        
		// Translate works in local space, so facing the target makes local z the travel direction
		// and local y the arc height.
		m_Projectile.rotation = Quaternion.LookRotation(finalPosition - m_Projectile.position);
		float elapseTime = 0;
        while (elapseTime < flightDuration)
        {
			if(m_enableMovement)
            	m_Projectile.Translate(0, (Vy - (m_Gravity * elapseTime)) * Time.deltaTime, Vx * Time.deltaTime);
			
			m_ProjectileChild.Rotate(m_RotateFactor);
            elapseTime += Time.deltaTime;
            yield return null;
        }
		// After a collision the delayed SetPosAsInitial from the handler does the reset, so it is
		// skipped here.
		if (m_enableMovement) {
			SetPosAsInitial();
		}
    }
    
	public void SetPosAsInitial()
	{
		TownProjectile.OnCollisionWithProjectile -= HandleOnCollisionWithProjectile;
		m_ProjectileRigid.mass = 0;
		m_ProjectileRigid.velocity = Vector3.zero;
		m_ProjectileRigid.useGravity = false;
		m_Projectile.transform.position = m_initialPosition;
	}
}
