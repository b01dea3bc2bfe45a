/*
 * Confirms turning a guardian orb stack into a guardian, using the GuardianOrbInfo passed as the
 * screen argument. BeforeInitializeScreen loads the sprite sheet, fills the grid with ten copies
 * of the orb's sprite, and sets the thumbnail and texts. InitializeScreen wires the OK button
 * twice with opposite capacity tests, each evaluated at click time. Below the maximum, OK calls
 * the realization RPC and moves to the success screen with its result. At or above the maximum, OK
 * shows the over-capacity dialog. Cancel goes back.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Global;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Unity.Linq;
using Datapool.Staticdata;
using UniRx.Triggers;

namespace Codex
{
    /** OK or Cancel*/
    public class GuardianMaterializeCheckScreen : ScreenBase
    {
        [SerializeField]
        Text titleText;
        [SerializeField]
        Text systemText;
        [SerializeField]
        GameObject gridLayout;
        [SerializeField]
        GameObject pieceRes;

        [SerializeField]
        GuardianThumbnail guardianThumbnail;
        [SerializeField]
        Button okButton;
        [SerializeField]
        Button cancelButton;


        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {

            yield return Observable.StartAsCoroutine(
                    Observable.WhenAll(
                    SpriteLoader.LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID.GUARDIAN_SCREEN, this)
                    ));
            // An argument that is not a GuardianOrbInfo leaves orb null, and the loop below then
            // throws a NullReferenceException.
            GuardianOrbInfo orb = Argument as GuardianOrbInfo;
            for(var i=0;i<10;++i)
            {
                Image img = gridLayout.Add(pieceRes).GetComponent<Image>();
                img.sprite = orb.sd.Sprite();
                img.material = orb.sd.Material();
            }
            // The template is hidden only after the loop, so the copies are made from it while it
            // is still active, and the template itself stays off screen.
            pieceRes.SetActive(false);
            guardianThumbnail.SetGuardian(orb.sd_guardian);
            titleText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_CREATION_B_04);
            // Formats the held orb count next to the same fixed 10 used by the loop above.
            systemText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_CREATION_B_05, orb.num, 10);
        }
        protected override void InitializeScreen()
        {
            base.InitializeScreen();
            GuardianOrbInfo orbInfo = Argument as GuardianOrbInfo;
            // First() completes this stream after one click that passes the test, so this screen
            // can send only one realization request.
            okButton.OnClickAsObservable()
                .Where(
                    _ => DatapoolExt.GetMaxGuardianNum(DATAPOOL.ROOT.userdata)
                        > DatapoolExtensionForPlayerGuardian.HaveGuardians(DATAPOOL.ROOT).Count()
                    )
                .First()
                .SelectMany(_ =>
                     ObservableJRpc.GuardianRealization(orbInfo.sd_guardian.ID))
                .SelectMany(changeValue => SingletonBase<ScreenManager>.Instance.SetNextScreen(CONSTPARAM.SCREEN.GUARD_MATERIALIZE_SCUSSES, changeValue))
                .Subscribe()
                .AddTo(gameObject);
            // There is no First() here, so every click while at capacity opens the dialog again.
            okButton.OnClickAsObservable()
                .Where(
                    _ => DatapoolExt.GetMaxGuardianNum(DATAPOOL.ROOT.userdata)
                        <= DatapoolExtensionForPlayerGuardian.HaveGuardians(DATAPOOL.ROOT).Count()
                    )
                .SelectMany(_ =>
                    SingletonBase<ScreenManager>.Instance.ShowDialog("PossessionGuardianOverDialog", null, false))
                .Subscribe()
                .AddTo(gameObject);

            cancelButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    SingletonBase<ScreenManager>.Instance.OnBackPressed();
                }).AddTo(gameObject);
        }
        public override IEnumerator InitialRequestData()
        {
            yield break;
        }
    }
}
