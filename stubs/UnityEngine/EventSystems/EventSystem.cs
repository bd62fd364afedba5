// Stand-in for the engine's EventSystem: no input is read; `current` is the event system that was
// enabled last (it stays current while disabled, so `current.enabled` tells whether input is on).
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static EventSystem s_Current;

		public static EventSystem current
		{
			get { return s_Current; }
			set { s_Current = value; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_Current = this;
		}

		protected override void OnDisable()
		{
			if (s_Current == this)
			{
				s_Current = Other() ?? this;
			}
			base.OnDisable();
		}

		protected override void OnDestroy()
		{
			if (ReferenceEquals(s_Current, this))
			{
				s_Current = Other();
			}
			base.OnDestroy();
		}

		EventSystem Other()
		{
			foreach (EventSystem system in FindObjectsOfType<EventSystem>())
			{
				if (!ReferenceEquals(system, this) && system && system.isActiveAndEnabled)
				{
					return system;
				}
			}
			return null;
		}
	}
}
