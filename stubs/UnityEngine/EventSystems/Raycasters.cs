// Stand-in for the engine's raycasters (UnityEngine.EventSystems): nothing is rendered, so a
// raycast hits nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
	}

	public class PhysicsRaycaster : BaseRaycaster
	{
		public LayerMask eventMask { get; set; }

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) {}
	}
}
