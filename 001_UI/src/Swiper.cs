/*
 * Turns a finished drag on this UI element into a camera swipe. The drag from press point to
 * release point must be at least m_Threshold long, and each direction fires when the drag lies
 * within its allowed angle of that axis. Swipes are ignored while the wheel spins, and when use is
 * false the element neither takes raycasts nor forwards swipes.
 */
using Core;
using Messages;
using UnityEngine;
using UnityEngine.EventSystems;

public class Swiper : Singleton<Swiper>, IDragHandler, IEventSystemHandler, IEndDragHandler, IBeginDragHandler, ICanvasRaycastFilter {

    [SerializeField] private float m_Threshold;
    [SerializeField] private float m_HorizontalAngle;
    [SerializeField] private float m_VerticalAngle;

    private bool spinning;

    public bool use = true;

    /// <summary>
    /// Returning use lets pointer events pass through to whatever lies below while swiping is off.
    /// </summary>
    bool ICanvasRaycastFilter.IsRaycastLocationValid (Vector2 sp, Camera eventCamera) 
    {
        return use;
    }

    void IBeginDragHandler.OnBeginDrag (PointerEventData eventData) 
    {
    }

    void IDragHandler.OnDrag (PointerEventData eventData)
    {
    }

    void IEndDragHandler.OnEndDrag (PointerEventData eventData)
    {
        // Example: a press at (100,100) and a release at (300,140) give (200,40). That is about
        // 204 long and about 11 degrees from right, so Right fires if m_HorizontalAngle is at
        // least that.
        Vector2 diff = eventData.position - eventData.pressPosition;
        if (diff.magnitude < m_Threshold)
            return;

        if (Vector2.Angle(Vector2.right, diff) <= m_HorizontalAngle)
            DoSwipe(MoveDirection.Right);
        if (Vector2.Angle(Vector2.left, diff) <= m_HorizontalAngle)
            DoSwipe(MoveDirection.Left);
        if (Vector2.Angle(Vector2.up, diff) <= m_VerticalAngle)
            DoSwipe(MoveDirection.Up);
        if (Vector2.Angle(Vector2.down, diff) <= m_VerticalAngle)
            DoSwipe(MoveDirection.Down);
    }

    private void DoSwipe (MoveDirection dir)
    {
        if (spinning) return;
        if (use)
        {
            CameraController.instance.Swipe(dir);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Wheel.OnSpinStart += Wheel_OnSpinStart;
        Wheel.OnSpinFinished += Wheel_OnSpinFinished;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Wheel.OnSpinStart -= Wheel_OnSpinStart;
        Wheel.OnSpinFinished -= Wheel_OnSpinFinished;
    }

    private void Wheel_OnSpinStart(bool obj)
    {
        spinning = obj;
    }

    private void Wheel_OnSpinFinished(SpinPayload obj)
    {
        spinning = false;
    }
}
