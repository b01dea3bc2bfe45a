/*
 * Binds one phrase to a button. It stores the phrase, shows its text on the child named Text and
 * returns the button's clicks mapped to that same Rpcmessage.
 */
using Datapool.Staticdata;
using System;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class ChatTextController : Object2D
    {
        [SerializeField]
        private Button button;
        public int rpcId;
        public string rpcMessage;
        public Rpcmessage sdata;
        public IObservable<Rpcmessage> SetDataAsClickObservable(Rpcmessage rpcdata)
        {
            sdata = rpcdata;
            rpcId = rpcdata.ID;
            rpcMessage = rpcdata.message;
            Text text = gameObject.Child("Text").GetComponent<Text>();
            text.text = rpcMessage;

            // Each click emits the message passed in, so callers can merge many buttons and still
            // know which one was pressed.
            return button.OnClickAsObservable().Select(_ => rpcdata);
        }
       
    }
}
