/*
 * Stretches a tk2d sprite to the camera's screen area, either by scale or, for sliced and tiled
 * sprites, by pixel dimensions. Awake picks the mode and resolves the camera. Start records the
 * sprite's unstretched bounds and applies the first stretch, and Invalidate applies it again
 * whenever StretchSide changes. The sprite's "dimensions" and "scale" members are read and written
 * through reflection by name.
 */
using UnityEngine;
using System.Reflection;

namespace Alpha
{
	[RequireComponent(typeof(tk2dBaseSprite))]
	public class tk2dSpriteStretcher : MonoBehaviour
	{
		public enum STRETCH_SIDE {VIRTICAL, HORIZONTAL, SCREEN};
		
		[ReadOnlyAttribute(true)]
		[SerializeField]
		bool useDimensions = false;
		
		[ReadOnlyAttribute(true)]
		[SerializeField]
		tk2dCamera targetCamera = null;
		Vector3 defaultSize = Vector3.zero;
		Vector2 defaultDimensions = Vector2.zero;
		tk2dBaseSprite sprite = null;
		
		[SerializeField]
		[ReadOnlyAttribute(true)]
		STRETCH_SIDE stretchSide = STRETCH_SIDE.SCREEN;
		public STRETCH_SIDE StretchSide
		{
			get { return stretchSide; }
			// Setting the side re-stretches immediately, and Invalidate uses defaultSize, which
			// Start fills in.
			set { stretchSide = value; Invalidate(); }
		}
		
		[ReadOnlyAttribute(true)]
		[SerializeField]
		bool maintainRate = true;
		
		void Awake ()
		{
			sprite = GetComponent<tk2dBaseSprite>();
			// Only sliced and tiled sprites have dimensions, so any other sprite is forced into
			// scale mode whatever was serialized.
			if(GetComponent<tk2dSlicedSprite>() == null && GetComponent<tk2dTiledSprite>() == null) {
				useDimensions = false;
			} else {
				defaultDimensions = GetPropValue<Vector2>(sprite, "dimensions");
			}
			
			if(null == targetCamera) {
				targetCamera = Camera.main.GetComponent<tk2dCamera>();
				if(null == targetCamera) {
					Debug.LogError("Stretcher : Camera is null.");
					return;
				}
			}
			
			// The camera that owns the inherited config holds the resolution settings that the
			// stretch methods read.
			if(null != targetCamera.InheritConfig) {
				targetCamera = targetCamera.InheritConfig;
			}
		}
		
		void Start ()
		{
			// The bounds are read before the first stretch, so they hold the unscaled size that
			// GetScaleForScreen divides by.
			defaultSize = sprite.GetBounds().size;
			Invalidate();
		}
		
		public void Invalidate ()
		{
			// This is null only when Awake found no tk2dCamera, and the sprite is then left
			// untouched.
			if(null == targetCamera) {
				return;
			}
			
			switch(stretchSide) {
			case STRETCH_SIDE.VIRTICAL:
				StretchToVirtical();
				break;
			case STRETCH_SIDE.HORIZONTAL:
				StretchToHorizontal();
				break;
			case STRETCH_SIDE.SCREEN:
				StretchToScreen();
				break;
			}
		}
		
		void StretchToVirtical ()
		{
			if(useDimensions)
			{
				// Screen dimensions are taken without aspect fitting, since this method decides
				// the width itself.
				Vector2 dim = GetDimensionsForScreen(false);
				if(maintainRate)
				{
					// With a default of 100x200 and a screen height of 960, the rate is 4.8 and
					// the width becomes 480, keeping the default aspect.
					float rate = dim.y / defaultDimensions.y;
					dim.x = defaultDimensions.x * rate;
				} else {
					dim.x = defaultDimensions.x;
				}
				
				SetPropValue(sprite, "dimensions", dim);
			}
			else
			{
				Vector3 scale = GetScaleForScreen(false);
				if(maintainRate)
				{
					// Copying y into x keeps the aspect; otherwise only the height is stretched.
					scale.x = scale.y;
				} else {
					scale.x = 1;
				}
				
				SetPropValue(sprite, "scale", scale);
			}
		}
		
