/*
 * Scrolls one texture on the renderer's material at materialIndex by adding uvAnimationRate times
 * frame time to an offset each frame. The offset keeps growing while the renderer is disabled.
 */
using UnityEngine;

public class ScrollBehaviour : MonoBehaviour {

    public int materialIndex = 0;
    public string textureName = "_MainTex";
    public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);

    Vector2 uvOffset = Vector2.zero;

    void LateUpdate()
    {
        uvOffset += (uvAnimationRate * Time.deltaTime);
        if (GetComponent<Renderer>().enabled)
        {
            GetComponent<Renderer>().materials[materialIndex].SetTextureOffset(textureName, uvOffset);
        }
    }
}
