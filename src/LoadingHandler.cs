/*
 * Starts loading the Play scene asynchronously, then each frame shows its progress as a percentage
 * label and a filling bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingHandler : MonoBehaviour
{
	#region Variables (Serialize)

	public Image progressFG;
	public Text progressText;
	#endregion


	#region Variables

	float _progressF;
	#endregion


	#region Variables (Asynchronous Loading)

	AsyncOperation asyncOp;
	#endregion


	#region MonoBehaviour

	void Start ()  
	{
		// Return the AsyncOperation so we can check the loading progress.
		asyncOp = Application.LoadLevelAsync("Play");
    }  

    void Update()  
    {  
		// Adding 0.11 lets a reported progress of 0.9 reach the 1.0 clamp, shown as 100%; 0.5
		// would show 61%.
		float progress = asyncOp.progress + 0.11f;
		if (progress > 1.0f)
			progress = 1.0f;

		int progressPercent = (int)(progress * 100.0f);
		progressText.text = "Loading... " + progressPercent.ToString() + "%";  
	    SetProgress(progress);
	}
	#endregion
	

	#region Event
	
	void SetProgress(float progressValue)  
	{  
		// The right anchor follows progress, so 0.5 puts the bar's right edge at half the parent
		// width; offsetMax pins that edge to the anchor and the top 3 units above it.
		progressFG.rectTransform.anchorMax =
			new Vector2(progressValue, 1f);
		progressFG.rectTransform.offsetMax =
			new Vector2(0f, 3f);
	}
	#endregion
}
