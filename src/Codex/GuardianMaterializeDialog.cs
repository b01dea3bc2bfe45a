/*
 * Dialog that shows a guardian orb's icon, its held count and the guardian it yields, with a
 * decide button that opens an over-capacity dialog when the player's guardians are full.
 * BeforeInitializeScreen reads the orb from the screen argument, loads the sprite sheet, waits
 * briefly and fills the views. It then loads the over-capacity prefab from an asset bundle into a
 * field. InitializeScreen relies on that field: it wires the close button and, only when owned
 * guardians reach the maximum, the decide button. OnDestroy drops the prefab reference.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Global;
using UniRx;
using SimpleJSON;
using Datapool.Staticdata;
using System;
using ZM;

namespace Codex
{
    public class GuardianMaterializeDialog : ScreenBase
    {
        GuardianOrbInfo orbInfo;

        [SerializeField]
        private Image orbIcon;

        [SerializeField]
        private Text numText;

        [SerializeField]
        private GuardianCellController guardianCell;

        [SerializeField]
        Text currentNumText;
        [SerializeField]
        Text currentNumTextUse;

        [SerializeField]
        private Button decideButton;

        [SerializeField]
        private Button noChangeButton;

        private GameObject possessionGuardianOverDialog;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            orbInfo = Argument as GuardianOrbInfo;
            // ロードしたいスプライトシートを列挙
            yield return Observable.StartAsCoroutine(
                Observable.WhenAll(
                    SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this)
                    ));
            // 描画が待たされている分だけ準備をする
            yield return new WaitForSeconds(0.1f);
            // The count shown in the use text is fixed at 10 and does not come from the orb data.
            int haveNum = 10;
            orbIcon.sprite = SpriteLoader.loadSprite(orbInfo.sd.thumbnail());
            numText.text = orbInfo.num.ToString();
            guardianCell.SetPlayerGuardian(orbInfo.sd_guardian);
            string currentText = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.PROVISIONAL_ID_05, orbInfo.sd.name, orbInfo.num.ToString());
            currentNumText.text = currentText;
            currentNumTextUse.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.DIALOG_B_55, haveNum.ToString());

            // The loaded prefab is kept in a field so that InitializeScreen can pass it to
            // ShowDialog.
            yield return Observable.StartAsCoroutine(
                AssetLoader.fromAB<GameObject>(
                "Screen/GuardianScreen/Dialog/PossessionGuardianOverDialog.prefab")
                , go =>
                {
                    possessionGuardianOverDialog = go;
                }
                );

        }
        public override IEnumerator InitialRequestData()
        {
            yield break;
        }
        protected override void InitializeScreen()
        {
            base.InitializeScreen();
            noChangeButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    SingletonBase<ScreenManager>.Instance.CloseDialog();
                }).AddTo(gameObject);
            var haveList = DatapoolExtensionForPlayerGuardian.HaveGuardians(DATAPOOL.ROOT);
            // Capacity is checked once here, not on each click. When there is room, the decide
            // button gets no handler in this class, and reaching the limit later does not add one.
            if (DatapoolExt.GetMaxGuardianNum(DATAPOOL.ROOT.userdata) <= haveList.Count)
            {
                decideButton.OnClickAsObservable()
                .SelectMany(_ => SingletonBase<ScreenManager>.Instance.ShowDialog(possessionGuardianOverDialog, null, true))
                .Subscribe()
                .AddTo(gameObject);
            }
        }

        protected override void OnDestroy()
        {
            possessionGuardianOverDialog = null;
            base.OnDestroy();
        }
    }
}
