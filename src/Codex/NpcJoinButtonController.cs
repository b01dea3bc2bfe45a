/*
 * Toggles whether NPCs may join, mirroring the state into TemporarilySaved.isNpcJoin and the
 * button sprite.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.ScreenManagement;
using UnityEngine.UI;
using UniRx;

namespace Codex{
	//NPC参戦許可ボタンを処理するスクリプト
	public class NpcJoinButtonController : Object2D {

		[SerializeField]private Sprite offImage;
		[SerializeField]private Sprite onImage;
		[SerializeField]private Button npcJoinButton;

		[SerializeField]private bool npcJoin;
		private UniRx.ReactiveProperty<bool> npcJoinRP;
		public UniRx.ReactiveProperty<bool> NpcJoinRP{
			get{
				if(npcJoinRP==null){
					// Built on first read: clicks within 0.5 seconds of the last accepted one are
					// ignored, and each accepted click flips npcJoin and emits the new value.
					npcJoinRP = npcJoinButton.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.5f)).Select(_=>npcJoin=!npcJoin).ToReactiveProperty();
				}
				return npcJoinRP;
			}
		}


		protected override IEnumerator Start ()
		{
			NpcJoinRP.Subscribe(flag=>{
				npcJoin = flag;
				TemporarilySaved.isNpcJoin = npcJoin;
				npcJoinButton.image.sprite = flag? onImage:offImage;
			}).AddTo(this);

			// The field was set by the NpcJoinRP read above; forcing true makes the toggle start
			// on.
			npcJoinRP.Value = true;
			TemporarilySaved.isNpcJoin = npcJoinRP.Value;
			yield break;
		}

	}
}
