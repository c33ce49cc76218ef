using UnityEngine;

/// <summary>
/// Handlers whose body is empty bind their references through serialized fields instead.
/// </summary>
public interface IHandlerBase
{
	/// <summary>
	/// <para>게임 오브젝트 참조 정보를 가져오도록 유도하는 인터페이스입니다.</para>
	/// <para>
	///	게임 오브젝트의 컴포넌트에 있던 스크립트에 인터페이스로 등록되며, 이 함수는 속성 변수에 게임 오브젝트를 연결시키는 역할을 수행합니다.</para>
	/// <para>
	/// 씬, 팝업, 버튼 등 게임 오브젝트를 연결시키는 모든 스크립트는 이 인터페이스를 포함합니다.</para>
	/// </summary>
	void DoDataExchange();
}
