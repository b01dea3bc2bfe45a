/*
 * Serves as the guardian menu hub, where each button opens another screen and skill-gated features
 * stay locked until learned. Before setup, it clears the remembered guardian target screen, loads
 * the sprite sheet, and sets each gated button's lock overlay and interactability from
 * playerskill.Learned. During setup, it starts a background preload of icon thumbnails for owned
 * guardians and wires every button and lock overlay. Clicking a lock overlay opens the lock dialog
 * for the same number pair that the Learned check used. Item, guardian and gear data are requested
 * in sequence, and the end of the screen animation advances the tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.ScreenManagement;

namespace Codex
{
    public class GuardianScreenTop : ScreenBase
    {
        [SerializeField]
        Button partyButton;    //パーティ表示ボタン
        [SerializeField]
        Button itemButton;    //アイテム画面ボタン
        [SerializeField]
        Button evolButton;    //進化画面ボタン
        [SerializeField]
        Button rebornButton;    //転生画面ボタン

        [SerializeField]
        Button materializeButton;    //物質化画面ボタン
        [SerializeField]
        Button gearSaleButton;    //装備売却画面ボタン
        [SerializeField]
        Button gearInheritanceButton;    //装備継承画面ボタン
        [SerializeField]
        Button sellButton;    //売却画面ボタン
        [SerializeField]
        Button listButton;    //守護獣リストボタン
        [SerializeField]
        Button pictureBookButton;    //図鑑ボタン
        /// <summary>
        /// The lock overlays are buttons, so tapping a locked feature can open its lock dialog.
        /// </summary>
        [SerializeField]
        Button itemLockImage; //アイテムのロック
        [SerializeField]
        Button evolLockImage; //進化のロック
        [SerializeField]
        Button rebornLockImage; //転生のロック
        [SerializeField]
        Button materializeLockImage; //物質化のロック
        [SerializeField]
        Button gearInheritanceLockImage; //装備継承のロック

        /// <summary>
        /// Handle of the thumbnail preload. It becomes null once the preload has finished or been
        /// stopped, which tells OnDestroy whether anything is left to stop.
        /// </summary>
        Coroutine guardianThumbnailLoadTask;

        /// <summary>
        /// Waits on the preload coroutine, then clears the handle. It is started right after the
        /// preload in InitializeScreen.
        /// </summary>
        IEnumerator CheckThumbnailPreloadDone()
        {
            yield return guardianThumbnailLoadTask;
            guardianThumbnailLoadTask = null;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Stops the preload only if its handle is still set, meaning it has not finished yet.
            if (guardianThumbnailLoadTask != null)
            {
                StopCoroutine(guardianThumbnailLoadTask);
                guardianThumbnailLoadTask = null;
            }
        }

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            // GuardianSelectListScreen adopts the stored key only when it is not NONE_SCREEN.
            // Clearing it here makes that screen fall back to its own argument rather than a key
            // left from an earlier visit.
            ScreenManager.Instance.GuardianScreenKey = ScreenKey.NONE_SCREEN;

            // 画面に使用するスプライトシートをロードします。
            yield return SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this).StartAsCoroutine();

            //学習することでアイテムの鍛錬が可能になる。
            try
            {
                // Each gated feature follows the same pattern. A true result from Learned hides
                // the lock overlay and enables the button. The matching LockDialog call in
                // InitializeScreen reuses the same number pair.
                var itemLock = DATAPOOL.ROOT.playerskill.Learned(3, 1);
                itemLockImage.gameObject.SetActive(!itemLock);
                itemButton.interactable = itemLock;

                //進化
                var evolLock = DATAPOOL.ROOT.playerskill.Learned(7, 2);
                evolLockImage.gameObject.SetActive(!evolLock);
                evolButton.interactable = evolLock;

                //学習することで進化の転生が可能になる。
                var rebornLock = DATAPOOL.ROOT.playerskill.Learned(4, 1);
                rebornLockImage.gameObject.SetActive(!rebornLock);
                rebornButton.interactable = rebornLock;

                //学習することで物質化が可能になる。
                var matLock = DATAPOOL.ROOT.playerskill.Learned(7, 1);
                materializeLockImage.gameObject.SetActive(!matLock);
                materializeButton.interactable = matLock;

                //学習することで装備継承が可能になる。
                var gearInheritanceLock = DATAPOOL.ROOT.playerskill.Learned(7, 3);
                gearInheritanceLockImage.gameObject.SetActive(!gearInheritanceLock);
                gearInheritanceButton.interactable = gearInheritanceLock;

            }
            catch (Exception)
            {
                //２周目以降が無効にならない暫定対処で転生は強制ロック解除する。
                rebornLockImage.gameObject.SetActive(false);
                // This runs when any Learned call throws. Checks after the failing one are skipped
                // and leave their overlays and buttons untouched. The reborn overlay is hidden and
                // its button is enabled regardless of the skill.
                rebornButton.interactable = true;

            }

            yield break;
        }

        protected override void InitializeScreen()
        {
            base.InitializeScreen();

            // Distinct ensures each ID is requested once, even when several owned guardians share
            // it.
            List<PlayerGuardianInfo> playerGuardians = DATAPOOL.ROOT.HaveGuardians();
            guardianThumbnailLoadTask = ThumbnailSpriteBatchLoader
                .LoadGuardianThumbnailSprite(playerGuardians.Select(p => p.ID).Distinct().ToArray(), GuardianThumnailType.Icon, this).StartAsCoroutine();
            // This must start after the handle is assigned, because it waits on that handle.
            StartCoroutine(CheckThumbnailPreloadDone());

            // Each button maps clicks through SelectMany into SetNextScreen and subscribes without
            // a handler. AddTo ties the subscription to this GameObject, so it ends when the
            // screen is destroyed.
            partyButton.OnClickAsObservable().SelectMany(_ =>
            {
                return SetNextScreen(ScreenKey.GUARDIAN_PARTY_SCREEN);
            }).Subscribe().AddTo(this.gameObject);    //パーティ画面設定

            listButton.OnClickAsObservable().SelectMany(_ =>
            {
                return SetNextScreen(ScreenKey.GUARDIAN_DISPLAY_SCREEN);
            }).Subscribe().AddTo(this.gameObject);    //守護獣リスト画面設定

            sellButton.OnClickAsObservable().SelectMany(_ =>
            {
                return SetNextScreen(ScreenKey.GUARDIAN_SALE_SCREEN);
            }).Subscribe().AddTo(this.gameObject);    //売却画面設定

            itemButton.OnClickAsObservable().SelectMany(_ =>
            {
                // This button and the reborn button pass 27 together with the target key, while
                // the other screen buttons pass only a key or a key with a setting.
                return SetNextScreen(27, ScreenKey.FORGE_ITEM_SELECT_SCREEN);
            }).Subscribe().AddTo(this.gameObject);    //アイテム画面設定

            //ロック切り替え
            itemLockImage.OnClickAsObservable().SelectMany(state => DATAPOOL.ROOT.playerskill.LockDialog(3, 1)).Subscribe().AddTo(this.gameObject);

            pictureBookButton.OnClickAsObservable().SelectMany(_ =>
            {
                return SetNextScreen(ScreenKey.STORY_BOOKPAGE_SCREEN);
            }).Subscribe().AddTo(this.gameObject);    //ストーリーページ画面設定


            evolButton.OnClickAsObservable().SelectMany(_ => SetNextScreen(ScreenKey.GUARDIAN_EVOLVE_SCREEN)).Subscribe().AddTo(this.gameObject);    //進化画面設定

            //ロック切り替え
            evolLockImage.OnClickAsObservable().SelectMany(_ => DATAPOOL.ROOT.playerskill.LockDialog(7, 2)).Subscribe().AddTo(this.gameObject);

            rebornButton
                .OnClickAsObservable()
                .SelectMany(_ => SetNextScreen(27, ScreenKey.CHAR_CHANGE_SCREEN))
                .Subscribe()
                .AddTo(this.gameObject);    //転生画面設定

            //ロック切り替え
            rebornLockImage.OnClickAsObservable().SelectMany(_ => DATAPOOL.ROOT.playerskill.LockDialog(4, 1)).Subscribe().AddTo(this.gameObject);


            materializeButton.OnClickAsObservable().SelectMany(_ =>
            {
                return SetNextScreen(ScreenKey.GUARDIAN_MATERIALIZE_SCREEN);
            }).Subscribe().AddTo(this.gameObject);    //物質化画面設定

            //ロック切り替え
            materializeLockImage.OnClickAsObservable().SelectMany(_ => DATAPOOL.ROOT.playerskill.LockDialog(7, 1)).Subscribe().AddTo(this.gameObject);

            gearSaleButton.OnClickAsObservable().SelectMany(_ =>
            {
                // Both gear buttons pass a GearScreenSetting built from 7 and null as the argument
                // for the next screen.
                return SetNextScreen(ScreenKey.GUARDIAN_GEAR_SALE_SCREEN, new GuardianGearScreen.GearScreenSetting(7, null));
            })
                .Select(go => go.GetComponent<GearSaleScreen>())
                .Subscribe().AddTo(this.gameObject);    //装備売却画面設定

            // 追加 装備継承
            gearInheritanceButton.OnClickAsObservable().SelectMany(_ =>
            {
                return SetNextScreen(ScreenKey.GEAR_INHERITANCE_SCREEN, new GuardianGearScreen.GearScreenSetting(7, null));
            }).Subscribe().AddTo(this.gameObject);

            //ロック切り替え
            gearInheritanceLockImage.OnClickAsObservable().SelectMany(_ => DATAPOOL.ROOT.playerskill.LockDialog(7, 3)).Subscribe().AddTo(this.gameObject);

        }

        public override IEnumerator InitialRequestData()
        {
            // The three requests run one after another. Each one is awaited before the next
            // starts, so they never overlap.
            yield return ObservableJRpc.ItemRequest(ObservableJRpc.RequestItemType.All).StartAsCoroutine();
            yield return ObservableJRpc.AllGuardianRequest().StartAsCoroutine();
            yield return ObservableJRpc.GetGearList().StartAsCoroutine();
        }

        protected override void ScreenAnimated()
        {
            base.ScreenAnimated();
            // Shows the next tutorial step only after the screen's entry animation has finished.
            TutorialController.Instance.NextShow();
        }
    }
}
