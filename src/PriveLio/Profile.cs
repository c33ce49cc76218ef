namespace PriveLio
{
	/// <summary>
	/// Build profile switches.
	/// </summary>
	public static class Profile
	{
		/// <summary>
		/// Cheat buttons work only in a cheat build; this is not one.
		/// </summary>
		public static bool IsEnableCheat
		{
			get { return false; }
		}
	}
}
