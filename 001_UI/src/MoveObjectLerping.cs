/*
 * Slides the object by a set offset, then hides it and moves it back to where it started.
 * SetMovementOffsets must be called before StartLerping, because StartLerping fixes the end point
 * from the offsets at that moment. FixedUpdate then advances the movement.
 */
using UnityEngine;

public class MoveObjectLerping: MonoBehaviour
{
    private float offsetX = 0;
    private float offsetY = 0;
    private float offsetZ = 0;

    private bool _isLerping;
    private Vector3 _startPosition;
    private Vector3 _endPosition;
    private float _timeStartedLerping;
    public float timeTakenDuringLerp = 1f;

    public void StartLerping()
    {
        _isLerping = true;
        _timeStartedLerping = Time.time;

        // Start and end are captured here, so changing the offsets during a move has no effect
        // until the next StartLerping call.
        _startPosition = transform.position;
        _endPosition = transform.position + new Vector3(offsetX, offsetY, offsetZ);
    }

    public void SetMovementOffsets(float offsetInX = 0.0f, float offsetInY = 0.0f, float offsetInZ = 0.0f)
    {
        offsetX = offsetInX;
        offsetY = offsetInY;
        offsetZ = offsetInZ;
    }

    void Update()
    {

    }

    void FixedUpdate()
    {
        if (_isLerping)
        {
            float timeElapsed = Time.time - _timeStartedLerping;
            // The factor of 2 makes the move finish in half of timeTakenDuringLerp. With 1 s, the
            // object is at the midpoint after 0.25 s and arrives after 0.5 s.
            float percentageComplete = timeElapsed / timeTakenDuringLerp * 2;

            transform.position = Vector3.Lerp(_startPosition, _endPosition, percentageComplete);

            if (percentageComplete >= 1.0f)
            {
                _isLerping = false;
                // The object is deactivated and then put back at its start, so the next activation
                // begins from the original position.
                this.gameObject.SetActive(false);
                transform.position = _startPosition;
            }
        }
    }
}
