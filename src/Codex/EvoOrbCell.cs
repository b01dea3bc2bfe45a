/*
 * Fills one evolution-orb cell. It looks up the orb by id, waits for its thumbnail to load, then
 * shows the sprite, name and the two counts, and wires the button to open a piece-info dialog.
 * SetDataAsync wraps the coroutine as an observable, so a caller can wait for the fill to finish.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UniRx;
using CodexDatapool;

namespace Codex
{
    /******************************
     * 進化で使用する進化玉のセル
     ******************************/
    public class EvoOrbCell : Object2D
    {
        [SerializeField]
        private Image Thumbnail;
        [SerializeField]
        private Text Name;
        [SerializeField]
        private Text NeedNum;
        [SerializeField]
        private Text HaveNum;
        [SerializeField]
        private Button selfButton;

        public bool isFull = false;
        public Datapool.Staticdata.Playerguardian_orb orb;

        public IObservable<Unit> SetDataAsync(int id, int num, int havenum)
        {
            return Observable.FromCoroutine(() => SetData(id, num, havenum));
        }

        private IEnumerator SetData(int id, int num, int havenum)
        {
            orb = DATAPOOL.ROOT.Playerguardian_orb.findById(id);
            // The load is awaited before orb.Sprite() and orb.Material() are read.
            yield return ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(orb.ID, GuardianThumnailType.Icon, this).ToYieldInstruction();
            Thumbnail.sprite = orb.Sprite();
            Thumbnail.material = orb.Material();
            Name.text = orb.name;
            // NeedNum shows havenum followed by "/", and HaveNum shows num. For example, num 5 and
            // havenum 3 give "3/" and a red "5", because 5 > 3.
            NeedNum.text = havenum.ToString() + "/";
            HaveNum.text = num.ToString();
            if(num > havenum)
            {
                HaveNum.color = Color.red;
            }

            // A click opens the PIECE_INFO dialog, and each value it emits closes the top dialog.
            // The subscription lasts until this cell is destroyed, and each SetData call adds
            // another one.
            selfButton.OnClickAsObservable().SelectMany(_ => {
                    return ObservableDialog.Create(CONSTPARAM.Dialogcommon.ENUM_ID.PIECE_INFO);
                }).ForEachAsync(db => { SingletonBase<ScreenManager>.Instance.CloseDialog(); })
                .Subscribe().AddTo(this);
        }
    }
}
