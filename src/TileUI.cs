/*
 * Drives one board tile's visuals and input. Init binds a Tile model and its grid position, and
 * Reset restores the collider, visibility, scale and original sprite and clears the select and
 * hint state. Selection and hints share the mask and the tile tint, so Select, Unselect,
 * PlayHintAnim and StopHintAnim each hide or bring back what the other turned on, keyed on
 * isHintOn. Motion comes from HOTween tweens on the transform: a shake, an entry move and a
 * shuffle out and back. Clicks are forwarded through onClickTile, and Matched clears that callback
 * before passing the object to BMPool.Abandon.
 */
using UnityEngine;
using System.Collections;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class TileUI : BMRecycler
{
    [SerializeField]
    private tk2dSlicedSprite tileImage;
    [SerializeField]
    private tk2dSlicedSprite mask;
    [SerializeField]
    private ParticleSystem selectEffect;
    [SerializeField]
    private ParticleSystem hintEffect;
    [SerializeField]
    private ParticleSystem hintFlare;
    [SerializeField]
    private ParticleSystem matchEffect;

    public System.Action<TileUI> onClickTile;

    /// <summary>
    /// Set by Init; Reset and LayerIndex both read it, so Init has to run before either.
    /// </summary>
    private Tile tile;
    /// <summary>
    /// Grid coordinates rather than a transform position: x and y come from the tile's Ground and z
    /// holds the layer index. X, Y and Z truncate each of them to int.
    /// </summary>
    private Vector3 tilePos;
    /// <summary>
    /// Resting local position, set from outside through OriginLocalPos. The entry and shuffle-end
    /// tweens move back to it, and the shuffle-out tween keeps its y and z.
    /// </summary>
    private Vector3 originLocalPos;
    /// <summary>
    /// True from PlayHintAnim until StopHintAnim or Reset. Unselect and PlaySelectAnim read it to
    /// pass the mask and flare between the hint and the selection.
    /// </summary>
    private bool isHintOn;
    private bool isSelected;

    private Color SELECT_COLOR = new Color32(188, 255, 60, 255);
    private Color HINT_START_COLOR = new Color32(148, 255, 251, 100);
    private Color HINT_END_COLOR = new Color32(75, 248, 255, 100);
    private float START_ANIMATION_Y = 20f;
    private float SHUFFLE_DEST_X = 15f;
    private float SHUFFLE_ANIM_DURATION = 0.4f;
    private float START_ANIM_DURATION = 0.1f;

    public Vector3 Pos
    {
        get
        {
            return tilePos;
        }
    }
    public int X
    {
        get
        {
            return (int)tilePos.x;
        }
    }
    public int Y
    {
        get
        {
            return (int)tilePos.y;
        }
    }
    public int Z
    {
        get
        {
            return (int)tilePos.z;
        }
    }
    public Vector3 OriginLocalPos
    {
        get
        {
            return originLocalPos;
        }
        set
        {
            originLocalPos = value;
        }
    }
    public bool IsHintOn
    {
        get
        {
            return isHintOn;
        }
    }
    public int LayerIndex
    {
        get
        {
            Debugger.Assert(tile != null);
            return tile.LayerIndex;
        }
    }

    public void Init(Tile _tile)
    {
        Debugger.Assert(_tile != null);

        tile = _tile;
        // Reset reads tile.OriginImageIndex, so tile must be assigned before this call.
        Reset();

        tilePos = new Vector3(_tile.Ground.x, _tile.Ground.y, _tile.LayerIndex);
    }
    public void UpdateImage(int imgIndex)
    {
        // Sprite names are built as "tile_" plus the index, so 7 gives "tile_7". Reset uses the
        // same scheme with the tile's original index.
        tileImage.SetSprite("tile_" + imgIndex);
    }
    public void Reset()
    {
        // Restores the collider, the active state and the scale, which DisableCollider or tweens
        // may have changed.
        GetComponent<BoxCollider>().enabled = true;
        gameObject.SetActive(true);
        transform.localScale = Vector3.one;
        tileImage.SetSprite("tile_" + tile.OriginImageIndex);

        isSelected = false;
        isHintOn = false;
        // Both stops run even when nothing is playing. StopHintAnim also halts a pending hint
        // coroutine.
        StopSelectAnim();
        StopHintAnim();
    }
    public void Select()
    {
        isSelected = true;

        BMSoundHelper.Play("tile_select");
        PlaySelectAnim();
    }
    public void Unselect()
    {
        isSelected = false;

        StopSelectAnim();
        // A hint hidden by PlaySelectAnim comes back in its faded end state instead of replaying
        // the whole hint animation.
        if (isHintOn)
        {
            hintFlare.gameObject.SetActive(true);
            SetMaskState(true, HINT_END_COLOR);
        }
    }
    void PlaySelectAnim()
    {
        // The mask is hidden so that the selection tint shows on the tile image.
        if (mask.gameObject.activeSelf)
        {
            SetMaskState(false, Color.white);
        }
        if (isHintOn)
        {
            hintEffect.gameObject.SetActive(false);
            hintFlare.gameObject.SetActive(false);
        }
        tileImage.color = SELECT_COLOR;
        selectEffect.gameObject.SetActive(true);
    }
    void StopSelectAnim()
    {
        tileImage.color = Color.white;
        selectEffect.gameObject.SetActive(false);
    }
    public void PlayNotSelectable(float duration, float degree)
    {
        // Completing any running transform tween first means a repeated call starts from a settled
        // rotation.
        HOTween.Complete(transform);

        var seq = new Sequence();
        // Four equal quarters of the duration turn z to -degree, +degree, -degree/2 and then 0.
        // For example, duration 0.4 and degree 10 give 0.1 s steps to -10, 10, -5 and 0 degrees.
        seq.Append(HOTween.To(transform, duration * 0.25f, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0f, 0f, -degree)))));
        seq.Append(HOTween.To(transform, duration * 0.25f, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0f, 0f, degree)))));
        seq.Append(HOTween.To(transform, duration * 0.25f, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0f, 0f, -degree * 0.5f)))));
        seq.Append(HOTween.To(transform, duration * 0.25f, new TweenParms().Prop("localRotation", new PlugQuaternion(Vector3.zero))));
        seq.Play();
    }
    public void PlayHintAnim()
    {
        isHintOn = true;
        StopSelectAnim();
        SetMaskState(true, HINT_START_COLOR);
        // Started by name so that StopHintAnim can stop it with the same string.
        StartCoroutine("CoHintAnim");
    }
    IEnumerator CoHintAnim()
    {
        hintEffect.gameObject.SetActive(true);
        hintFlare.gameObject.SetActive(true);
        hintEffect.Play();
        // The effect plays twice, and each wait lasts one effect duration. Halfway through the
        // second play the mask starts fading to HINT_END_COLOR over the remaining half, so with a
        // 1 s effect the fade runs from 1.5 s to 2 s.
        yield return new WaitForSeconds(hintEffect.duration);
        hintEffect.Play();
        yield return new WaitForSeconds(hintEffect.duration * 0.5f);
        HOTween.To(mask, hintEffect.duration * 0.5f, new TweenParms().Prop("color", HINT_END_COLOR));
    }
    public void StopHintAnim()
    {
        isHintOn = false;
        // The hint coroutine and its mask fade end here, so neither tints the mask later.
        StopCoroutine("CoHintAnim");
        // Any mask color tween jumps to its end here, and SetMaskState then overwrites the color
        // with white.
        HOTween.Complete(mask);
        SetMaskState(false, Color.white);
        hintEffect.gameObject.SetActive(false);
        hintFlare.gameObject.SetActive(false);
    }
    public void SetMatchable(bool isMatchable)
    {
        // With the free-tile highlight setting on, tiles that cannot be matched get the dark mask.
        // With it off, the mask is hidden whatever isMatchable is.
        if (DataContainer<Data.Root>.Data.gameData.record.setting.isFreeTileHightlightOn)
        {
            SetMaskState(!isMatchable, new Color32(0, 0, 0, 115));
        }
        else
        {
            SetMaskState(false, new Color32(0, 0, 0, 115));
        }
    }
    public void SwitchMatchEffect(bool isOn)
    {
        if (isOn)
        {
            matchEffect.Play();
        }
        else
        {
            matchEffect.Stop();
        }
    }
    public void PlayEnterAnim()
    {
        // Starts from whatever local position the tile has now.
        HOTween.To(transform, START_ANIM_DURATION, new TweenParms().Prop("localPosition", originLocalPos).Ease(EaseType.EaseOutSine));
    }
    public void PlayShuffleStartAnim(int center)
    {
        StopSelectAnim();

        Vector3 pos = Vector3.zero;
        // Tiles left of the center column go to local x -SHUFFLE_DEST_X and tiles right of it go
        // to +SHUFFLE_DEST_X. Tiles on the center column split by layer, with even layers going
        // left. For example, with center 5, x 3 goes to -15, x 8 goes to 15, and x 5 on layer 2
        // goes to -15.
        if (tilePos.x < center)
        {
            pos.x = -SHUFFLE_DEST_X;
        }
        else if (tilePos.x > center)
        {
            pos.x = SHUFFLE_DEST_X;
        }
        else
        {
            pos.x = (LayerIndex % 2 == 0) ? -SHUFFLE_DEST_X : SHUFFLE_DEST_X;
        }
        pos.y = originLocalPos.y;
        pos.z = originLocalPos.z;

        HOTween.To(transform, SHUFFLE_ANIM_DURATION, new TweenParms().Prop("localPosition", pos).Ease(EaseType.EaseOutSine));
    }
    public void PlayShuffleEndAnim()
    {
        // An unfinished shuffle-out is snapped to its end so that two position tweens never run
        // together.
        HOTween.Complete(transform);
        HOTween.To(transform, SHUFFLE_ANIM_DURATION, new TweenParms().Prop("localPosition", originLocalPos).Ease(EaseType.EaseOutSine));
    }
    public void DisableCollider()
    {
        GetComponent<BoxCollider>().enabled = false;
    }
    public void Matched()
    {
        StopSelectAnim();
        // Clearing the callback keeps later clicks on this object from reaching the old handler.
        if (onClickTile != null)
        {
            onClickTile = null;
        }
        BMPool.Abandon(gameObject);
    }
    public void OnClickTile(tk2dUIItem item)
    {
        if (onClickTile != null)
        {
            onClickTile(this);
        }
    }
    /// <summary>
    /// The color is set even when the mask is being hidden.
    /// </summary>
    private void SetMaskState(bool isActive, Color color)
    {
        mask.gameObject.SetActive(isActive);
        mask.color = color;
    }
}
