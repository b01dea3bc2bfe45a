/*
 * Party-member cell in the matching room that fills its sub-views from one guardian and switches
 * which of them are visible. ResetPartyInfomationsCell fills the status, both gear-rank views and
 * the passive icons, whatever the current state. It then reapplies currentState.
 * SetInformationState can later switch between detail, gear and name views by toggling
 * GameObjects, with no reload of data.
 */
using UnityEngine;
using Datapool.Staticdata;
using UnityEngine.UI;
using UniRx;

namespace Codex.Matching
{
	/// <summary>
	/// パーティ情報を表示するセル
	/// </summary>
	public class PartyInfomationsCell :Object2D
	{
        [SerializeField] private GameObject playerName;
		[SerializeField] private Text playerNameText;
		[SerializeField] private MatchingPartyGuardianStatus guardianStatus;
		[SerializeField] private PartyGuardianGearRankS guardianGearRankS;
		[SerializeField] private PartyGuardianGearRankL guardianGearRankL;
		[SerializeField] private PartyGuardianPassiveIcons guardianPassiveIcons;
		/// <summary>
		/// 設定している表示状態
		/// </summary>
		public INFORMATION_STATE currentState;
		/// <summary>
		/// DETAIL, GEAR and NAME each select a set of visible sub-views in SetInformationState.
		/// </summary>
		public enum INFORMATION_STATE{
			DETAIL,
			GEAR,
			NAME
		}

		int gearNum = 0;

		public void ResetPartyInfomationsCell(MatchingRoomInfoGuardian guardian)
		{
			
			playerNameText.text = guardian.PlayerName;

			//ガーディアン情報
			guardianStatus.SetGuardianStatus (guardian);

			// Same usable-slot rule as the gear-rank components: 0, _03+1, or the full count when
			// a reincarnation threshold is set.
			gearNum = 0;
			if (guardian.sdata.gear_lv[0] >= (int)CONSTPARAM.ENUM_SLOT.not_gear) {
				gearNum = ((int)CONSTPARAM.ENUM_SLOT._03+1);
			}
			if (guardian.sdata.gear_equip_reincarnation[0] != -1) {
				gearNum = (int)CONSTPARAM.ENUM_SLOT.count;
			}

			// Both gear views are filled even though at most one is visible, so a later state
			// switch needs no new data.
			guardianGearRankS.SetData (guardian);
			guardianGearRankL.SetData (guardian);

			// Reapplying the stored state keeps the chosen view after the cell is refilled with a
			// new guardian.
			SetInformationState(currentState);

			//パッシブ設定
			guardianPassiveIcons.setGuardianInfo (guardian);

		}

        /// <summary>
        /// 表示状態に応じたボタンを表示する
		/// </summary>
		/// <param name="state">State.</param>
		public void SetInformationState(INFORMATION_STATE state){
			currentState = state;
			// DETAIL shows the name, status, small ranks and passives; GEAR shows only the large
			// ranks; NAME shows only the player name. With no default branch, any other value
			// changes only currentState.
			switch (currentState) {
			case INFORMATION_STATE.DETAIL:
				playerName.SetActive(true);
				guardianStatus.gameObject.SetActive(true);
                guardianGearRankS.gameObject.SetActive(true);
                guardianGearRankL.gameObject.SetActive(false);
                guardianPassiveIcons.gameObject.SetActive(true);
				break;
			case INFORMATION_STATE.GEAR:
                playerName.SetActive(false);
				guardianStatus.gameObject.SetActive(false);
                guardianGearRankS.gameObject.SetActive(false);
                guardianGearRankL.gameObject.SetActive(true);
                guardianPassiveIcons.gameObject.SetActive(false);
				break;
			case INFORMATION_STATE.NAME:
                playerName.SetActive(true);
				guardianStatus.gameObject.SetActive(false);
                guardianGearRankS.gameObject.SetActive(false);
                guardianGearRankL.gameObject.SetActive(false);
                guardianPassiveIcons.gameObject.SetActive(false);
				break;
			}
		}
	}
}
