using UnityEngine;

/// <summary>
/// Scene handler called when entering a scene (with its parameter) and when leaving it.
/// </summary>
public interface IGameScene : IHandlerBase
{
	/// <summary>
	/// 씬에 입장 시 수행.
	/// </summary>
	/// <param name="param">Parameter.</param>
	void OnEnterScene(object param);

	/// <summary>
	/// 씬에서 나갈 시 수행.
	/// </summary>
	void OnLeaveScene();
}
