/*
 * Keeps this object over a target on screen. Each frame the target position plus m_WorldOffset is
 * projected to screen space, shifted by m_ScreenOffset and turned back into a world position for
 * this transform. The projection goes through the target's canvas if it has one, else through this
 * object's own canvas, else through the camera alone. Canvas lookups are cached in Awake and
 * refreshed when the target or parent changes.
 */
using UnityEngine;

public class Follow : MonoBehaviour
{
    [SerializeField] private Camera m_Camera;
    [SerializeField] private Transform m_Target;
    [SerializeField] private Vector3 m_WorldOffset;
    [SerializeField] private Vector3 m_ScreenOffset;
    [Tooltip("Will not update depth/Z")]
    [SerializeField] private bool m_KeepDepth;
    [Tooltip("Won't work if Keep Depth is ON")]
    [SerializeField] private float m_DepthOffset; 

    private Canvas m_Canvas;
    private Canvas m_TargetCanvas;
    private Vector3 m_ScreenPos;
    private Vector3 m_WorldPos;

    public Transform target
    {
        get { return m_Target; }
        set
        {
            m_Target = value;
            UpdateTargetCanvas();
        }
    }

    public Camera camera
    {
        // Falls back to Camera.main; Update returns early when both are missing, even for the
        // canvas branches that never use this camera.
        get { return m_Camera ? m_Camera : Camera.main; }
        set { m_Camera = value; }
    }

    public Vector3 worldOffset
    {
        get { return m_WorldOffset; }
        set { m_WorldOffset = value; }
    }

    /// <summary>
    /// The Vector2 property drops z on read and zeroes it on write, but a z set on m_ScreenOffset
    /// in the inspector still shifts the depth used in the last branch of Update.
    /// </summary>
    public Vector2 screenOffset
    {
        get { return m_ScreenOffset; }
        set { m_ScreenOffset = value; }
    }

    private void UpdateCanvas()
    {
        m_Canvas = GetComponentInParent<Canvas>();
    }

    private void UpdateTargetCanvas()
    {
        m_TargetCanvas = m_Target ? m_Target.GetComponentInParent<Canvas>() : null;
    }

    private void Awake()
    {
        UpdateCanvas();
        UpdateTargetCanvas();
    }

    private void OnValidate()
    {
        UpdateTargetCanvas();
    }

    private void OnTransformParentChanged()
    {
        UpdateCanvas();
    }

    private void OnEnable()
    {
        // Positions the object as soon as it is enabled, without waiting for the next Update.
        Update();
    }

    private void Update()
    {
        if (!camera)
            return;

        if (!m_Target)
            return;

        var position = transform.position;

        // target is part of the UI
        if (m_TargetCanvas)
        {
            m_ScreenPos = RectTransformUtility.WorldToScreenPoint(GetCanvasCamera(m_TargetCanvas), m_Target.position + m_WorldOffset);
            // only move the object if we are inside the canvas
            m_ScreenPos += m_ScreenOffset;
            // Returns false when the screen ray misses the canvas plane; the position is then left
            // as it was.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_TargetCanvas.transform as RectTransform, m_ScreenPos, GetCanvasCamera(m_TargetCanvas), out m_WorldPos))
            {
                // Depth rule shared by all branches: with m_KeepDepth the current z stays,
                // otherwise z is the target's z plus m_DepthOffset, e.g. target z 5 and offset -1
                // give 4.
                m_WorldPos.z = m_KeepDepth ? position.z : m_Target.position.z + m_DepthOffset;
                transform.position = m_WorldPos;
            }
        }
        // Target is in the world space
        else if (m_Canvas)
        {
            m_ScreenPos = RectTransformUtility.WorldToScreenPoint(camera, m_Target.position + m_WorldOffset);
            m_ScreenPos += m_ScreenOffset;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_Canvas.transform as RectTransform, m_ScreenPos, GetCanvasCamera(m_Canvas), out m_WorldPos))
            {
                m_WorldPos.z = m_KeepDepth ? position.z : m_Target.position.z + m_DepthOffset;
                transform.position = m_WorldPos;
            }
        }
        else
        {
            m_ScreenPos = camera.WorldToScreenPoint(m_Target.position + m_WorldOffset);
            m_ScreenPos += m_ScreenOffset;
            // m_ScreenPos.z still holds the camera distance from WorldToScreenPoint, so the point
            // comes back at the target's depth before z is replaced.
            m_WorldPos = camera.ScreenToWorldPoint(m_ScreenPos);
            m_WorldPos.z = m_KeepDepth ? position.z : m_Target.position.z + m_DepthOffset;
            transform.position = m_WorldPos;
        }
    }

    private Camera GetCanvasCamera(Canvas canvas)
    {
        if (!canvas) return null;

        switch (canvas.renderMode)
        {
            // Overlay canvases take a null camera in RectTransformUtility, because their positions
            // are already in screen pixels.
            case RenderMode.ScreenSpaceOverlay:
                return null;
            case RenderMode.ScreenSpaceCamera:
            case RenderMode.WorldSpace:
                return canvas.worldCamera;
            default:
                return null;
        }
    }
}
