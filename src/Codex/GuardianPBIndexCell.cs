/*
 * Index cell for one guardian home. It counts the guardians in that home that have a nonzero
 * bookId, and shows how many of them the player has got or met against that total. It reports
 * clicks only when at least one has been got or met.
 */
using UnityEngine.UI;
using UniRx;
using System;
using SimpleJSON;
using Datapool.Staticdata;
using UniRx.Triggers;
using UnityEngine;
using System.Linq;

namespace Codex
{
    public class GuardianPBIndexCell : MonoBehaviour
    {
        [SerializeField]
        Button selfButton;
        [SerializeField]
        Image selfImage;
        [SerializeField]
        Text currentText;
        [SerializeField]
        Text maxText;


        Guardianhome homeInfo;
        int maxCount;
        int nowCount;
        public void setHome(Guardianhome home)
        {
            homeInfo = home;
            // The query is lazy, so each Count below runs it again and rebuilds the
            // PlayerGuardianInfo objects.
            var guardians = DATAPOOL.ROOT.Player_guardian
                .Select(p => new PlayerGuardianInfo(p.Value))
                .Where(g => g.bookId != 0)
                .Where(g => g.homearea == home.ID);
            maxCount = guardians.Count();
            maxText.text = maxCount.ToString();
            var dictionary = DATAPOOL.ROOT.dictionary;
            var encount = dictionary.encount;
            var have = dictionary.have;
            nowCount = guardians.Count(p => p.isGet || p.isMeet);
            currentText.text = nowCount.ToString();
            // A home with nothing got or met shows the generic button sprite instead of its
            // banner.
            selfImage.sprite =
                nowCount > 0 ?
                SpriteLoader.loadSprite(home.g_home_banner) :
                SpriteLoader.loadSprite("g_pb_contents_button0");
        }

        /// <summary>
        /// Clicks are dropped while nowCount is 0. Otherwise the cell emits the home with the two
        /// counts captured by setHome, for example (home, 3, 12).
        /// </summary>
        public IObservable<Tuple<Guardianhome,int,int>> onClickCellAsObservable()
        {
            return selfButton.OnClickAsObservable()
                .Where(_ => nowCount > 0)
                .Select(_ => { return new Tuple<Guardianhome, int, int>(homeInfo, nowCount, maxCount); });
        }
    }
}