		void StretchToHorizontal ()
		{
			if(useDimensions)
			{
				Vector2 dim = GetDimensionsForScreen(false);
				if(maintainRate)
				{
					// Mirrors the vertical case: the height follows the width's ratio to the
					// default.
					float rate = dim.x / defaultDimensions.x;
					dim.y = defaultDimensions.y * rate;
				} else {
					dim.y = defaultDimensions.y;
				}
				
				SetPropValue(sprite, "dimensions", dim);
			}
			else
			{
				Vector3 scale = GetScaleForScreen(false);
				if(maintainRate)
				{
					scale.y = scale.x;
				} else {
					scale.y = 1;
				}
				
				SetPropValue(sprite, "scale", scale);
			}
		}
		
		void StretchToScreen ()
		{
			if(useDimensions) {
				// Here both axes follow the screen, fitted inside it when maintainRate is set.
				SetPropValue<Vector2>(sprite, "dimensions", GetDimensionsForScreen(maintainRate));
			} else {
				SetPropValue<Vector3>(sprite, "scale", GetScaleForScreen(maintainRate));
			}
		}
		
		/// <summary>
		/// Converts the screen size into the camera's native units using its auto-scale mode; only
		/// FitWidth and FitHeight are handled.
		/// </summary>
		Vector2 GetDimensionsForScreen (bool needMaintainRate)
		{
			float scaleRate = 1f;
			Vector2 dim = Vector2.one;
			
			switch(targetCamera.CurrentResolutionOverride.autoScaleMode) {
			case tk2dCameraResolutionOverride.AutoScaleMode.FitWidth:
				// FitWidth: a native width of 640 on a 1080x1920 screen gives a rate of about
				// 0.593 and dims of about 640x1137.8.
				scaleRate = targetCamera.nativeResolutionWidth / (Screen.width * 1f);
				dim = new Vector2(targetCamera.nativeResolutionWidth, Screen.height * scaleRate);
				break;
			case tk2dCameraResolutionOverride.AutoScaleMode.FitHeight:
				scaleRate = targetCamera.nativeResolutionHeight / (Screen.height * 1f);
				dim = new Vector2(Screen.width * scaleRate, targetCamera.nativeResolutionHeight);
				break;
			default:
				Debug.LogError("Stretcher : Unsupported AutoScaleMode - " + targetCamera.CurrentResolutionOverride.autoScaleMode);
				// Any other mode logs an error and returns (1,1) without aspect fitting.
				return dim;
			}			
			
			if(needMaintainRate)
			{
				float xRate = dim.x / defaultDimensions.x;
				float yRate = dim.y / defaultDimensions.y;
				// The smaller ratio wins so the result fits inside the screen at the default
				// aspect. With a default of 100x200 and dims of 640x1137.8, xRate is 6.4 and yRate
				// is about 5.69, so x becomes about 569.
				if(xRate < yRate)
				{
					dim.y = defaultDimensions.y * xRate;
				}
				else if(xRate > yRate)
				{
					dim.x = defaultDimensions.x * yRate;
				}
			}
			
			return dim;
		}
		
		/// <summary>
		/// Scale is the ratio of the camera's world extents to the unstretched bounds. Extents of
		/// 20x30 over 4x4 bounds give 5 and 7.5, or 5 and 5 when the aspect is kept.
		/// </summary>
		Vector3 GetScaleForScreen (bool needMaintainRate)
		{
			Vector3 scale = Vector3.zero;
			scale.x = targetCamera.ScreenExtents.width / defaultSize.x;
			scale.y = targetCamera.ScreenExtents.height / defaultSize.y;
			scale.z = 1f;
			if(needMaintainRate)
			{
				scale.x = (scale.x > scale.y) ? scale.y : scale.x;
				scale.y = scale.x;
			}
			
			return scale;
		}
		
		/// <summary>
		/// A public field is looked up first, then a property. When neither exists the result is
		/// default(T), and a stored value of another type makes the cast throw.
		/// </summary>
		T GetPropValue<T> (object target, string name)
		{
			FieldInfo field = target.GetType().GetField(name);
			if(null != field) {
				return (T) field.GetValue(target);	
			}
			
			PropertyInfo prop = target.GetType().GetProperty(name);
			if(null != prop) {
				return (T) prop.GetValue(target, null);	
			}
			
			return default(T);
		}
		
		/// <summary>
		/// A field and a property of the same name would both be written. With neither, the call
		/// does nothing.
		/// </summary>
		void SetPropValue<T> (object target, string name, T val)
		{
			FieldInfo field = target.GetType().GetField(name);
			if(null != field) {
				field.SetValue(target, val);	
			}
			
			PropertyInfo prop = target.GetType().GetProperty(name);
			if(null != prop) {
				prop.SetValue(target, val, null);	
			}
		}
	}
}
