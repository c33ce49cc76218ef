/*
 * Shows the loading indicator and loads the Play scene in the background, holding activation until
 * the progress reaches 0.9 and then letting the scene switch.
 */
using UnityEngine;
using System.Collections;


public class Splash : MonoBehaviour
{
	#region Variables (Serialize)

	[SerializeField]
	Camera camera;
	[SerializeField]
	tk2dSprite logo;
	#endregion


	#region Variables

	Vector2 brainSize;
	#endregion


	#region MonoBehaviour
	void Awake()
	{
	}

	IEnumerator Start()
	{
		CommonFunc.ShowIndicator();

		AsyncOperation async = Application.LoadLevelAsync("Play");
		async.allowSceneActivation = false;
		
		while (async.progress < 0.9f)
		{
			yield return null;
		}

		async.allowSceneActivation = true;
	}
	#endregion
}
