// Stand-in for the engine's screen, cameras and canvases: plain stand-ins with a fixed 1080x1920
// portrait screen; screen and world points map one to one (x, y), depth along the camera's z.
using System;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public static class Screen
	{
		public static int width
		{
			get { return 1080; }
		}

		public static int height
		{
			get { return 1920; }
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel
		{
			// This is a fixed label here. Unity reports the device's own model.
			get { return "Stand-in device"; }
		}

		public static string operatingSystem
		{
			get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; }
		}

		public static int processorCount
		{
			get { return Environment.ProcessorCount; }
		}

		// In megabytes.
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}
	}

	public class Camera : Behaviour
	{
		float m_Aspect = -1f;

		// The first live, enabled camera (or null).
		public static Camera main
		{
			get
			{
				// Unity gives the first enabled camera tagged MainCamera. Here the tag is not
				// checked, so any live, enabled camera can be returned.
				foreach (Camera camera in FindObjectsOfType<Camera>())
				{
					if (camera && camera.isActiveAndEnabled)
					{
						return camera;
					}
				}
				return null;
			}
		}

		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height; }
			set { m_Aspect = value; }
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x, position.y, position.z - transform.position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return new Vector3(position.x, position.y, transform.position.z + position.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(new Vector3(position.x, position.y, transform.position.z), Vector3.forward);
		}
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }

		public Camera worldCamera { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		float m_Alpha = 1f;

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = Mathf.Clamp01(value); }
		}
	}

	public class RectOffset
	{
		public int left { get; set; }
	}

	// Rectangles are taken as unrotated and unscaled: a local point is the offset from the pivot.
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			Vector3 screen = cam ? cam.WorldToScreenPoint(worldPoint) : worldPoint;
			return new Vector2(screen.x, screen.y);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			if (!rect)
			{
				return false;
			}
			// The camera is ignored here: for any live rect the result is true. Unity casts a ray
			// through the camera onto the rectangle's plane.
			worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world))
			{
				return false;
			}
			Vector3 offset = world - rect.position;
			localPoint = new Vector2(offset.x, offset.y);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 p;
			if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out p))
			{
				return false;
			}
			Rect r = rect.rect;
			return p.x >= r.min.x && p.x <= r.max.x && p.y >= r.min.y && p.y <= r.max.y;
		}
	}
}
