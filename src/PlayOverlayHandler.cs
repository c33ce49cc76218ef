/*
 * Play-screen overlay that owns a coin counter and an acquire area to which matched tile pairs
 * fly. On entering, the acquire root is put at its hidden start position and the coin UI is
 * created once through Director and refreshed, and leaving restores the original position.
 * PlayAppearAcquireRoot and PlayDisappearAcquireRoot tween the root between those two positions.
 * AnimateAcquireTiles carries a matched pair from the scene camera's view into this overlay
 * camera's view and stacks each new pair at a lower z, and EmptyAcquire clears the stack and
 * resets that z.
 */
using UnityEngine;
using Holoville.HOTween;
using Data;

public class PlayOverlayHandler : MonoBehaviour, IHandlerBase, IUIOverlay
{
	#region Variables (Serialize)
	
	[SerializeField]
	Camera cam;
	[SerializeField]
	GameObject curtain;
	[SerializeField]
	Transform acquireRoot;

	/// <summary>
	/// 상단 UI Root
	/// </summary>
	[SerializeField]
	GameObject topUIRoot;
	/// <summary>
	/// 하단 버튼 Root	
	/// </summary>
	[SerializeField]
	GameObject bottomButtonRoot;
	[SerializeField]
	GameObject bottomBg;
	#endregion


	#region Variables

	/// <summary>
	/// Position from the scene layout, read in Awake and used as the shown position.
	/// </summary>
	Vector3 acquireRootOrigin;
	/// <summary>
	/// Hidden position: same x as the origin, with y -2 and z -1.
	/// </summary>
	Vector3 acquireRootStart;
	/// <summary>
	/// Running z offset that drops 0.2 for each acquired pair and is reset by EmptyAcquire.
	/// </summary>
	float acquireOffsetZ;
	CoinUIControl coinUi;

	/// <summary>
	/// Set in Awake, so it points to the most recently awakened overlay.
	/// </summary>
	public static PlayOverlayHandler Instance;
	public CoinUIControl GetCoinUI { get { return coinUi; } }
	#endregion


	#region MonoBehaviour

	void Awake()
	{
		Instance = this;
		acquireRootOrigin = acquireRoot.localPosition;
		acquireRootStart = new Vector3(acquireRootOrigin.x, -2f, -1f);
	}
	#endregion


	#region DoDataExchange

	public void DoDataExchange ()
	{
	}
	#endregion


	#region Interface

	public void OnEnterUIOverlay(object param)
	{
		acquireRoot.localPosition = acquireRootStart;
		// The coin UI is created only once per overlay; later entries just refresh its count.
		if (Director.IS_DEPLOY_COIN_UI && coinUi == null)
			coinUi = Director.instance.CreateCoinUI(cam, topUIRoot.transform, -5f).GetComponent<CoinUIControl>();
		if (coinUi != null)
			coinUi.InvalidateCoinCount();
	}

	public void OnLeaveUIOverlay()
	{
		acquireRoot.localPosition = acquireRootOrigin;
	}
	#endregion


	#region AcquireRoot Process

	public void PlayAppearAcquireRoot()
	{
		HOTween.To(acquireRoot, 0.4f, new TweenParms()
						.Prop("localPosition", acquireRootOrigin));
	}

	public void PlayDisappearAcquireRoot()
	{
		HOTween.To(acquireRoot, 0.4f, new TweenParms()
						.Prop("localPosition", acquireRootStart)
						.OnComplete(OnDisappearAcquire));
	}

	void OnDisappearAcquire()
	{
		if (HOTween.IsTweening(acquireRoot))
			return;
	}

	public void EmptyAcquire()
	{
		TileUI[] childs = acquireRoot.GetComponentsInChildren<TileUI>();
		foreach (var child in childs)
		{
			child.Matched();
		}
		// Resetting to 0 makes the next pair start again at z -2.2.
		acquireOffsetZ = 0;
	}

