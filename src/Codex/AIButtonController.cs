/*
 * Opens the AI settings panel for a battle and keeps each player guardian's AI mode in step with
 * it. On start it places an AIWindowController instance beside this button and fills it with the
 * guardians' names. It then mirrors every later replacement in the window's aiSetting dictionary
 * onto the matching guardian and sends the change out through BattlePlayer. Clicks on the button
 * reopen the window, except during the tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace Codex{

    public class AIButtonController : Object2D
    {
        private AIWindowController aiWindow;

        Button aiButton;

        [SerializeField]
        GameObject aiWindowRes;

        // Use this for initialization
        protected override IEnumerator Start()
        {
            base.StartCoroutine(base.Start());
            aiButton = gameObject.GetComponent<Button>();
            // The window is added as a sibling rather than a child, so OnDestroy removes it
            // explicitly.
            aiWindow = gameObject.AddAfterSelf(aiWindowRes).GetComponent<AIWindowController>();
            // Each AI slot is named after the guardian of its index.
            var names = BattlePlayer.Instance.battleData.PlayerGuardians.Select( player => player.name).ToArray();

            // Create must run before aiSetting is touched, because Create is what assigns it.
            aiWindow.Create(names);

            aiWindow.aiSetting
                .ObserveReplace()
                .Subscribe(replace => 
                {
                    BattlePlayer.Instance.battleData.PlayerGuardians[replace.Key].aiReactiveP.Value = replace.NewValue.ai;
                    BattlePlayer.Instance.SendAIModeUpdate(replace.Key,replace.NewValue.ai);
                }).AddTo(this);

            // ObserveReplace reports only later replacements, so the loaded values are pushed to
            // the guardians once here by hand.
            foreach (var ai in aiWindow.aiSetting.Values.ToArray())
            {
                BattlePlayer.Instance.battleData.PlayerGuardians[ai.index].aiReactiveP.Value = ai.ai;
                BattlePlayer.Instance.SendAIModeUpdate(ai.index,ai.ai);            
            }

            onClickAsObservable()
                .Subscribe(_ => aiWindow.SetActive(true))
                .AddTo(this);

            yield break;
        }

        public IObservable<Unit> onClickAsObservable()
        {
           return aiButton.OnClickAsObservable()
                 .Where( u => !BattlePlayer.Instance.IsTutorial() );
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if ( aiWindow != null )
            {
               aiWindow.Destroy();
               aiWindow = null;
            }
        }

        public Battle2DController Controller2D { get; set; }
    }
}
