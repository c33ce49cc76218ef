using UnityEngine;

/// <summary>
/// Handlers are told when the popup is shown or hidden; the param is whatever ShowPopup was given.
/// </summary>
public interface IPopupWnd : IHandlerBase
{
	/// <summary>
	/// 팝업이 표시 될 때 수행합니다.
	/// </summary>
	void OnEnterPopup(object param);

	/// <summary>
	/// 팝업이 사라질 때 수행합니다.
	/// </summary>
	void OnLeavePopup();
}
