/*
 * Jitters a transform's local position around a captured rest point, then snaps it back once a
 * time budget runs out. ShakeIt stores the current position and the budget and raises the flag.
 * Update then offsets the position randomly each frame, counting the budget down, and finally
 * restores the position and clears the flag.
 */
using UnityEngine;

public class ObjectShake : MonoBehaviour
{
    public Transform objTransform;
    public float shake;
    public float shakeAmount = 0.2f;
    public float decreaseFactor = 1f;
    public bool shakeIt = false;

    private Vector3 originalPos;

    void Awake()
    {
        if (objTransform == null)
        {
            objTransform = (Transform)GetComponent(typeof(Transform));
        }
    }

    void OnEnable()
    {
        originalPos = objTransform.localPosition;
    }

    public void ShakeIt(float shakePower)
    {
        // Calls are ignored while a shake runs, so the rest point is never taken from a displaced
        // position.
        if(!shakeIt)
        {
            shake = shakePower;
            originalPos = objTransform.localPosition;
            shakeIt = true;
        }
    }

    void Update()
    {
        if (shakeIt == true)
        {
            if (shake > 0)
            {
                objTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

                // With shakePower 1 and decreaseFactor 1 the shake lasts about one second; a
                // decreaseFactor of 2 halves that.
                shake -= Time.deltaTime * decreaseFactor;
            }
            else
            {
                shake = 0f;
                objTransform.localPosition = originalPos;
                shakeIt = false;
            }
        }
    }
}
