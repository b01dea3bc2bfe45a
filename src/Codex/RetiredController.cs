/*
 * Retire confirmation dialog. Retire closes the dialog with true, loads the Bgm record with id 6,
 * starts it looping once loaded, and then calls BattlePlayer.Retire. The return button closes the
 * dialog with false. Each button reacts to one click only, and both subscriptions end with this
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Datapool.DataMaster;
using Datapool.Staticdata;

using UnityEngine.EventSystems;

namespace Codex
{

    public class RetiredController : ScreenBase
    {
        [SerializeField]
        private Button retireButton;

		[SerializeField]
		private Button returnBattle;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield break;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }



        protected override void InitializeScreen()
        {
            retireButton.OnClickAsObservableOnce()
                .Subscribe(_ => {
				    SingletonBase<ScreenManager>.Instance.CloseDialog(true);
                    var master = DATAPOOL.ROOT.Bgm;
                    Bgm bgm=master.findById(6);
                    // LoopPlayStart runs only after LoadLoop finishes. Retire on the next line is
                    // called right away without waiting for the music to load.
                    SingletonBase<BGMPlayer>.Instance.LoadLoop(bgm.name, false).ToObservable().StartAsCoroutine (
			                (obj)=>{
					                SingletonBase<BGMPlayer>.Instance.LoopPlayStart ();
					        }
		            );

                    BattlePlayer.Retire();
                })
                .AddTo(this);

			returnBattle.OnClickAsObservableOnce()
                .Subscribe(_ => {
                        SingletonBase<ScreenManager>.Instance.CloseDialog (false);
                })
                .AddTo(this);
        }
    }
}
