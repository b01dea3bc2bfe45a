/*
 * Renames the player: the current name from DATAPOOL.ROOT.userdata.name is shown and edits are
 * tracked in newName. Pressing decide with a non-empty name sends SetPlayerName and then opens the
 * completion dialog. On success it stores the local time as Unix time and writes the name into the
 * caller's Text. That Text must be supplied through SetDetailDatas before a rename succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UniRx;

namespace Codex
{
    public class OtherPlayerRenameDialog : ScreenBase
    {
        [SerializeField]
        private Button cancelButton;
        [SerializeField]
        private Button decideButton;
        [SerializeField]
        private Text nowNameText;
        [SerializeField]
        private InputField newNameInput;
        [SerializeField]
        private GameObject renameCompleteRes;

        private Text resultDispName;

        private string newName = string.Empty;



        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            
            cancelButton.OnClickAsObservable().Subscribe(_ =>
            {
                SingletonBase<ScreenManager>.Instance.CloseDialog();
            }).AddTo(gameObject);

            // The decide and input handlers are attached only once the initial-request observable
            // emits.
            initialRequestDataAsObservable.Subscribe(xx =>
            {
                // Empty input is filtered out. On an error, OnErrorRetry resubscribes the chain
                // from the button click, so that click is dropped and the next press tries again.
                decideButton.OnClickAsObservable().Where(_ => !string.IsNullOrEmpty(newName)).SelectMany(_ => ObservableJRpc.SetPlayerName(newName)).OnErrorRetry().SelectMany(dp => SingletonBase<ScreenManager>.Instance.ShowDialog(renameCompleteRes, newName,true))
                        .Do(dlog =>
                        {
                            // 最終チェンジ名前時間を保存する
                            PlayerPrefsData.lastChangeNameTime = TimeUtils.GetUnixTime(TimeUtils.GetLocalDate());
                            resultDispName.text = newName;
                            dlog.GetComponent<OtherPlayerRenameCompleteDialog>().setNewName(newName);
                        }).Subscribe().AddTo(gameObject);

                //プレイヤー名入力欄
                newNameInput.OnValueChangeAsObservable()
                           .Subscribe(value =>
                           {
                               // Every edit and end of edit updates newName, which the decide
                               // chain reads when it runs.
                               newName = value;
                               newNameInput.text = newName;
                           }).AddTo(gameObject);
                newNameInput.OnEndEditAsObservable()
                           .Subscribe(value =>
                           {
                               newName = value;
                               newNameInput.text = newName;
                           }).AddTo(gameObject);

            }).AddTo(gameObject);
            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            nowNameText.text = DATAPOOL.ROOT.userdata.name;

            newNameInput.text = string.Empty;

            yield break;
        }

        /// <summary>
        /// Stores the Text that receives the new name after a successful rename.
        /// </summary>
        public void SetDetailDatas(Text text)
        {
            resultDispName = text;            
        }
    }
}
