/*
 * Deactivates its GameObject on enable unless Util reports a high-end device.
 */
using UnityEngine;

public class QualityEffects : MonoBehaviour 
{	
	void OnEnable()
	{
		if (!Utils.Util.IsHighEndDevice())
        {
			gameObject.SetActive(false);
		}
	}

    void Start()
    {

    }
}
