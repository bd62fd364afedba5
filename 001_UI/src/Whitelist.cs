using Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Unified whitelist to serve both the physics raycaster and the graphics (UI) raycaster.
// Attach to all Canvases you want to be governed by this whitelist.

public class Whitelist : Singleton<Whitelist>, ICanvasRaycastFilter
{
    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private bool m_Use;
    private PhysicsRaycaster pr;
    [SerializeField]
    private List<Transform> m_List = new List<Transform>();
    private List<Collider> m_Colliders = new List<Collider>();
    private List<RectTransform> m_Rects = new List<RectTransform>();
    private List<RaycastResult> m_UiHits = new List<RaycastResult>();
    // Optional list of GraphicRaycasters to help narrow the proximity the of a UI block in a defined space. Without this being populated all GraphicRaycasters will be considered at all instances of screen space tap down of an active to be whitelisted GameObject
    public List<GraphicRaycaster> graphicRaycasters = new List<GraphicRaycaster>();

    /// <summary>
    /// Called by the UI raycaster per canvas element. It returns false to block, so an element stays
    /// hittable only where Block returns false.
    /// </summary>
    public Boolean IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        if (!pr && Camera.main)
        {
            pr = Camera.main.GetComponent<PhysicsRaycaster>();
        }
        return !Block(sp, eventCamera);
    }

    public bool use
    {
        get
        {
            return m_Use;
        }
        set
        {
            m_Use = value;
        }
    }

    /// <summary>
    /// Splits the list into UI rects and 3D colliders. Null entries and non-rect transforms without
    /// a Collider are dropped.
    /// </summary>
    private void UpdateWhitelist()
    {
        m_Colliders.Clear();
        m_Rects.Clear();
        for (int i = 0; i < m_List.Count; i++)
        {
            if (!m_List[i])
                continue;
            RectTransform r = m_List[i] as RectTransform;
            if (r)
            {
                m_Rects.Add(r);
                continue;
            }
            else
            {
                Collider c = m_List[i].GetComponent<Collider>();
                if (c)
                {
                    m_Colliders.Add(c);
                }
            }
        }
    }

    public void Add(Transform t)
    {
        m_List.Add(t);
        UpdateWhitelist();
    }

    public void Remove(Transform t)
    {
        m_List.Remove(t);
        UpdateWhitelist();
    }

    public void Clear()
    {
        m_List.Clear();
        UpdateWhitelist();
    }

    protected override void OnValidate()
    {
        base.OnValidate();
        UpdateWhitelist();
    }

    protected override void Awake()
    {
        base.Awake();
        UpdateWhitelist();
    }

    /// <summary>
    /// When whitelisting is off, nothing is blocked. A point inside any whitelisted rect returns
    /// false straight away.
    /// </summary>
    bool Block(Vector2 sp, Camera eventCamera)
    {
        if (!m_Use)
            return false;

        bool block = true;
        for (int i = 0; i < m_Rects.Count; i++)
        {
            RectTransform r = m_Rects[i];
            if (!r)
                continue;
            block = !RectTransformUtility.RectangleContainsScreenPoint(r, sp, eventCamera);
            if (!block)
                return false;
        }
        PointerEventData ped = new PointerEventData(EventSystem.current);
        ped.position = Input.mousePosition;
        m_UiHits.Clear();

        // Loop all canvas raycasters
        for (int i = 0; i < graphicRaycasters.Count; i++)
        {
            // Get UI hits. But not via raycast check to avoid infinite loops.
            m_Use = false;
            graphicRaycasters[i].Raycast(ped, m_UiHits);
            m_Use = true;
            if (m_UiHits.Count > 0)
            {
                return true;
            }
        }

        // Check 3D objects
        for (int i = 0; i < m_Colliders.Count; i++)
        {
            Collider c = m_Colliders[i];
            if (!c)
                continue;
            RaycastHit hit;
            // The same ray is cast for every collider. The hit object is compared against each
            // whitelisted collider in turn.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(sp), out hit, float.MaxValue, pr.eventMask.value))
            {
                if (hit.collider == c)
                {
                    return false;
                }
                else
                {
                    if (i == m_Colliders.Count - 1)
                    {
                        return true;
                    }
                }
            }
        }
        return true;
    }
}
