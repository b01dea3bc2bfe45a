/*
 * Gives the dialog's RectTransform a fixed width and height chosen by windowSize. The matching
 * size value is then written back to windowSize. SetDialogWindowSize is the public entry point and
 * dispatches to one private setter for each supported size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Codex {

/// <summary>
/// The Image requirement also means the object is a UI element, so
/// GetComponent&lt;RectTransform&gt; finds a RectTransform.
/// </summary>
[RequireComponent(typeof(Image))]
public class DialogCommon : MonoBehaviour {

public DialogWindowSize windowSize;

private void SetDialogWindowMiddle()
{
    RectTransform rt = this.GetComponent<RectTransform>();
    rt.sizeDelta = new Vector2(680, 420);
    windowSize = DialogWindowSize.DIALOG_MIDDLE;
}

private void SetDialogWindowSmall()
{
    RectTransform rt = this.GetComponent<RectTransform>();
    rt.sizeDelta = new Vector2(680, 326);
    windowSize = DialogWindowSize.DIALOG_SMALL;
}

// 上側にSPACEが入るバージョン
private void SetDialogWindowSmallNew()
{
    RectTransform rt = this.GetComponent<RectTransform>();
    // Unlike the others, this stores DIALOG_SMALL rather than the value that selected it, so a
    // second SetDialogWindowSize call applies 680x326 instead of 688x324.
    rt.sizeDelta = new Vector2(688, 324);
    windowSize = DialogWindowSize.DIALOG_SMALL;
}

private void SetDialogWindowH548()
{
    RectTransform rt = this.GetComponent<RectTransform>();
    rt.sizeDelta = new Vector2(598, 548);
    windowSize = DialogWindowSize.DIALOG_H548;
}

private void SetDialogWindowMainte()
{
    RectTransform rt = this.GetComponent<RectTransform>();
    // x=1000、y=600
    rt.sizeDelta = new Vector2(1000, 600);
    windowSize = DialogWindowSize.DIALOG_MAINTE;
}

public void SetDialogWindowSize()
    {
        // Any other windowSize value leaves the rect unchanged.
        switch (windowSize)
        {
            case DialogWindowSize.DIALOG_MIDDLE:
                SetDialogWindowMiddle();
                break;
            case DialogWindowSize.DIALOG_SMALL:
                SetDialogWindowSmall();
                break;
            case DialogWindowSize.DIALOG_SMALL_NEW:
                SetDialogWindowSmallNew();
                break;
            case DialogWindowSize.DIALOG_H548:
                SetDialogWindowH548();
                break;
            case DialogWindowSize.DIALOG_MAINTE:
                SetDialogWindowMainte();
                break;
        }
    }
}

}
