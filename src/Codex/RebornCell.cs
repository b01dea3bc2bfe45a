/*
 * Displays one guardian entry in a reborn list. SetDataAsync wraps the SetData coroutine so
 * callers can wait on it. SetData loads the icon sprite, then fills the images and texts from a
 * PlayerGuardianInfo. It also subscribes to the guardian's reborn count and lock flag, so the cell
 * keeps updating after setup. Clicks come out as a stream of this cell, and the selection frame is
 * switched from outside.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using Tacticsoft;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class RebornCell : Object2D
    {
        [SerializeField]
        Image Thumbnail;

        // 属性
        [SerializeField]
        Image Element;
        // レアリティ
        [SerializeField]
        Image Rarity;
        // 名前
        [SerializeField]
        Text Name;
        // 現在のレベル
        [SerializeField]
        Text Level;
        // パーソナリティ名
        [SerializeField]
        Text Type;
        // 再生回数
        // 7回の表示
        [SerializeField]
        GameObject Max;

        [SerializeField]
        Text ReinCount;
        // N回の表示
        [SerializeField]
        GameObject Rein;
        [SerializeField]
        Button selfButton;
        [SerializeField]
        GameObject Mask;
        [SerializeField]
        GameObject Frame;
        public PlayerGuardianInfo gInfo;

        /// <summary>
        /// Nothing runs until the returned observable is subscribed; it completes once SetData has
        /// finished.
        /// </summary>
        public IObservable<Unit> SetDataAsync(PlayerGuardianInfo data)
        {
            return Observable.FromCoroutine(() => SetData(data));
        }

        IEnumerator SetData(PlayerGuardianInfo data)
        {
            // The cell stays hidden until the thumbnail has loaded and every field below is set.
            gameObject.SetActive(false);
            gInfo = data;

            IObservable<Unit> task1 =
            ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(gInfo.ID, GuardianThumnailType.Icon, this);
            yield return Observable.WhenAll(task1).StartAsCoroutine();

            // Keeps the sprite already on the image when no thumbnail is available after loading.
            Thumbnail.sprite = gInfo.thumbnail() != null ? gInfo.thumbnail() : Thumbnail.sprite;
            Thumbnail.material = gInfo.sd.Material();
            //アイドル属性スプライトをセットする
            Element.sprite = gInfo.elementSprite();
            //レアリティスプライトをセットする
            Rarity.sprite = gInfo.sd.raritySprite();
            Name.text = gInfo.Name;
            gInfo.LevelStr(Level);
            Type.text = gInfo.PersonalNameRP.Value;
            // Runs the handler for each reborn count the stream emits; a count of 6 swaps the
            // count text for the max marker.
            gInfo.RebornCountRP
             .ForEachAsync(v =>
             {
                 //7回になったら「MAX」と表示する
                 if (v == 6)
                 {
                     Rein.SetActive(false);
                     Max.SetActive(true);
                 }
                 else
                 {
                     Max.SetActive(false);
                     //「N回」と表示する
                     ReinCount.text = TextLocalize.CreateText(
                         CONSTPARAM.Screen_text.ENUM_ID.OTHER_F_30,
                         v);
                 }
             })
             .Subscribe()
             .AddTo(this);

            gInfo.IsLockRP
            .Subscribe(flag =>
            {
                // A locked guardian is covered by the mask, and its button stops taking clicks.
                Mask.SetActive(flag);
                selfButton.enabled = !flag;
            }).AddTo(gameObject);

            gameObject.SetActive(true);
        }

        public IObservable<RebornCell> onClickAsObservable()
        {
            // Maps each click to this cell, so a subscriber merged over many cells can tell which
            // one was pressed.
            return selfButton.OnClickAsObservable().Select(_ => this);
        }

        public void SelectionFrameEnable(bool enable)
        {
            Frame.SetActive(enable);
        }
    }
}
