// Working replacement for ZestKit's tween starters (Prime31.ZestKit): transform, rect transform and
// reflected float property tweens.
using System;
using System.Reflection;
using UnityEngine;

namespace Prime31.ZestKit
{
	public static class TransformTweenExtensions
	{
		public static ITween<Vector3> ZKlocalScaleTo(this Transform self, Vector3 to, float duration = 0.3f)
		{
			return new Tween<Vector3>(self, () => self.localScale, v => self.localScale = v, Lerp.Vec3, to, duration);
		}

		public static ITween<Vector3> ZKpositionTo(this Transform self, Vector3 to, float duration = 0.3f)
		{
			return new Tween<Vector3>(self, () => self.position, v => self.position = v, Lerp.Vec3, to, duration);
		}
	}

	public static class RectTransformTweenExtensions
	{
		public static ITween<Vector2> ZKanchoredPositionTo(this RectTransform self, Vector2 to, float duration = 0.3f)
		{
			return new Tween<Vector2>(self, () => self.anchoredPosition, v => self.anchoredPosition = v, Lerp.Vec2, to, duration);
		}
	}

	public static class PropertyTweens
	{
		// Tweens a public or private float property or field of self, found by name.
		public static ITween<float> floatPropertyTo(object self, string propertyName, float to, float duration)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			PropertyInfo property = self.GetType().GetProperty(propertyName, flags);
			if (property != null)
				return new Tween<float>(self, () => (float)property.GetValue(self), v => property.SetValue(self, v), Lerp.Float, to, duration);

			FieldInfo field = self.GetType().GetField(propertyName, flags);
			if (field != null)
				return new Tween<float>(self, () => (float)field.GetValue(self), v => field.SetValue(self, v), Lerp.Float, to, duration);

			throw new MissingMemberException(self.GetType().Name, propertyName);
		}
	}

	// Unclamped, so the Back eases can overshoot.
	internal static class Lerp
	{
		public static float Float(float from, float to, float t)
		{
			return from + (to - from) * t;
		}

		public static Vector2 Vec2(Vector2 from, Vector2 to, float t)
		{
			return new Vector2(Float(from.x, to.x, t), Float(from.y, to.y, t));
		}

		public static Vector3 Vec3(Vector3 from, Vector3 to, float t)
		{
			return new Vector3(Float(from.x, to.x, t), Float(from.y, to.y, t), Float(from.z, to.z, t));
		}
	}
}
