/*
 * Dialog that shows one trophy's name message, full image and sparkle animation, taking the trophy
 * from its screen Argument. After initialization it records the trophy id in a comma-separated
 * cache file, appending the id only when it is not already listed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.Linq;
using UniRx;

namespace Codex
{
    public class TrophyDetailDialog : ScreenBase
    {
        [SerializeField]
        Text Message;

        [SerializeField]
        Button closeButton;

        [SerializeField]
        Image Thumbnail;

        [SerializeField]
        TrophyKiraAnimation kiraAnimation;

        protected override IEnumerator BeforeInitializeScreen(IObservable<UniRx.Unit> initialRequestDataAsObservable)
        {
            // The argument must be a Trophy, because param.name below dereferences it without a
            // null check.
            var param = this.Argument as Datapool.Staticdata.Trophy;

            // This subscription's lifetime is tied to ScreenManager's current screen rather than
            // to this dialog object.
            closeButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                SingletonBase<ScreenManager>.Instance.CloseDialog();
            }).AddTo(SingletonBase<ScreenManager>.Instance.CurrentScreen);

            this.Message.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.MAP_TROPHY_A_01,
                param.name);

            yield return AssetLoader.loadSprite("IMG/GuardianTrophy/" + param.image).StartAsCoroutine((sprite) =>
            {
                // A failed load leaves the thumbnail as it was.
                if (sprite != null)
                {
                    this.Thumbnail.sprite = sprite;
                    this.Thumbnail.enabled = true;
                }
            });

            if (kiraAnimation != null)
            {
                kiraAnimation.gameObject.SetActive(false);
                kiraAnimation.Initialize(200, 250);
                kiraAnimation.gameObject.SetActive(true);
                kiraAnimation.StartAnimation();
            }

            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        protected override void InitializeScreen()
        {
            base.InitializeScreen();

            GachaBadgeFileSave();
        }

        private void GachaBadgeFileSave()
        {
            var trophy = this.Argument as Datapool.Staticdata.Trophy;
            var pathName = Application.temporaryCachePath + "/TrophyBadge";
            if (File.Exists(pathName))
            {
                string trophyList = File.ReadAllText(pathName);
                string[] trophyArray = trophyList.Split(',');

                // Entries are compared as whole strings after splitting on commas, so with "3,12"
                // stored, id 1 counts as absent, and viewing id 7 writes "3,12,7".
                if (!trophyArray.Contains(trophy.ID.ToString()))
                {
                    trophyList = trophyList + "," + trophy.ID.ToString();
                    File.WriteAllText(pathName, trophyList);
                }
            }
            else
            {
                // With no file yet, the file is created holding only this id.
                File.WriteAllText(pathName, trophy.ID.ToString());
            }
        }

        private void OnDestroy()
        {
            // Drops the sprite reference when the dialog is destroyed.
            this.Thumbnail.sprite = null;
            this.Thumbnail = null;
        }
    }
}
