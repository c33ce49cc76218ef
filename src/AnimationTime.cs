/*
 * Shared animation timings, in seconds, used as tween durations; CAMERA_ZOOM_TIME sets the camera
 * zoom length in CameraExt. They are static fields rather than constants, so any code may change
 * them at run time.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class AnimationTime {
	public static float TILE_BUMP_TIME = 0.45f;
	public static float BUMP_WAIT_TIME = 0.12f;
	public static float TILE_MOVE_TIME = 0.6f;
	public static float STAR_ANIM_DELAY = 0.5f;
	public static float FIREWORK_SOUND_DELAY = 0.3f;
	public static float CAMERA_ZOOM_TIME = 1.3f;
	
	public static float ZOOM_FADE_IN = 0.6f;
	public static float ZOOM_WAIT_TIME = 0.4f;
	public static float ZOOM_FADE_OUT = 0.5f;
}
