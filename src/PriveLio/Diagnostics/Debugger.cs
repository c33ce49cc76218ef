using UnityEngine;

namespace PriveLio.Diagnostics
{
	/// <summary>
	/// Checks that only report: a failed assertion is logged as an error and the code goes on.
	/// </summary>
	public static class Debugger
	{
		#region Methods

		public static void Assert(bool condition, string message = null)
		{
			if (!condition)
			{
				Debug.LogError(message != null ? "Assertion failed: " + message : "Assertion failed");
			}
		}
		#endregion
	}
}