	public void AnimateAcquireTiles(TileUI tile1, TileUI tile2, float zoomFactor)
	{
		// The first pair after a reset gets zOffAdj -2.2 (and -2.3 for the tile given the extra
		// -0.1); the second pair gets -2.4.
		acquireOffsetZ -= 0.2f;

		const float xOffset = 0.05f;
		const float yOffset = -0.06f;
		const float halfGapX = 0.37f;
		float zOffAdj = -2.0f + acquireOffsetZ;
		
		float moveTime = AnimationTime.TILE_MOVE_TIME;

		// Scales are read before reparenting, multiplied by zoomFactor in x and y, and written
		// back afterwards, replacing the local scale Unity adjusts when the parent changes.
		Vector3 scale1 = tile1.transform.localScale;
		Vector3 scale2 = tile2.transform.localScale;
		scale1.x *= zoomFactor;
		scale1.y *= zoomFactor;
		scale2.x *= zoomFactor;
		scale2.y *= zoomFactor;
		tile1.transform.parent = acquireRoot;
		tile2.transform.parent = acquireRoot;
		tile1.transform.localScale = scale1;
		tile2.transform.localScale = scale2;

		Sequence seq = new Sequence();

		// Each tile is moved to the point in the overlay camera's world that lies under the same
		// screen position, so it starts where it was seen on the board.
		Vector3 tile1ScreenPos = Scene.SceneCamera.WorldToScreenPoint(tile1.transform.position);
		Vector3 tile2ScreenPos = Scene.SceneCamera.WorldToScreenPoint(tile2.transform.position);

		Vector3 tile1Point = cam.ScreenToWorldPoint(tile1ScreenPos);
		Vector3 tile2Point = cam.ScreenToWorldPoint(tile2ScreenPos);

		tile1.transform.position = tile1Point;
		tile2.transform.position = tile2Point;

		Vector3 dest1 = acquireRoot.position;
		Vector3 dest2 = acquireRoot.position;
		// The right-hand tile takes the right slot: with xOffset 0.05 and halfGapX 0.37 the slots
		// sit at +0.42 and -0.32 from the root, and the right-hand tile also gets the 0.1 lower z.
		if (tile1Point.x > tile2Point.x)
		{
			dest1.x += xOffset + halfGapX;
			dest2.x += xOffset - halfGapX;
			dest1.z = zOffAdj - 0.1f;
			dest2.z = zOffAdj;
		}
		else
		{
			dest1.x += xOffset - halfGapX;
			dest2.x += xOffset + halfGapX;
			dest1.z = zOffAdj;
			dest2.z = zOffAdj - 0.1f;
		}
		dest1.y += yOffset;
		dest2.y += yOffset;
		
		// All four tweens start at time 0, so both tiles move and shrink to scale 0.5 together
		// over TILE_MOVE_TIME.
		seq.Insert(0f, HOTween.To(tile1.transform, moveTime,
							new TweenParms()
								.Prop("position", dest1)));
		seq.Insert(0f, HOTween.To(tile1.transform, moveTime,
		                          new TweenParms()
		                          .Prop("localScale", new Vector3(0.5f, 0.5f, 1.0f))));
		
		seq.Insert(0f, HOTween.To(tile2.transform, moveTime,
		                          new TweenParms()
		                          	.Prop("position", dest2)));
		seq.Insert(0f, HOTween.To(tile2.transform, moveTime,
		                          new TweenParms()
		                          	.Prop("localScale", new Vector3(0.5f, 0.5f, 1.0f))));
		
		seq.Play();
	}

	/// <summary>
	/// Converts a screen point to world space through the overlay camera.
	/// </summary>
	public Vector3 GetPlayOverlayPosition(Vector3 origin)
	{
		return cam.ScreenToWorldPoint(origin);
	}
	#endregion


	#region Process

	/// <summary>
	/// Tutorial mode hides the top UI, bottom buttons and bottom background; otherwise all three
	/// are shown.
	/// </summary>
	void SwitchUI(bool isTutorial)
	{
		if (isTutorial == true)
		{
			topUIRoot.SetActive(false);
			bottomButtonRoot.SetActive(false);
			bottomBg.SetActive(false);
		}
		else
		{
			topUIRoot.SetActive(true);
			bottomButtonRoot.SetActive(true);
			bottomBg.SetActive(true);
		}
	}
	#endregion
}
