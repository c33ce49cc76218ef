using UnityEngine;

/// <summary>
/// Just for Unity Collaborate
/// 유니티 콜라보에서 로딩씬이 index 없을 시 체크인이 안되는 버그때문에 관련 이슈가 해결되기 이전까지 Empty Scene을 사용
/// </summary>
public class EmptyScene : MonoBehaviour 
{
	#region MonoBehaviour

	void Start ()
	{
		// Its only job is to pass straight on to the "Loading" scene.
		UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
	}
	#endregion
}
