/*
 * Component on each area icon. It holds the area's identity, position and quest type set by the
 * generator. Appear fades the icon in and then enables clicking, which records the area and
 * requests the next screen for it. It then polls every third frame whether the icon's screen point
 * lies inside MapScrollRect and reports the result to Observer. All subscriptions end when the
 * icon's GameObject is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
// エリアのアイコン
public class AreaIconInfo : MonoBehaviour
{
    public int AreaId;               // 自身のエリアID
    public int MapId;                // 自身の場所ID
    public int PosX;                 // X座標
    public int PosY;                 // Y座標
    public Image IconImage;          // エリアのアイコンイメージ
    /// <summary>
    /// The merged quest type from the generator, or 0 when no quest applies.
    /// </summary>
    public int QuestType;

    [SerializeField] Button button = null;
    [SerializeField] Image ClearedMark = null;
    [SerializeField] Image AreaTextBase = null;
    [SerializeField] Text AreaText = null;

    public string areaName = string.Empty;

    public RectTransform MapScrollRect { private get; set; }
    /// <summary>
    /// Optional. While it is null, the visibility poll does nothing.
    /// </summary>
    public IConVisibleObserver Observer { private get; set; }

    public void SetVisibleClearedMark(bool visible){
        ClearedMark.enabled = visible;
    }

	public IEnumerator Appear(){
        IconImage.enabled = true;
        // Alpha starts at zero so the tween fades from 0 to 1.
        IconImage.color = new Color(1f, 1f, 1f, 0f);
        LeanTween.alpha(IconImage.rectTransform, 1f, MapImageResourceLoader.MapIconAppearanceTime).setEase(LeanTweenType.easeOutCirc);

        // Waiting for the tween's full duration means clicks are enabled only once the icon is
        // fully visible.
        yield return new WaitForSeconds(MapImageResourceLoader.MapIconAppearanceTime);
        
        button.enabled = true;
        IconImage.gameObject.GetComponent<UnityEngine.Animator>().enabled = true;
        // Do runs before SelectMany, so the last area ID is saved before the screen change is
        // requested.
        button.OnClickAsObservable().Do(_ => { TemporarilySaved.SetLastAreaId(this.AreaId); })
            .SelectMany(_ => SingletonBase<ScreenManager>.Instance.SetNextScreen('I', this.AreaId)).Subscribe().AddTo(gameObject);

        var rc = IconImage.GetComponent<RectTransform>();
        AreaText.text = areaName;
        Observable.IntervalFrame(3).Subscribe(_ =>{
            if(Observer != null){
                // Converts the icon's world position to a screen point with the default camera,
                // then tests it against the scroll rectangle.
                var pos = RectTransformUtility.WorldToScreenPoint(ScreenBase.GetDefaultCamera(), rc.position);
                if(RectTransformUtility.RectangleContainsScreenPoint(MapScrollRect, pos, ScreenBase.GetDefaultCamera())){
                    // Called on every poll, not only when the state changes.
                    Observer.OnBecameIConVisible();
                }else{
                    Observer.OnBecameIConInvisible();
                }
            }
        }).AddTo(gameObject);
        yield return null;
    }
}
}
