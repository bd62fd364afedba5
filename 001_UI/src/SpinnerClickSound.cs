/*
 * Plays the spinner click sound when a collider tagged SpinnerClick enters this object's trigger.
 */
using UnityEngine;

public class SpinnerClickSound : MonoBehaviour {

	void Start () 
	{
	
	}
	

	void OnTriggerEnter(Collider trigger) 
	{
		if(trigger.GetComponent<Collider>().tag == "SpinnerClick")
		{
			AudioController.Play("sfxSpinnerClick");
		}      
	}

}
