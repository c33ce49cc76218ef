// Stand-in for 2D Toolkit's camera types (tk2dCamera, tk2dCameraSettings, tk2dCameraResolutionOverride,
// tk2dCameraAnchor): an orthographic view of a native 640x1136 screen whose visible world area is
// 2 * orthographicSize tall at ZoomFactor 1 and shrinks as ZoomFactor grows. The Unity camera beside it
// is kept at the matching orthographic size.
using UnityEngine;

[System.Serializable]
public class tk2dCameraSettings
{
	public enum OrthographicOrigin { BottomLeft, Center }

	/// <summary>Half the visible height in world units at ZoomFactor 1 (1136 pixels at 50 pixels a unit).</summary>
	public float orthographicSize = 11.36f;
	public OrthographicOrigin orthographicOrigin = OrthographicOrigin.Center;
}

[System.Serializable]
public class tk2dCameraResolutionOverride
{
	public enum AutoScaleMode { FitWidth, FitHeight }

	public AutoScaleMode autoScaleMode = AutoScaleMode.FitWidth;
}

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	public int nativeResolutionWidth = 640;
	public int nativeResolutionHeight = 1136;

	[SerializeField] tk2dCameraSettings cameraSettings = new tk2dCameraSettings();
	[SerializeField] tk2dCameraResolutionOverride resolutionOverride = new tk2dCameraResolutionOverride();
	[SerializeField] float zoomFactor = 1f;

	/// <summary>The camera whose settings this one uses, or null.</summary>
	public tk2dCamera InheritConfig { get; set; }

	/// <summary>The camera at the end of the InheritConfig chain, which holds the settings in use.</summary>
	public tk2dCamera SettingsRoot
	{
		get { return InheritConfig != null ? InheritConfig.SettingsRoot : this; }
	}

	public tk2dCameraSettings CameraSettings
	{
		get { return InheritConfig != null ? InheritConfig.CameraSettings : cameraSettings; }
	}

	public tk2dCameraResolutionOverride CurrentResolutionOverride
	{
		get { return SettingsRoot.resolutionOverride; }
	}

	public Camera ScreenCamera
	{
		get { return GetComponent<Camera>(); }
	}

	public float ZoomFactor
	{
		get { return zoomFactor; }
		set
		{
			zoomFactor = value;
			UpdateCamera();
		}
	}

	/// <summary>Visible area in world units relative to the camera position.</summary>
	public Rect ScreenExtents
	{
		get
		{
			float height = 2f * CameraSettings.orthographicSize / zoomFactor;
			float width = height * Screen.width / Screen.height;
			if (CameraSettings.orthographicOrigin == tk2dCameraSettings.OrthographicOrigin.BottomLeft)
				return new Rect(0f, 0f, width, height);
			return new Rect(-width * 0.5f, -height * 0.5f, width, height);
		}
	}

	void Awake()
	{
		UpdateCamera();
	}

	void UpdateCamera()
	{
		Camera cam = ScreenCamera;
		if (cam != null)
			cam.orthographicSize = CameraSettings.orthographicSize / zoomFactor;
	}
}

/// <summary>
/// Keeps an object at a point of the camera's screen. Nothing moves the camera's screen here, so an
/// anchored object stays where its scene put it.
/// </summary>
public class tk2dCameraAnchor : MonoBehaviour
{
	public void ForceUpdateTransform()
	{
	}
}
