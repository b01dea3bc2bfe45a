/*
 * Shows luck results per user. Start hides the next button. ShowAnimation fills one luck cell per
 * reward array, waits for the layer animator's end event, then plays each filled cell's open
 * effect in order. nextButtonClick reveals the button and emits once on its first click.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;

namespace Codex {

  public class ResultLuckLayer : Object2D
  {

    [SerializeField]Button nextButton;
    [SerializeField]ResultLuckCell[] luckCells;
	[SerializeField]UnityAnimationBase animBase;

    protected override IEnumerator Start()
    {
      nextButton.gameObject.SetActive(false);
      yield break;
    }

    public IObservable<Unit> ShowAnimation( List<BattleRewardData[]> rewardItems, int[] lucks, ResultGuardianData guardian ){
      return Observable.FromCoroutine(()=>AnimCore( rewardItems, lucks, guardian));
    }

    private IEnumerator AnimCore( List<BattleRewardData[]> rewards, int[] lucks, ResultGuardianData guardian ){

      // rewards must not hold more entries than luckCells. The user index from each array's first
      // reward picks the luck value and the guardian, and the luck value falls back to 0 when the
      // index lies beyond lucks.
      for(int i=0;i<rewards.Count;i++){
        luckCells[i].gameObject.SetActive(true);
        int user = rewards[i].FirstOrDefault().user_index;
        luckCells[i].Initialize( rewards[i], lucks.ElementAtOrDefault(user), guardian.guardians[user] );
      }

		this.animBase.animator.enabled = true;
		yield return this.animBase.onEndAnimation ().AsUnitObservable ().FirstOrDefault().StartAsCoroutine();

        // Only the cells activated above are opened, one after another, in array order.
        for( int i=0; i<luckCells.Length; i++ ){
          if( luckCells[i].gameObject.activeSelf ) {
		  		//アニメーション終了を確認してからエフェクトを表示する
                yield return StartCoroutine( luckCells[i].OpenEffectAsync() );
          }
        }

    }

    /// <summary>
    /// Emits on the first click only, then completes.
    /// </summary>
    public IObservable<Unit> nextButtonClick()
    {
        nextButton.gameObject.SetActive(true);
        return nextButton.OnClickAsObservable().FirstOrDefault();
    }

  }
}
