/*
 * Fills one row of a room search list and turns taps into navigation. The table view calls
 * UpdateContent for each row it binds, which stores the room and fills the texts. Taps on the row
 * use that stored room. Long presses on the leader's guardian open a detail screen, but only after
 * a caller subscribes to onLongPress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Datapool;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Cutty;
using UnityEngine.ScreenManagement;

namespace Codex.Matching
{
    public class MatchingRoomListCell : TableViewCell<SearchRoomResult>
    {
        [SerializeField]
        GuardianCellController guardianCell;

        [SerializeField]
        Text targetText;

        [SerializeField]
        Text purposeText;

        [SerializeField]
        Text memberNowText;

        [SerializeField]
        Text areaNameText;

        [SerializeField]
        Text stageNameText;

        [SerializeField]
        Text playerNameText;

        [SerializeField]
        Button selfButton;

        //UC数
        [SerializeField]
        Text crownNumText;

        SearchRoomResult roomResult;

        /// <summary>
        /// Newlines are removed from the purpose and target texts before display. The leader
        /// guardian and its level go to the embedded guardian cell.
        /// </summary>
        public void SetCell(SearchRoomResult room)
        {
            this.roomResult = room;
            purposeText.text = room.purposeText.Replace("\n","");
            targetText.text = room.targetText.Replace("\n","");
            memberNowText.text = room.member;
            areaNameText.text = room.areaname;
            stageNameText.text = room.stagename;
            playerNameText.text = room.username;
            guardianCell.SetRoomListCell(room.leaderGuardian, room.leaderLevel);

            // The crown badge is hidden first so a rebound cell does not keep the previous room's
            // badge. It is shown again only for a positive count, capped at 99; for example, 120
            // shows as 99.
            crownNumText.transform.parent.gameObject.SetActive(false);

            int crown = room.oucrown;
            if (crown > 99)
            {
                crown = 99;
            }

            if (0 < crown)
            {
                crownNumText.text = crown.ToString();
                crownNumText.transform.parent.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Each tap records the tapped room in the shared match setting before pushing screen 44,
        /// so that screen can read it. The subscription lives as long as this cell.
        /// </summary>
        protected override IEnumerator Start()
        {
            this.onClick()
                .SelectMany(room => {
                    {
                        DATAPOOL.ROOT.matchSetting.searchRoom = room;
                        {
                            return ScreenManager.Instance.PushScreen(44, null, LoadSceneMode.Single);
                        }
                    }
                }).Subscribe().AddTo(this);

            yield break;
        }

        public override void UpdateContent(SearchRoomResult itemData)
        {
            base.UpdateContent(itemData);
            SetCell(itemData);
        }

        /// <summary>
        /// Emits the room bound at tap time, not at subscribe time, so a tap after the cell is
        /// rebound reports the new room.
        /// </summary>
        public IObservable<SearchRoomResult> onClick()
        {
            return selfButton.OnClickAsObservable()
                      .Select(_ => roomResult);
        }

        /// <summary>
        /// Nothing opens unless this is subscribed. Each long press on the leader guardian pushes
        /// screen 25 with that guardian's info.
        /// </summary>
        public IObservable<Unit> onLongPress()
        {
            return this.guardianCell.onLongDownAsObservable()
                .SelectMany(cell => {
                var setting = new GuardianDetailScreen.GuardianDetailSetting(cell.GuardianInfo, false);
                return ScreenManager.Instance.PushScreen(25, setting, LoadSceneMode.Single);
            }).AsUnitObservable();
        }
    }
}
