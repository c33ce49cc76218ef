/*
 * Extension methods that size tk2d and plain Unity cameras to a world area and animate a tk2d
 * camera's zoom. The tk2d overloads first resolve the camera whose settings are inherited
 * (InheritConfig) and write to that one, so every camera sharing the config changes together. For
 * a world 8 wide and 12 tall, the orthographic size becomes 6.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

namespace Alpha.CameraExtention
{
	public static class CameraExt
	{
		public static void FitOrthographicSizeToWorld (this Camera cam, Vector2 worldSize)
		{
			if (worldSize.x > worldSize.y) {
			} else {
				cam.orthographicSize = worldSize.y * 0.5f;
			}
		}
		
		public static void ChangeZoomFactorWithWorld (this tk2dCamera tk2dCam, Vector2 worldSize)
		{
			tk2dCamera activeCam = (tk2dCam.InheritConfig == null) ? tk2dCam : tk2dCam.InheritConfig;
			if (worldSize.x > worldSize.y) {
			} else {
				// A world 10 units tall gives a ZoomFactor of 4.
				activeCam.ZoomFactor = worldSize.y * 0.4f;
			}
		}
		
		public static void FitOrthographicSizeToWorld (this tk2dCamera tk2dCam, Vector2 worldSize)
		{
			// Passes a zero offset to the three-argument overload.
			tk2dCam.FitOrthographicSizeToWorld(worldSize, Vector2.zero);
		}
		
		public static void FitOrthographicSizeToWorld (this tk2dCamera tk2dCam, Vector2 worldSize, Vector2 offset)
		{
			tk2dCamera activeCam = (tk2dCam.InheritConfig == null) ? tk2dCam : tk2dCam.InheritConfig;
			if (worldSize.x > worldSize.y) {
			} else {
				// As in the plain Camera overload, the size is half the world height.
				activeCam.SettingsRoot.CameraSettings.orthographicSize = worldSize.y * 0.5f;
			}
		}
		
		public static void ZoomCameraToPosition (this tk2dCamera tk2dCam, Transform target, Vector3 zoomPos, float targetFactor, Action callback=null)
		{
			tk2dCamera camera = tk2dCam;
			// Finishing any tweens still running on the camera first keeps an earlier zoom from
			// overwriting this ZoomFactor. Tweens on the target are not completed here.
			HOTween.Complete(camera);
			// The position tween and the zoom tween share CAMERA_ZOOM_TIME, so they start and end
			// together, and the callback runs when the zoom tween ends.
			HOTween.To(target, AnimationTime.CAMERA_ZOOM_TIME, new TweenParms().Prop("localPosition", zoomPos));
			HOTween.To(camera, AnimationTime.CAMERA_ZOOM_TIME, new TweenParms().Prop("ZoomFactor", targetFactor).OnComplete(delegate {
				if(null != callback) {
					callback();
				}
			}));
		}
	}
}
