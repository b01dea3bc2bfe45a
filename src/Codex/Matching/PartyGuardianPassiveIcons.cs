/*
 * Shows up to two passive-skill icons for a matching-room guardian.
 */
using UnityEngine;
using Datapool.Staticdata;

namespace Codex.Matching
{
	/// <summary>
	/// ガーディアンのパッシブスキルのアイコン表示
	/// </summary>
	public class PartyGuardianPassiveIcons:MonoBehaviour
    {
		//ガーディアンパッシブ画像
		[SerializeField] private UnityEngine.UI.Image passiveImage; 
		//ガーディアンパッシブ画像２
		[SerializeField] private UnityEngine.UI.Image passiveImage2;
		#region ガーディアン選択
		/// <summary>
		/// ガーディアンに設定されているパッシブ画像設定
		/// </summary>
		/// <param name="guardian">Guardian.</param>
		public void setGuardianInfo(MatchingRoomInfoGuardian guardian)
		{
			// Both images start hidden, so a guardian with no passive abilities shows no icon.
			passiveImage.enabled = false;
			passiveImage2.enabled = false;

			var pAblitys = guardian.PInfo.PsvAbility();
			//パッシブ
			foreach (Ability pAblity in pAblitys)
			{
				// The first ability with is_passive > 0 fills passiveImage. Each later one
				// overwrites passiveImage2, so with three passives the third one's icon ends up
				// there.
				if (pAblity.is_passive > 0 && !passiveImage.enabled) {
					passiveImage.enabled = true;
					passiveImage.sprite = pAblity.BuffIconSprite();
				}else if(pAblity.is_passive > 0){
					passiveImage2.enabled = true;
					passiveImage2.sprite = pAblity.BuffIconSprite();
				}
			}	
		}
		#endregion ガーディアン選択
	}
}
