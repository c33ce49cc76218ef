/*
 * Asks whether to continue a board. Entering and leaving play sound cues, and each choice closes
 * the popup named "BoardContinuePopup" with a result string: "Continue" for yes, "New" for no, and
 * "Cancel" for the close button or escape.
 */
using UnityEngine;
using PriveLio.Diagnostics;

public class BoardContinuePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

    [SerializeField]
    private Camera cam;

    [SerializeField]
    private GameObject curtain;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
    }

    #region UI events

    /// <summary>
    /// Escape gives the same "Cancel" result as the close button but plays no button sound.
    /// </summary>
    private void OnEscape()
    {
        Scene.ClosePopup("BoardContinuePopup", "Cancel");
    }

    private void OnClickClose()
    {
        BMSoundHelper.Play("button_common");
        Scene.ClosePopup("BoardContinuePopup", "Cancel");
    }

    private void OnClickNo()
    {
        BMSoundHelper.Play("button_common");
        Scene.ClosePopup("BoardContinuePopup", "New");
    }

    private void OnClickYes()
    {
        BMSoundHelper.Play("button_common");
        Scene.ClosePopup("BoardContinuePopup", "Continue");
    }

    #endregion
}
