using UnityEngine;
public class TargetSelection : MonoBehaviour {

	public float hoverScaleFactor = 1.5f;
	Vector3 originalScale= Vector3.one;
	// Use this for initialization
	void Start () {
		originalScale=transform.localScale;
	}

	// Update is called once per frame
	void Update () {
		if (isTouched())
		{
			transform.localScale=hoverScaleFactor*originalScale;
		}
		else
		{
			transform.localScale=originalScale;
		}
	}
	/// <summary>
	/// True only on the frame the first touch begins and its ray hits this object's collider. The
	/// enlarged scale therefore lasts one frame.
	/// </summary>
	public bool isTouched()
	{
		bool istouch = false;

		if (Input.touchCount > 0){

			if (Input.GetTouch(0).phase == TouchPhase.Began){
				Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit) && hit.collider.gameObject == gameObject){
					istouch = true;
				}
			}
		}
		return istouch;

	}
}
