// Stand-in for the force-touch plug-in: force touch is unsupported, so no pressure is reported.
public struct NativeTouchExtraData
{
	public float force;
}

public static class ForceTouchPlugin
{
	public static bool SupportsForceTouch()
	{
		return false;
	}

	public static NativeTouchExtraData GetTouchExtraData(int touchId)
	{
		return new NativeTouchExtraData();
	}
}
