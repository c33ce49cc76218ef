using UnityEngine;

public enum DIRECTION
{
	NONE		= 0,
	UP			= 1,
	DOWN		= 2,
	LEFT		= 3,
	RIGHT		= 4,
	RANDOM		= 5
}

public enum LocaleType
{
	EN = 0,		// English
	SE,         // svenska
	DK,         // Danish
	NO,         // Norwegian
	DE,         // Deutsch
	/// <summary>
	/// Count of locales, not a real language; keep it last.
	/// </summary>
	MAX_LOCALE
}


public enum PAGE_ICON_ALIGN
{
	DISABLE = 0,
	TOP,
	BOTTOM
}

public enum RECYCLE_STATE
{
	ABANDONED = 0,
	/// <summary>
	/// Object states for reuse, in order from free to in use.
	/// </summary>
	PREPARED,		// Called Instance(), Ready to prepare
	OCCUPIED
}

public enum STRETCH_SIDE
{
	VIRTICAL = 0,
	HORIZONTAL,
	BOTH
}

/// <summary>
/// Vungle 광고 방향
/// </summary>
public enum VungleAdOrientation
{
	AutoRotate	= 0,			// 가로로 수행한 광고는 가로로, 세로로 수행한 광고는 세로로 표시합니다.
	/// <summary>
	/// Value is 1; it is written as a bit flag.
	/// </summary>
	MatchVideo  = 1 << 0,
}

/// <summary>
/// Android:VungleGender
/// </summary>
public enum VungleGender
{
	/// <summary>
	/// -1 means no gender was given; Male is 0.
	/// </summary>
	None = -1,
	Male,
	Female
}

/// <summary>
/// Event Mode
/// </summary>
public enum MessengerMode
{
	DONT_REQUIRE_LISTENER,
	REQUIRE_LISTENER,
}

[System.Flags]
public enum tk2dTileFlags
{
	/// <summary>
	/// Flags use the high byte, so they can be combined with a tile index kept in the lower bits.
	/// </summary>
	None	= 0x00000000,
	FlipX	= 0x01000000,
	FlipY	= 0x02000000,
	Rot90	= 0x04000000,
}
