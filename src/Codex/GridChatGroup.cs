/*
 * Fills one chat page. For each message it adds a chatButtonRes child, binds it through
 * ChatTextController and returns the click streams in input order; an empty input gives an empty
 * list.
 */
using System.Collections.Generic;
using Codex;
using Datapool.Staticdata;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class GridChatGroup : Object2D
    {
        
        [SerializeField]
        private GameObject chatButtonRes;
        public List<IObservable<Rpcmessage>> SetChatListAsClickList(IEnumerable<Rpcmessage> chatList)
        {
            List<IObservable<Rpcmessage>> list = new List<IObservable<Rpcmessage>>();
            foreach(var chat in chatList)
            {
                ChatTextController control = gameObject.Add(chatButtonRes)
                                            .GetComponent<ChatTextController>();
                list.Add(control.SetDataAsClickObservable(chat));
            }
            return list;
        }


    }
}
