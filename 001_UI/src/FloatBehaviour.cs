using UnityEngine;
/// <summary>
/// Behaviour that allows the given object to bob up and down in a constant linear motion.
/// </summary>
public class FloatBehaviour : MonoBehaviour {

	private float originalY;
	public float initialOffset = 0.0f;
	public bool floating = true;
	public float floatStrength = 0.15f;
	void Start () {
		// The start height is read once, so moving the object later in Y is undone while floating.
		originalY = transform.position.y;
	}

	void Update () {
		if (floating) {
			// Bobs 0.1 above the start height plus initialOffset, within plus or minus
			// floatStrength, one cycle every 2π seconds.
			transform.position = new Vector3 (transform.position.x, originalY + 0.1f + initialOffset+ ((float)System.Math.Sin (Time.time) * floatStrength), transform.position.z);
		}
	}

	// Stops the object from bobbing
	public void DisableFloatingBehaviour() {
		floating = false;
	}

}
