/*
 * Cycles the renderer's main texture through texturesToShow at six frames per second, chosen from
 * total game time. For example, Time.time 2.5 with four textures gives 15 % 4 = 3. An empty or
 * missing array shows nothing.
 */
using UnityEngine;
public class TextureSwapAnimator : MonoBehaviour {

	public Texture2D[] texturesToShow;
	int framesPerSecond = 6;
	int index;
	int nTextures;
	Color originalColour;
	Renderer theRenderer;
	float tAcc;

	void Start () 
	{
		
		if (texturesToShow != null) {
			nTextures = texturesToShow.Length;
		} else {
			nTextures = 0;
		}
		tAcc = 0f;
		theRenderer = GetComponent<Renderer> ();
	
	}
	void Update () 
	{

		tAcc += Time.deltaTime;
		if (nTextures == 0) {
			return;
		}
		index = (int)(Time.time * framesPerSecond);
		index = index % nTextures;
    		theRenderer.material.mainTexture=texturesToShow [index];
		
		
	}
}
