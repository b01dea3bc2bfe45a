/*
 * Binds the guardian rows under the VerticalLayout child to their AICharaInfo records, then lets
 * the parent window listen to the rows and restyle them by guardian index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Codex{
    //4人用window
    public class AICharaWindowController : Object2D
    {
        Dictionary<int,AICharaButtonController> AICharaButtons = new Dictionary<int, AICharaButtonController>();

        public void AISetting(AICharaInfo[] infos)
        {
            // Rows are paired with infos by position, so infos needs at least as many entries as
            // there are rows or infos[index] throws.
            var children = gameObject.Child("VerticalLayout").Children().OfComponent<AICharaButtonController>();

            var charaRenderers =
                children
                .Select((x,index) => new{ child = x, info = infos[index]  });

            foreach (var item in charaRenderers)
            {
                item.child.SetAICharaInfo(item.info);
            }

            // Keyed by each info's index field, not by row position; a repeated index makes
            // ToDictionary throw.
            AICharaButtons =
                charaRenderers
                .ToDictionary(x => x.info.index , x => x.child);
        }

        /// <summary>
        /// Merges only the buttons present at call time, so AISetting must have run first.
        /// </summary>
        public IObservable<AICharaInfo> GuardianButtonObservable()
        {
            return
                AICharaButtons
                .Values
                .Select(btn =>  btn.OnClickAsObservable())
                .Merge();
        }

        public void ChangeAIType(AICharaInfo info)
        {
            AICharaButtons[info.index].SetAIAndSelected(info.ai,false);
        }

        public void ChangeAITypeSelected(AICharaInfo info)
        {
            AICharaButtons[info.index].SetAIAndSelected(info.ai,true);
        }
    }
}
