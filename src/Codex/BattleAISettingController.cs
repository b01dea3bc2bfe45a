/*
 * At battle start, ties the auto button state to whether battle AI is active and applies the saved
 * per-guardian AI modes to the player guardians.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex{
    [RequireComponent(typeof(AutoButtonController))]
    public class BattleAISettingController : Object2D
    {
        protected override IEnumerator Start()
        {
            var autoController =  GetComponent<AutoButtonController>();
            
            autoController.AutoRP
            .Subscribe(flag => BattlePlayer.Instance.battleData.SetActiveAI(flag))
                .AddTo(this);

            #region AILoad

            string setting = PlayerPrefsData.AISetting;
            AICharaInfo[] aiCharaList = null;
            // A saved string of one character or fewer is not parsed, and unlike
            // AIWindowController.Create, no defaults are applied.
            if ( setting.Length > 1)
            {
                aiCharaList = CodexUtil.ToObject<AICharaInfo[]>(setting);
            }

            if ( aiCharaList != null )
            {
                foreach (var ai in aiCharaList)
                {
                    // Entries whose index falls outside the guardian array are skipped rather than
                    // throwing.
                    if (ai.index < 0 || ai.index >= BattlePlayer.Instance.battleData.PlayerGuardians.Length)
                    {
                        continue;
                    }
                    BattlePlayer.Instance.battleData.PlayerGuardians[ai.index].aiReactiveP.Value = ai.ai;
                    BattlePlayer.Instance.SendAIModeUpdate(ai.index,ai.ai);            
                }
            }
            
            #endregion

            yield break;
       }
    }
}
