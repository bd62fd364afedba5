using UnityEngine;
using UnityEngine.UI;

// a UI pointer to a 3d object.  Uses the assigned camera (or the main camera) to determine screen location.

public class ScreenPointer : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_WorldOffset;

    [SerializeField]
    private Vector3 m_ScreenOffset;

    [SerializeField]
    private Transform m_Follow;

    [SerializeField]
    private Camera m_Camera;

    private Camera cam
    {
        // Unity's object bool check treats a destroyed assigned camera as missing and falls back
        // to Camera.main.
        get { return (m_Camera) ? m_Camera : Camera.main; }
    }

    private RectTransform m_Transform;
    private Canvas m_Canvas;

    void Awake()
    {
        // assuming GO has RectTransform...
        m_Transform = transform as RectTransform;

        // find the next canvas up (hierarchy)
        m_Canvas = transform.GetComponentInParent<Canvas>();
    }

    void LateUpdate()
    {
        if (m_Follow && cam)
        {
            // compute position in world and project into screen space
            Vector3 worldPos = m_Follow.position + m_WorldOffset;
            Vector3 screenPos = RectTransformUtility.WorldToScreenPoint(cam, worldPos);
            screenPos += m_ScreenOffset;

            // handle screen space overlay (canvas has no camera)
            Vector2 canvasPos = Vector2.zero;
            // Passing a null camera treats the canvas as screen-space overlay; camera-rendered
            // canvases would be offset.
            RectTransform rt = m_Canvas.transform as RectTransform;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, screenPos, null, out canvasPos))
                m_Transform.anchoredPosition = 0.5f * rt.sizeDelta + canvasPos;
        }
    }
}
