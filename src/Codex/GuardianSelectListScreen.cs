/*
 * Shows the guardian list as a picker for a follow-up screen chosen by a screen key. The key
 * defaults to item selection and can be replaced by an int passed as the screen argument. Through
 * NextScreenSetting the key decides the title sprite and tutorial, and it also chooses the list
 * filter. NextScreenSetting stores the key in ScreenManager.GuardianScreenKey. Two click
 * subscriptions split on the key. Item selection pushes the target screen with the guardian info
 * as its argument, while any other key pushes the target and then hands the guardian to its
 * GuardianCommonScreen.
 */
using System.Collections;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.ScreenManagement;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Codex
{
    public class GuardianSelectListScreen : ScreenBase
    {
        [SerializeField]
        GameObject guardianListPrefab;

        /// <summary>
        /// 守護獣リスト表示UIオブジェクト。
        /// </summary>
        GuardianListCommon guardianList;

        [SerializeField]
        Image titleImage;

        [SerializeField]
        Sprite titleItem;
        [SerializeField]
        Sprite titleEvol;
        [SerializeField]
        Sprite titleGear;
        [SerializeField]
        Sprite titleReborn;

        /// <summary>
        /// Both Where filters read this at click time, so a later change in InitializeScreen
        /// redirects taps to the new key.
        /// </summary>
        int nextScreenKey = ScreenKey.FORGE_ITEM_SELECT_SCREEN;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            //守護獣リスト作成
            GameObject listObj = this.gameObject.Add(guardianListPrefab, TransformCloneType.KeepOriginal, true);
            guardianList = listObj.GetComponent<GuardianListCommon>();
            // Any argument that is not a boxed int, including null, leaves the default key.
            int? key = Argument as int?;
            if (key != null)
            {
                nextScreenKey = key.Value;
            }
            // This must run after guardianList is assigned, because the item case sets IsDeck on
            // it.
            NextScreenSetting();

            //リストセルタップ時の処理設定
            //　アイテム装着時
            guardianList.OnClickAsObservable()
                .Where(_ => nextScreenKey == ScreenKey.FORGE_ITEM_SELECT_SCREEN)
                .SelectMany(cell =>
                {
                    return ScreenManager.Instance.PushScreen(nextScreenKey, cell.GuardianInfo);
                }).Subscribe().AddTo(this);

            // その他（進化・属性付け・転生）
            guardianList.OnClickAsObservable()
                .Where(_ => nextScreenKey != ScreenKey.FORGE_ITEM_SELECT_SCREEN)
                .SelectMany(cell => ScreenManager.Instance.PushScreen(nextScreenKey), (cell, go) =>
                {
                    var com = go.GetComponent<GuardianCommonScreen>();

                    // 転生の素材だけは別リストを渡す
                    if (nextScreenKey == ScreenKey.CHAR_CHANGE_SCREEN)
                    {
                        // Only reborn also receives the whole list component, in addition to the
                        // guardian.
                        com.setGuardianCellData(guardianList);
                    }
                    com.setGuardianInfo(cell.GuardianInfo);
                    return cell;
                }).Subscribe().AddTo(this);

            // リスト生成

            // 転生の場合は「6回目転生していないもの」しか出さない
            if (nextScreenKey == ScreenKey.CHAR_CHANGE_SCREEN)
            {
                // The filter is chosen once, from the key at creation time. A guardian with
                // RebornCountRP 5 still appears, while one at 6 or more is hidden.
                yield return guardianList.CreateScreenAsync(false, 999, g => g.RebornCountRP.Value < 6).StartAsCoroutine();
            }
            else
            {
                yield return guardianList.CreateScreenAsync(false, 999).StartAsCoroutine();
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

            // Adopts the key stored by NextScreenSetting unless GuardianScreenTop has reset it to
            // NONE_SCREEN.
            if (ScreenManager.Instance.GuardianScreenKey != ScreenKey.NONE_SCREEN)
            {
                nextScreenKey = ScreenManager.Instance.GuardianScreenKey;
            }
        }


        public void NextScreenSetting()
        {
            // Stored so that InitializeScreen can read it back on a later setup.
            ScreenManager.Instance.GuardianScreenKey = nextScreenKey;

            //各画面の読み込みと、前画面の表示設定
            switch (nextScreenKey)
            {
                case ScreenKey.FORGE_ITEM_SELECT_SCREEN: //アイテム付け替え
                    titleImage.sprite = titleItem;
                    guardianList.IsDeck = true;
                    TutorialController.Instance.PlayMenuTutorial(TutorialMenu.menu_scene6);
                    break;
                case ScreenKey.TRIBUNE_ATTRIBUTE_SCREEN: //属性付け替え
                    titleImage.sprite = titleEvol;
                    TutorialController.Instance.PlayMenuTutorial(TutorialMenu.menu_scene8);
                    break;
                case ScreenKey.GUARDIAN_GEAR_INVENTORY_SCREEN: //装備モード
                    titleImage.sprite = titleGear;
                    break;
                case ScreenKey.CHAR_CHANGE_SCREEN: //転生
                    titleImage.sprite = titleReborn;
                    TutorialController.Instance.PlayMenuTutorial(TutorialMenu.menu_scene10);
                    break;
                // Any other key keeps the current title and starts no tutorial.
                default:
                    break;
            }
        }

        // Raises the screen visible event.
        public override void ViewWillAppear()
        {
            // if visble, update list
            base.ViewWillAppear();
            // Reloads the list whenever the screen is about to appear.
            guardianList.UpdateListView();

        }


    }
}
