// Stand-in for the engine's physics: a plain stand-in. Rigidbody keeps its velocities, forces and
// torques change them, and each fixed step turns the body by its angular velocity and lets both
// velocities decay to rest; raycasts hit nothing.
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1
	}

	public class Collider : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 m_Size = Vector3.one;

		public Vector3 center { get; set; }

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}
	}

	public class Collision
	{
		public Collision(GameObject gameObject)
		{
			this.gameObject = gameObject;
		}

		public GameObject gameObject { get; private set; }

		public Transform transform
		{
			get { return gameObject ? gameObject.transform : null; }
		}
	}

	public struct RaycastHit
	{
		public Collider collider
		{
			get { return null; }
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5)
		{
			hitInfo = default(RaycastHit);
			return false;
		}
	}

	public class Rigidbody : Component
	{
		// Fraction of the velocities lost per second; a spun wheel comes to rest in about 3 s.
		const float c_Drag = 2f;
		// Below this speed a body is at rest.
		const float c_RestSpeed = 0.05f;
		// The engine's default cap on angular speed (radians per second).
		const float c_MaxAngularSpeed = 7f;

		float m_Mass = 1f;
		bool m_UseGravity = true;

		static Rigidbody()
		{
			StandIn.Engine.physicsStep += Step;
		}

		public Vector3 velocity { get; set; }

		public Vector3 angularVelocity { get; set; }

		public bool isKinematic { get; set; }

		public bool useGravity
		{
			get { return m_UseGravity; }
			set { m_UseGravity = value; }
		}

		public float mass
		{
			get { return m_Mass; }
			set { m_Mass = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic)
			{
				velocity = velocity + Change(force, mode);
			}
		}

		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			AddForce(new Vector3(x, y, z), mode);
		}

		// The torque is in the body's own axes; the mass stands in for the inertia.
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic)
			{
				angularVelocity = angularVelocity + Change(transform.rotation * torque, mode);
			}
		}

		public void Sleep()
		{
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}

		Vector3 Change(Vector3 amount, ForceMode mode)
		{
			Vector3 change = amount / Mathf.Max(m_Mass, 1e-7f);
			return mode == ForceMode.Force ? change * Time.fixedDeltaTime : change;
		}

		static void Step(float deltaTime)
		{
			float keep = Mathf.Max(0f, 1f - c_Drag * deltaTime);
			foreach (Rigidbody body in FindObjectsOfType<Rigidbody>())
			{
				if (!body || body.isKinematic)
				{
					continue;
				}
				Vector3 spin = body.angularVelocity;
				float speed = spin.magnitude;
				if (speed > c_MaxAngularSpeed)
				{
					spin = spin * (c_MaxAngularSpeed / speed);
					speed = c_MaxAngularSpeed;
				}
				if (speed > 0f)
				{
					Transform t = body.transform;
					t.rotation = Quaternion.AngleAxis(speed * deltaTime * Mathf.Rad2Deg, spin / speed) * t.rotation;
				}
				spin = spin * keep;
				Vector3 move = body.velocity * keep;
				body.angularVelocity = spin.magnitude < c_RestSpeed ? Vector3.zero : spin;
				body.velocity = move.magnitude < c_RestSpeed ? Vector3.zero : move;
			}
		}
	}
}
