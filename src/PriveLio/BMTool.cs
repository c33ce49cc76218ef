using UnityEngine;

namespace PriveLio
{
	/// <summary>
	/// Screen and device helpers: screen lengths to world lengths, tablet detection.
	/// </summary>
	public static class BMTool
	{
		#region Variables (static)

		const float MILLIMETERS_PER_INCH = 25.4f;

		/// <summary>
		/// Used when the device does not report its dpi.
		/// </summary>
		const float DEFAULT_DPI = 160f;

		/// <summary>
		/// Screens from this diagonal up, in inches, count as tablets.
		/// </summary>
		const float TABLET_INCHES = 7f;
		#endregion


		#region Methods

		/// <summary>
		/// The world length that covers the given number of screen pixels through the camera.
		/// </summary>
		public static float ConvertPixelToWorldLength(Camera cam, float pixels)
		{
			Vector3 origin = cam.ScreenToWorldPoint(Vector3.zero);
			Vector3 end = cam.ScreenToWorldPoint(new Vector3(0f, pixels, 0f));
			return Mathf.Abs(end.y - origin.y);
		}

		/// <summary>
		/// The world length of a physical length on the screen, through the screen's dpi.
		/// </summary>
		public static float ConvertMillimeterToWorldLength(Camera cam, float millimeters)
		{
			float dpi = Screen.dpi > 0f ? Screen.dpi : DEFAULT_DPI;
			return ConvertPixelToWorldLength(cam, millimeters / MILLIMETERS_PER_INCH * dpi);
		}

		/// <summary>
		/// A device that does not report its dpi is taken for a phone.
		/// </summary>
		public static bool IsTablet()
		{
			if (Screen.dpi <= 0f)
				return false;

			float width = Screen.width / Screen.dpi;
			float height = Screen.height / Screen.dpi;
			return width * width + height * height >= TABLET_INCHES * TABLET_INCHES;
		}
		#endregion
	}
}
