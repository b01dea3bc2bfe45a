/*
 * Plays the quest-complete animation, then lays out the quest's reward items. StartProduction
 * waits for the SE_ID sound effect to load, runs SetUp to fill the labels and arm a one-time tap
 * that calls Skip, then runs StartAction. StartAction darkens FadeBG, scales and flashes the
 * complete images, and fades CompleteObject. It then creates one QuestItemCell per reward through
 * SetItemPosition and starts ItemAction to trigger them in turn. The IsThrough flag from the base
 * class changes how tweens are awaited and ends the sequence after the flash.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Datapool.Staticdata;
using DG.Tweening;

namespace Codex
{
    public class Complete : TweenEffectBase
    {
        private const int SE_ID = 200;
        [SerializeField]
        private Text questNumbaer;

        [SerializeField]
        private Text questNamed;

        [SerializeField]
        private CanvasGroup CompleteObject;

        [SerializeField]
        private Image CompleteImage;

        [SerializeField]
        private Image CompleteImageAdding;

        [SerializeField]
        private Image particleImage;

        [SerializeField]
        private Image FadeBG;

        [SerializeField]
        private Image SkipImage;

        [SerializeField]
        private GameObject ItemPrefab;

        [SerializeField]
        private RectTransform ItemCenter;

        [SerializeField]
        private Button FinishButton;

        [SerializeField]
        private UnityEngine.UI.Text expPointText;

        /// <summary>
        /// Delay in seconds before each cell's SetAction, waited through WaitTimeOrSkip; with three
        /// rewards ItemAction triggers them at about 0.3, 0.6 and 0.9 s.
        /// </summary>
        private float itemWaitTime = 0.3f;

        private List<QuestItemCell> itemCells = new List<QuestItemCell>();

        /// <summary>
        /// SetUp runs only after the sound-effect load emits, and StartAction only after SetUp, so
        /// the labels are filled before anything animates.
        /// </summary>
        public IObservable<Unit> StartProduction(Questlist sdQuest, reward_t[] reward)
        {
            return SingletonBase<SePlayer>.Instance.LoadAsync(SE_ID, false)
                .Do(_ =>
               {
                   SetUp(sdQuest);
               })
                .SelectMany(_ => StartAction(reward));
        }

        void SetUp(Questlist sdQuest)
        {
            if (DATAPOOL.ROOT.userdata_changes != null)
            {
                // Experience gained is the second snapshot minus the first, e.g. 1200 - 1000 =
                // 200, which BATTLE_RESULT_F_02 formats; a zero gain blanks the label. At least
                // two entries are needed.
                var exp = DATAPOOL.ROOT.userdata_changes[1].exp - DATAPOOL.ROOT.userdata_changes[0].exp;
                if (exp == 0)
                {
                    expPointText.text = string.Empty;
                }
                else
                {
                    expPointText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_RESULT_F_02, exp);
                }
            }
            
            questNumbaer.text = sdQuest.QuestNubmer();
            questNamed.text = sdQuest.name;

            var pos = questNamed.transform.localPosition;
            // Places the number label left of the name at 12 units per character plus 50, at the
            // name's y and z: a 10-character name gives x = -170.
            float value = ((sdQuest.name.Length*12) + 50);
            pos.x = -value;
            questNumbaer.transform.localPosition = pos;

            // Only the first tap is taken, so Skip runs once per SetUp; the subscription is
            // disposed with this gameObject.
            OnTapAsObservable()
                .FirstOrDefault()
                .Subscribe(_ =>
                {
                    Skip();
                }).AddTo(gameObject);
        }
        
        /// <summary>
        /// Only cells already created by StartAction have their tweens killed.
        /// </summary>
        protected override void Skip()
        {
            SkipImage.enabled = false;
            itemCells.ForEach(x =>
            {
                x.TweenKill();
            });
            base.Skip();
        }

        public IEnumerator StartAction(reward_t[] reward)
        {
            SkipImage.enabled = true;
            CompleteObject.alpha = 1;

            FadeBG.DOColor(new Color(0, 0, 0, 0), 0);
            var col = FadeBG.DOColor(new Color(0, 0, 0, 0.35f), 0.2f);
            if (IsThrough) {
                yield return col.WaitForKill();
            } else {
                yield return col.WaitForCompletion();
            }



            CompleteImage.rectTransform.localScale = new Vector3(0.5f, 0.5f, 1);
            // The stamp grows from half size to just over full size in 1.1 s while the overlay
            // fades from opaque to 45% alpha in 0.25 s.
            var scale = CompleteImage.rectTransform.DOScale(new Vector3(1.025f, 1.025f, 1), 1.1f).SetEase(Ease.OutCubic);

            CompleteImageAdding.color = new Color(1, 1, 1, 1f);
            var adding = CompleteImageAdding.DOColor(new Color(1, 1, 1, 0.45f), 0.25f);

            
            if (IsThrough) {
                yield return scale.WaitForKill();
                // Kill(true) completes the overlay fade so it lands on its 0.45 alpha end value.
                adding.Kill(true);
            } else {
                yield return scale.WaitForCompletion();
                CompleteImageAdding.DOColor(new Color(1, 1, 1, 0.45f), 0.25f);
            }
            


            {
                
                particleImage.rectTransform.localScale = Vector3.one;
                particleImage.DOColor(new Color(1, 1, 1, 1), 0);
                // Flash: the particle image appears at full alpha, grows to four times its size in
                // 0.025 s, then fades out over 0.15 s.
                yield return particleImage.rectTransform.DOScale(Vector3.one*4, 0.025f).WaitForKill();
                
                yield return particleImage.DOColor(new Color(1, 1, 1, 0), 0.15f).WaitForKill();

                // With IsThrough set the coroutine ends here: no item cells are created and FadeBG
                // is not faded back.
                if (this.IsThrough) {
                    yield break;
                }
            }
           
            // The 0.2 s wait matches the fade so the stamp is gone before items are placed.
            CompleteObject.DOFade(0, 0.2f);
            yield return new WaitForSeconds(0.2f);

            // アイテムセル CreateCell
            {
                var data = reward.ToRewardData();

                data.Select((r, i) => new { Element = r, Index = i })
                    .ToList().ForEach(r => SetItemPosition(r.Index, reward.Length, r.Element));

                // ItemAction runs as its own coroutine, so the background fade below starts
                // without waiting for the cells.
                StartCoroutine(ItemAction());
            }

            yield return FadeBG.DOColor(new Color(0, 0, 0, 0), 0.3f).WaitForKill();
        }

        IEnumerator ItemAction()
        {
            for (var j = 0; j < itemCells.Count; j++)
            {
                var i = j;
                yield return StartCoroutine(WaitTimeOrSkip(itemWaitTime));
                itemCells[i].SetAction();
            }
        }

        /// <summary>
        /// x is ItemCenter's x plus width*index - width*count/2, with width being ItemCenter's
        /// width minus 20: at width 120 (100 after the 20) and three rewards, indexes 0, 1, 2 land
        /// at center -150, -50 and +50. The cell is parented to CompleteObject, and these anchored
        /// coordinates become its localPosition.
        /// </summary>
        void SetItemPosition(int index, int maxIndex, CodexRewardData data)
        {
            var size = this.ItemCenter.sizeDelta;
            var width = size.x - 20;
            float value = (width * maxIndex / 2f) - (width * index);

            var anchoredPosition = new Vector2(this.ItemCenter.anchoredPosition.x, this.ItemCenter.anchoredPosition.y) - new Vector2(value, 0);

            var obj = Instantiate(ItemPrefab);
            obj.transform.SetParent(this.CompleteObject.transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            var pos = new Vector3(anchoredPosition.x, anchoredPosition.y, 0);
            obj.transform.localPosition = pos;

            var itemCell = obj.GetComponent<QuestItemCell>();
            this.itemCells.Add(itemCell);
            itemCell.SetImage(data);
        }


        void BGColorChange(Color col)
        {
            FadeBG.color = col;
        }

        void CompleteImageAddingColorChange(Color col)
        {
            CompleteImageAdding.color = col;
        }
        void ParticleColorChange(Color col)
        {
            particleImage.color = col;
        }
        void CompleteObjectAlphaChange(float alpha)
        {
            this.CompleteObject.alpha = alpha;
        }
    }
}
