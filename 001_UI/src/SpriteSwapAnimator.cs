/*
 * Plays a frame-by-frame sprite animation on the Image of the same GameObject, choosing the frame
 * from elapsed time rather than by counting updates. Looping animations start by themselves in
 * Start. One-shot ones wait for PlaySpriteAnimation, which restarts the clock and shows the image,
 * and they hide the image again after the last frame.
 */
using UnityEngine;

public class SpriteSwapAnimator : MonoBehaviour
{
    public int framesPerSecond = 6; // Play speed
    public bool loop = true; 

    // ************************************************** private
    private bool playAnim = true;

    public Sprite[] texturesToShow; // Sprite array

    private int index;
    private int nTextures; // # Sprites
    private Renderer theRenderer;
    private float tAcc; // Time

    private UnityEngine.UI.Image diaphragme;
    
    void Start()
    {
        if (this.texturesToShow != null)
        {
            this.nTextures = this.texturesToShow.Length;
        }
        else
        {
            this.nTextures = 0;
        }
        
        diaphragme = GetComponent<UnityEngine.UI.Image>();

        if (loop)
        {
            PlaySpriteAnimation();
        }
        else
        {
            playAnim = false;
        }
    }
    public void PlaySpriteAnimation()
    {
        tAcc = 0f;
        playAnim = true;
        diaphragme.enabled = true;
        
        Debug.Log("PlaySpriteAnimation");
    }

    void Update()
    {
        if (playAnim)
        {
            tAcc += Time.deltaTime;
            // The frame index comes from elapsed time: at 6 fps and 1.2 s the index is 7, and with
            // 5 sprites a loop shows sprite 7 % 5 = 2.
            this.index = (int)(tAcc * framesPerSecond); // ++Frame

            if (!loop)
            {
                // A one-shot run ends once the time-based index passes the last sprite, and the
                // image is hidden.
                if (index >= this.nTextures)
                {
                    playAnim = false;
                    diaphragme.enabled = false;
                }
                else
                {
                    this.index = this.index % this.nTextures; // Overflow control

                    this.diaphragme.sprite = this.texturesToShow[index]; // Img update
                }
            }
            else
            {
                this.index = this.index % this.nTextures; // Overflow control

                this.diaphragme.sprite = this.texturesToShow[index]; // Img update
            }
            
        }
    }
}
