using UnityEngine;

/// <summary>
/// Overlay that stays up while its scene runs; entering and leaving mark when it is shown and
/// hidden.
/// </summary>
public interface IUIOverlay : IHandlerBase
{
	/// <summary>
	/// 씬이 구동하는동안 항상 실행되는 Overlay. 해당 Overlay가 표시될 시 수행
	/// </summary>
	/// <param name="param">Parameter.</param>
	void OnEnterUIOverlay(object param);

	/// <summary>
	/// 씬이 구동하는동안 항상 실행되는 Overlay. 해당 Overlay가 사라질 시 수행
	/// </summary>
	void OnLeaveUIOverlay();
}
