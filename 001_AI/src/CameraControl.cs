using UnityEngine;

/// <summary>
/// The battle's two cameras: a perspective one (panned by its PerspectiveCamera tool) and an
/// orthographic one. isPerspectiveView switches between them; activeCamera is the one in use.
/// </summary>
public class CameraControl : MonoBehaviour
{
	public static Camera perspectiveCamera;
	public static Camera orthographicCamera;

	/// <summary>
	/// Set while the camera follows an action; the unit mini panel is not shown then.
	/// </summary>
	public static bool actionModeEnabled;

	public Camera perspective;
	public Camera orthographic;
	public PerspectiveCamera pCameraTool;

	private bool perspectiveView = true;

	public Camera activeCamera
	{
		get
		{
			return perspectiveView ? perspectiveCamera : orthographicCamera;
		}
	}

	public bool isPerspectiveView
	{
		get
		{
			return perspectiveView;
		}
		set
		{
			perspectiveView = value;
			ApplyView();
		}
	}

	void Awake()
	{
		if (perspective != null)
		{
			perspectiveCamera = perspective;
		}
		if (orthographic != null)
		{
			orthographicCamera = orthographic;
		}
		if (pCameraTool == null && perspectiveCamera != null)
		{
			pCameraTool = perspectiveCamera.GetComponent<PerspectiveCamera>();
		}
		actionModeEnabled = false;
		ApplyView();
	}

	private void ApplyView()
	{
		if (perspectiveCamera != null)
		{
			perspectiveCamera.enabled = perspectiveView;
		}
		if (orthographicCamera != null)
		{
			orthographicCamera.enabled = !perspectiveView;
		}
	}
}
