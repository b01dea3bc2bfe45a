/*
 * Opens a chat phrase window and sends the chosen phrase to the other players. Start creates the
 * window as the next sibling, builds its pages with Create and hides it, and the button then shows
 * it. A merged click stream from the phrase buttons converts the chosen message, hides the window
 * and sends it through ChatRpcObject with the local player's guardian index.
 */
using System;
using System.Collections;
using System.Linq;
using Datapool.Staticdata;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Unity.Linq;
using UniRx.Triggers;
using UnityEngine.Rendering;
using Codex.Define;
using Codex.Utility;

namespace Codex
{
    public class ChatButtonController : Object2D
    {
        private ChatWindowController sideChatWindow;
        [SerializeField]
        private GameObject sideChatWindowRes;

        protected override IEnumerator Start()
        {
            // base.Start runs as its own coroutine; this Start does not wait for it.
            StartCoroutine(base.Start());
            sideChatWindow = gameObject.AddAfterSelf(sideChatWindowRes).GetComponent<ChatWindowController>();
            // Create must run before OnMergeClickAsObservable, because Create fills the click
            // streams that get merged.
            sideChatWindow.Create();
            sideChatWindow.SetActive(false);
           
            
            OnClickButtonAsObservable().Subscribe().AddTo(gameObject);
            sideChatWindow.OnMergeClickAsObservable()
                .Where(_ => sideChatWindow.GetActive())
                .Select(rpc => ConvertRPCMessage(rpc))
                .Subscribe(rpc =>
                {
                    sideChatWindow.SetActive(false);
                    // Index of the local player's guardian in the battle data, matched by owner
                    // against DATAPOOL.ROOT.uid; FindIndex gives -1 when none matches.
                    int my_index = BattlePlayer.Instance.battleData.PlayerGuardians.ToList().FindIndex(g => g.owner == DATAPOOL.ROOT.uid);
                    ChatRpcObject chatRpcObj = PhotonManager.Instance.GetComponent<ChatRpcObject>();
                    chatRpcObj.SendRpcMessage(rpc, my_index);
                }).AddTo(this);

            yield break;
        }
        /// <summary>
        /// Builds a new Rpcmessage so the table entry stays unchanged, and keeps the message text.
        /// For ID 1, Random.Range(0, 100) gives 0 to 99, and values 0 to 5 turn the ID into 999, a
        /// 6 in 100 chance.
        /// </summary>
        private Rpcmessage ConvertRPCMessage(Rpcmessage orig)
        {
            Rpcmessage ret = new Rpcmessage();
            ret.ID = orig.ID;
            ret.message = orig.message;
            int id = orig.ID;
            if(id == 1)
            {
                int luck = UnityEngine.Random.Range(0, 100);
                if(luck <= 5)
                {
                    id = 999;
                    ret.ID = 999;
                }
            }
            return ret;
        }

        private IObservable<Unit> OnClickButtonAsObservable()
        {
            return gameObject.GetComponent<Button>().OnClickAsObservable().Do(_ =>
            {

                sideChatWindow.SetActive(true);

            });
        }
    }
}
