/*
 * A confirmation dialog whose OK button clears all downloaded asset bundles before changing
 * screens, and whose close button just closes the dialog. The screen change sits inside the
 * subscription to ClearAllAssetBundles. It therefore runs only when that sequence emits a value,
 * and not when the click happens.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using DG.Tweening;

namespace Codex
{
    public class ReplaceDataDialog : ScreenBase
    {
        [SerializeField]
        Button okButton = null;
        [SerializeField]
        Button closeButton = null;
        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield break;
        }
        protected override void InitializeScreen()
        {
            base.InitializeScreen();
            #region EVENT
            okButton.OnClickAsObservable().Subscribe(_ =>
            {
                AssetBundleDownloader.GetDownLoader().ClearAllAssetBundles().Subscribe(x =>
                {
                    // For each value the clear emits, the black tips overlay is turned off and the
                    // tutorial option dialog is requested through SetNextScreenRemoveHistory.
                    SingletonBase<ScreenManager>.Instance.SetTipsViewBlack(false);
                    SingletonBase<ScreenManager>.Instance.SetNextScreenRemoveHistory((int)CONSTPARAM.Screen_id.TUTORIAL_OPTION_DIALOG).Subscribe().AddTo(this.gameObject);
                }).AddTo(this);
            }).AddTo(this.gameObject);
            closeButton.OnClickAsObservable().Subscribe(_ => {
                SingletonBase<ScreenManager>.Instance.CloseDialog(false);
            }).AddTo(this.gameObject);
            #endregion
        }
        public override IEnumerator InitialRequestData()
        {
            yield break;
        }
    }
}
