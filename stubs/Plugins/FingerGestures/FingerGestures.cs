// Stand-in for the FingerGestures input plug-in: the detector types only; the start sends the
// OnFingerDown message with a FingerDownEvent that a detector would send.
using UnityEngine;

public class FingerEvent
{
}

public class FingerDownEvent : FingerEvent
{
}

public abstract class FingerEventDetector<T> : MonoBehaviour where T : FingerEvent
{
}

public class FingerDownDetector : FingerEventDetector<FingerDownEvent>
{
}

public class ScreenRaycaster : MonoBehaviour
{
}
