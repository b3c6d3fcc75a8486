// Stands in for the NGUI kit: UICamera, which turns mouse and touch input on UI objects into messages (OnHover, OnPress, OnClick...).
using UnityEngine;

/// <summary>
/// A host delivers input with <see cref="Hover"/> and <see cref="Click"/>; the camera passes it to
/// the object as the kit does, through SendMessage, and to <see cref="fallThrough"/> when no
/// object is given. Touch ID -1 is the left mouse button, -2 the right and -3 the middle; 0 and up
/// are touches.
/// </summary>
[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	/// <summary>State of one mouse button or touch.</summary>
	public class MouseOrTouch
	{
		/// <summary>Screen position.</summary>
		public Vector2 pos;
		public GameObject current;
		public GameObject pressed;
	}

	public bool useMouse = true;
	public bool useTouch = true;
	public bool useKeyboard = true;
	public bool useController = true;

	/// <summary>Seconds within which a second click on the same object is a double click.</summary>
	const float doubleClickTime = 0.25f;

	/// <summary>Receives the events that hit no object.</summary>
	public static GameObject fallThrough;

	/// <summary>The object under the mouse.</summary>
	public static GameObject hoveredObject;

	/// <summary>The camera whose event is being processed.</summary>
	public static Camera currentCamera;

	/// <summary>ID of the touch (or mouse button) whose event is being processed.</summary>
	public static int currentTouchID = -1;

	/// <summary>The touch (or mouse button) whose event is being processed, if any.</summary>
	public static MouseOrTouch currentTouch;

	/// <summary>The last ray hit of the UI.</summary>
	public static RaycastHit lastHit;

	static GameObject mSel;
	static GameObject mLastClicked;
	static float mLastClickTime = float.MinValue;

	/// <summary>The object that has the keyboard; changing it sends OnSelect(false) and OnSelect(true).</summary>
	public static GameObject selectedObject
	{
		get { return mSel; }
		set
		{
			if (mSel == value) return;
			GameObject previous = mSel;
			mSel = value;
			if (previous != null) Notify(previous, "OnSelect", false);
			if (mSel != null) Notify(mSel, "OnSelect", true);
		}
	}

	/// <summary>Sends the message to the object, if it is active.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	bool Accepts(int touchID)
	{
		if (!enabled || !gameObject.activeInHierarchy) return false;
		return (touchID < 0) ? useMouse : useTouch;
	}

	/// <summary>
	/// Moves the mouse over the object (or off every object, when null): OnHover(false) goes to
	/// the object left and OnHover(true) to the one entered. False when mouse input is off.
	/// </summary>
	public bool Hover(GameObject target)
	{
		if (!Accepts(-1)) return false;
		currentCamera = GetComponent<Camera>();
		if (hoveredObject != target)
		{
			GameObject previous = hoveredObject;
			hoveredObject = target;
			if (previous != null) Notify(previous, "OnHover", false);
			if (target != null) Notify(target, "OnHover", true);
		}
		return true;
	}

	/// <summary>
	/// Presses and releases on the object (on <see cref="fallThrough"/> when null) at the screen
	/// position, as the kit does for a click: OnPress(true), OnSelect for a newly selected object,
	/// OnPress(false), OnClick, and OnDoubleClick for a quick second click. False when that input
	/// (mouse for negative IDs, touch otherwise) is off.
	/// </summary>
	public bool Click(GameObject target, int touchID, Vector2 screenPos)
	{
		if (!Accepts(touchID)) return false;
		GameObject go = (target != null) ? target : fallThrough;
		currentCamera = GetComponent<Camera>();
		currentTouchID = touchID;
		currentTouch = new MouseOrTouch();
		currentTouch.pos = screenPos;
		currentTouch.current = go;
		currentTouch.pressed = go;
		if (touchID < 0) hoveredObject = target;

		Notify(go, "OnPress", true);
		selectedObject = go;
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);

		float now = Time.time;
		if (go != null && go == mLastClicked && now - mLastClickTime < doubleClickTime)
		{
			Notify(go, "OnDoubleClick", null);
			mLastClicked = null;
		}
		else
		{
			mLastClicked = go;
			mLastClickTime = now;
		}
		currentTouch = null;
		return true;
	}

	/// <summary>
	/// Drags the object from one screen position to another and lets go over the target, as the
	/// kit does for a drag and drop: OnPress(true) and OnSelect on the object, OnDrag(delta) on it,
	/// OnPress(false) on it, then OnDrop(object) on the target. False when that input is off.
	/// </summary>
	public bool Drag(GameObject source, GameObject target, int touchID, Vector2 from, Vector2 to)
	{
		if (!Accepts(touchID)) return false;
		currentCamera = GetComponent<Camera>();
		currentTouchID = touchID;
		currentTouch = new MouseOrTouch();
		currentTouch.pos = from;
		currentTouch.current = source;
		currentTouch.pressed = source;
		if (touchID < 0) hoveredObject = source;

		Notify(source, "OnPress", true);
		selectedObject = source;
		currentTouch.pos = to;
		currentTouch.current = target;
		Notify(source, "OnDrag", to - from);
		if (touchID < 0) hoveredObject = target;
		Notify(source, "OnPress", false);
		if (target != source) Notify(target, "OnDrop", source);
		currentTouch = null;
		return true;
	}
}
