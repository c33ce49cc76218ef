/*
 * A tip popup that shows either its before-buying or its after-buying panel, depending on
 * UncleBill.IsRich. Each entry plays a sound and calls Init, so the choice is made fresh every
 * time the popup opens. Close, OK and escape all close TipPopup, and only escape plays no button
 * sound.
 */
using PriveLio;
using PriveLio.Diagnostics;
using UnityEngine;

public class TipPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField]
    private GameObject beforeBuying;
    [SerializeField]
    private GameObject afterBuying;

    public void DoDataExchange()
    {
    }

	public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");
        Init();
    }

	public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
    }

    public void Init()
    {
        // Exactly one of the two panels is active at a time.
        var isRich = PriveLio.Store.UncleBill.IsRich;
        beforeBuying.SetActive(!isRich);
        afterBuying.SetActive(isRich);
    }

    void OnEscape()
    {
        Scene.ClosePopup("TipPopup");
    }

    void OnClickClose()
    {
        BMSoundHelper.Play("button_common");
        Scene.ClosePopup("TipPopup");
    }

    void OnClickOK()
    {
        BMSoundHelper.Play("button_common");
        Scene.ClosePopup("TipPopup");
    }
}
