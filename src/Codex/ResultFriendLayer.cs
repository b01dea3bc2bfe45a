/*
 * Fills the friend section of a result screen. It hides the OK button and shows the first-friend
 * image and text only when the data reports a first user. It then adds one cell per friend entry.
 * OnCompleteAsync shows the OK button and completes on its first click, so the caller uses it to
 * wait for the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;

namespace Codex
{
    public class ResultFriendLayer : Object2D
    {
        [SerializeField] private Image firstFriendImage;
        [SerializeField] private Text firstFriendText;
        [SerializeField] private Button okButton;
        
        [SerializeField] private FriendPageData fpData;
        [SerializeField] private GameObject friendLayer;
        [SerializeField] private GameObject resultFriendCellRes;

        /// <summary>
        /// All work happens synchronously, so the coroutine finishes in its first step.
        /// </summary>
        public IEnumerator SetFriendData(FriendPageData friendPageData)
        {
            okButton.gameObject.SetActive(false);
            this.fpData = friendPageData;
            firstFriendImage.enabled = friendPageData.IsFirstUser();
            firstFriendText.enabled = friendPageData.IsFirstUser();
            // The text is filled in with the first-user count and the coin amount even when it is
            // hidden.
            firstFriendText.text = FirstFriendText(friendPageData.FirstUserNum(), friendPageData.cdxcoin);

            foreach (ResultFriendData f in fpData.friendData)
            {
                var cell = friendLayer.Add(resultFriendCellRes).GetComponent<ResultFriendGuardianCell>();
                cell.SetGuardian(f);
            }
            yield break;
        }

        public IObservable<Unit> OnCompleteAsync()
        {
            okButton.gameObject.SetActive(true);
            // FirstOrDefault ends the sequence after the first click.
            return okButton.OnClickAsObservable().FirstOrDefault();
        }

        string FirstFriendText(int firstFriendNum, int cdxcoin )
        {
            return TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_RESULT_G_04, firstFriendNum, cdxcoin);
        }


    }
}
