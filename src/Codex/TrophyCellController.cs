/*
 * A reusable trophy grid cell. CreateTrophy first clears any earlier content and click listener,
 * then fills in only as far as the data allows. A missing or hidden trophy leaves the cell blank,
 * and a visible one shows its number. A completed one shows a light marker when light is
 * requested; otherwise it gets the thumbnail, the sparkle animation and a click that opens the
 * detail dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using LMF.Localize;
using System.Collections;

namespace Codex
{
    public class TrophyCellController : MonoBehaviour
    {
        [SerializeField]
        Button selfButton;

        [SerializeField]
        Image Thumbnail;

        [SerializeField]
        Text Number;

        [SerializeField]
        GameObject Light;

        [SerializeField]
        TrophyKiraAnimation kiraAnimation;

        /// <summary>
        /// トロフィーのデータ
        /// </summary>
        /// <value>トロフィーのデータ</value>
        Datapool.Staticdata.Trophy sdTrophyData;

        /// <summary>
        /// トロフィーの結果
        /// </summary>
        /// <value>トロフィーの結果</value>
        trophy_t tropyData;

        /// <summary>
        /// Held so a later CreateTrophy call on the same cell can dispose the previous click
        /// listener.
        /// </summary>
        System.IDisposable clickSubscription;

        public IObservable<Unit> CreateTrophyAsObservable(
            Datapool.Staticdata.Trophy data, trophy_t trophy, bool light = false)
        {
            return Observable.FromCoroutine(() => CreateTrophy(data, trophy, light));
        }

        IEnumerator CreateTrophy(Datapool.Staticdata.Trophy data, trophy_t trophy, bool light)
        {
            this.sdTrophyData = data;
            this.tropyData = trophy;

            this.Light.SetActive(false);
            this.Number.text = string.Empty;
            if (this.clickSubscription != null)
            {
                this.clickSubscription.Dispose();
                this.clickSubscription = null;
            }
            this.Thumbnail.enabled = false;

            if (data == null || data.visible == 0)
            {
                yield break;
            }

            // D5 pads the id to five digits, so id 42 shows as "No.00042".
            this.Number.text = string.Format("No.{0:D5}", data.ID);

            if (trophy == null || trophy.complete == 0)
            {
                yield break;
            }

            if(light == true)
            {
                this.Light.SetActive(true);
                // With light set, a completed trophy shows only the light object, with no
                // thumbnail and no click handling.
                yield break;
            }
            this.Thumbnail.sprite = SpriteLoader.loadSprite(data.image_mini);
            this.Thumbnail.enabled = true;

            if (kiraAnimation != null)
            {
                kiraAnimation.gameObject.SetActive(false);
                kiraAnimation.Initialize(120, 160);
                kiraAnimation.gameObject.SetActive(true);
                kiraAnimation.StartAnimation();
            }

            //セル全体がボタン
            this.clickSubscription = this.selfButton.OnClickAsObservable()
                .SelectMany(_ =>
            {
                // The static trophy data is passed to the detail dialog, which casts its Argument
                // back to a Trophy.
                return SingletonBase<ScreenManager>.Instance.ShowDialog("TrophyDetailDialog", this.sdTrophyData);
            })
            .Subscribe(_ => { })
            .AddTo(gameObject);
        }
    }
}
