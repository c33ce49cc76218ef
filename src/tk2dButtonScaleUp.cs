/*
 * Grows a tk2d button to onUpScale while it is pressed and shrinks it back to its captured
 * original scale on release, tweening uiItem's transform with HOTween.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class tk2dButtonScaleUp : tk2dUIBaseItemControl
{
	Vector3 onOrgScale; 				//target 원래 스케일 넣기
	public Vector3 onUpScale = new Vector3(1.1f, 1.1f, 1.1f); 	//target 업 스케일 넣기
	public float tweenDuration = 0.1f;

	Vector3 tweenTargetScale = Vector3.one;
	
	void Awake() {
		onOrgScale = transform.localScale;
	}
	
	void OnEnable() {
		if (uiItem) {
			uiItem.OnDown += ButtonDown;
			uiItem.OnUp += ButtonUp;
		}
		// Restoring here makes a button that was disabled mid-tween reappear at normal size.
		transform.localScale = onOrgScale;
	}
	
	void OnDisable() {
		if (uiItem) {
			uiItem.OnDown -= ButtonDown;
			uiItem.OnUp -= ButtonUp;
		}
	}
	
	void ButtonDown() {
		// Snapping back first means every press grows from the resting size.
		transform.localScale = onOrgScale;
		tweenTargetScale = onUpScale;
		TweenButton();
	}
	
	void ButtonUp() {
		tweenTargetScale = onOrgScale;
		TweenButton();
	}
	
	/// <summary>
	/// Each call starts a new linear tween of tweenDuration seconds toward tweenTargetScale, with
	/// the GameObject's name as its id.
	/// </summary>
	void TweenButton() {
		var tweenParams = new TweenParms()
	    .Prop("localScale", tweenTargetScale )
	    .Id(gameObject.name )
	    .Ease(EaseType.Linear, 1.2f, .15f);
		
		HOTween.To(uiItem.transform, tweenDuration, tweenParams);
	}
}
