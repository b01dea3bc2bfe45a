/*
 * Fills one result row with a reward list, luck value and guardian thumbnail, and plays the
 * rewards' reveal effects in order. Initialize must run before OpenEffectAsync, which reads the
 * rewards it stores.
 */
namespace Codex
{
    using System.Collections;
    using UnityEngine;
    using System.Linq;
    using UnityEngine.UI;

    public class ResultLuckCell : Object2D
    {
        [SerializeField]
        Text nameText;
        [SerializeField]
        Text luckText;
        [SerializeField]
        GuardianCellController gCell;
        [SerializeField]
        BattleRewardObject[] rewardObject;

        BattleRewardData[] _rewards;

        IEnumerator Start()
        {
            yield break;
        }

        public IEnumerator OpenEffectAsync()
        {
            if (_rewards.NullOrEmpty()) yield break;
            for (int i = 0; i < _rewards.Length; i++)
            {
                // Each reward reveal waits for the previous one to finish; slot i shows reward i,
                // so rewardObject needs at least as many slots as there are rewards.
                yield return StartCoroutine( rewardObject[i].SetRewardAsync(_rewards[i]));
            }
        }        

        public void Initialize(BattleRewardData[] rewards, int luck, ResultPlayerGuardianData guardian)
        {            
            _rewards = rewards;
            if (_rewards.NullOrEmpty())
            {
                // With no rewards the whole row is hidden and its labels stay unset.
                gameObject.SetActive(false);
                return;
            }

            nameText.text = _rewards[0].nameplate;
            luckText.text = string.Empty + luck;
            gCell.CreateThumnailAndLv(guardian.sdata, guardian.level.ToString());
        }
    }
}
