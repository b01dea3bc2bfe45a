/*
 * Drives one world-map button. SetData positions it from static coordinates, loads its normal and
 * hover sprites by map id, toggles the quest badge, and swaps sprites on pointer enter and exit.
 * PlayEffect runs SetData, then enables the animator and waits for the first animation end.
 * OnClickAsObservable reports the map id of a single click.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System;
using Datapool.Staticdata;

namespace Codex
{
public class WorldMapCell : Object2D {

    [SerializeField]
    UnityEngine.UI.Button _selfButton;
    [SerializeField]
    Image _badge;
    [SerializeField]
    UnityAnimationBase _animeBase;
    [SerializeField]
    Image whiteMask;
    [SerializeField]
    Sprite maskSprite;
    int mapId;
    Sprite defaultSprite;
    Sprite onTapSprite;
    const int ZEUS_TOWN = 120;
    public void SetData(Maplist sdMap, bool isQuest)
    {
        mapId = sdMap.ID;
        // Only this map id gets maskSprite on the white mask, resized to native size.
        if (mapId == ZEUS_TOWN) {
            whiteMask.sprite = maskSprite;
            whiteMask.SetNativeSize();
        }
        // For example, map 105 loads "m_button105" and "m_button105_on".
        defaultSprite = SpriteLoader.loadSprite("m_button" + mapId);
        onTapSprite = SpriteLoader.loadSprite("m_button" + mapId + "_on");
       _selfButton.image.sprite = defaultSprite;
        _selfButton.image.SetNativeSize();

        _badge.enabled = isQuest;

        // pos_y is negated so that static data can count downward from the anchor.
        rect.anchoredPosition = new UnityEngine.Vector2(sdMap.pos_x, -sdMap.pos_y);

        // Both hover subscriptions are disposed together with this cell's game object.
        var trigger = _selfButton.gameObject.SafeAddComponent<ObservableEventTrigger>();
        trigger.OnPointerEnterAsObservable()
            .Do(_ =>
            {
                _selfButton.image.sprite = onTapSprite;
            })
            .Subscribe()
            .AddTo(gameObject);
        
        trigger.OnPointerExitAsObservable()
           .Do(_ =>
           {
               _selfButton.image.sprite = defaultSprite;
           })
           .Subscribe()
           .AddTo(gameObject);
    }

    /// <summary>
    /// エフェクトを再生する時に呼ぶのだ。
    /// </summary>
    public System.Collections.IEnumerator PlayEffect(Maplist sdMap, bool isQuest)
    {
        this.SetData(sdMap, isQuest);
        
        _animeBase.animator.enabled = true;
       
        yield return onAnimationComplete().StartAsCoroutine();
    }

    IObservable<Unit> onAnimationComplete()
    {
        // FirstOrDefault completes the sequence after the first end event, which lets the
        // coroutine above resume.
        return _animeBase.onEndAnimation().AsUnitObservable().FirstOrDefault();
    }

    /// <summary>
    /// MapIdが入った
    /// </summary>
    public IObservable<int> OnClickAsObservable()
    {
        // Emits the stored mapId instead of the click event, for a single click only.
        return _selfButton.OnClickAsObservableOnce().Select(_ => mapId);
    }
}
}
