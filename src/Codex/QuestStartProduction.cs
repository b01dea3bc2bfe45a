/*
 * Plays the quest-start cutscene: it loads a sound effect, fills in the quest number, name and up
 * to three unlocked otukai names, then runs a timed tween sequence and destroys its own gameObject
 * at the end. SetUp fills OpenOtukaiList, and StartAction reads it for both the slot animations
 * and the final wait, so SetUp must run first; StartProduction chains them in that order. A first
 * tap anywhere calls Skip. When the object is destroyed, OnDestroy stops every running LeanTween
 * tween.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Datapool.Staticdata;
using Codex.Quest;

namespace Codex
{
    public class QuestStartProduction : TweenEffectBase
    {
        /// <summary>
        /// The sound effect ID that StartProduction loads and StartAction plays once the spheres
        /// appear.
        /// </summary>
        const int SE_ID = 199;

        [SerializeField]
        private Text questNumbaer;
        [SerializeField]
        private Text questNamed;

        [SerializeField]
        private CanvasGroup QuestStartObject;
        [SerializeField]
        private Image QuestStartImage;
        [SerializeField]
        private Image QuestStartImageAdding;

        [SerializeField]
        private Image questSphere;
        [SerializeField]
        private Image questSphereLight;

        //背景
        [SerializeField]
        private Image FadeBG;
        //スキップ
        [SerializeField]
        private Image SkipImage;

        //開放物
        [SerializeField]
        private Text OpenQuest1;
        [SerializeField]
        private Text OpenQuest2;
        [SerializeField]
        private Text OpenQuest3;

        //開放物
        [SerializeField]
        private CanvasGroup OpenQuest1Object;
        [SerializeField]
        private CanvasGroup OpenQuest2Object;
        [SerializeField]
        private CanvasGroup OpenQuest3Object;


        private float WAITACTIONTIME = 7.0f;

        private List<Codex.Quest.QuestOtukaiInfo> notOpenOtukaiList = new List<Codex.Quest.QuestOtukaiInfo>();
        private List<Otukailist> ifOpenOtukaiList = new List<Otukailist>();
        private List<string> OpenOtukaiList = new List<string>();
        private List<int> OpenOtukaiID = new List<int>();
        /// <summary>
        /// Extra seconds added to the closing wait, 0.8 for each listed name.
        /// </summary>
        private float openwait=0.0f;

        /// <summary>
        /// The returned observable loads the sound, runs SetUp as a side effect, then runs
        /// StartAction as a coroutine, so nothing happens until it is subscribed.
        /// </summary>
        public IObservable<Unit> StartProduction(Questlist quest,int otukaiId) {
            return SingletonBase<SePlayer>.Instance.LoadAsync(SE_ID, false)
                .SelectMany(_ => SingletonBase<SePlayer>.Instance.LoadAsync(SE_ID, false))
                .Do(_ => SetUp(quest, otukaiId))
                .SelectMany(_ => StartAction());
        }

        void SetUp(Questlist quest,int otukaiId) {
            questNumbaer.text = quest.QuestNubmer();
            questNamed.text = quest.name;

            // Keeps every Otukailist entry that belongs to this quest.
            var otukailist = DATAPOOL.ROOT.Otukailist.ToList().FindAll(x=>x.Value.quest_id==quest.ID);

            if (otukailist.Count != 0)
            {
                for (int i = 0; i < otukailist.Count; i++)
                {
                    var flag = false;
                    for (int j = 0; j < otukailist[i].Value.open_id.Length; j++)
                    {
                        // Zero entries in open_id are skipped, so an otukaiId of 0 never matches.
                        if (otukailist[i].Value.open_id[j] == 0)
                            continue;

                        if(otukailist[i].Value.open_id[j] == otukaiId)
                        {
                            flag = true;
                        }
                       
                    }

                    // An entry's name is added once, no matter how many of its open_id values
                    // match.
                    if (flag)
                    {
                        OpenOtukaiList.Add(otukailist[i].Value.name);
                    }
                }
            }

            Debug.Log(OpenOtukaiList.Count);

            // The number of names sets how many of the three slots stay visible; any other count,
            // including zero, hides all three.
            if (OpenOtukaiList.Count == 1)
            {
                OpenQuest1.text = OpenOtukaiList[0];
                OpenQuest2Object.gameObject.SetActive(false);
                OpenQuest3Object.gameObject.SetActive(false);
            }
            else if (OpenOtukaiList.Count == 2)
            {
                OpenQuest1.text = OpenOtukaiList[0];
                OpenQuest2.text = OpenOtukaiList[1];
                OpenQuest3Object.gameObject.SetActive(false);
            }
            else if (OpenOtukaiList.Count == 3)
            {
                OpenQuest1.text = OpenOtukaiList[0];
                OpenQuest2.text = OpenOtukaiList[1];
                OpenQuest3.text = OpenOtukaiList[2];
            }
            else
            {
                OpenQuest1Object.gameObject.SetActive(false);
                OpenQuest2Object.gameObject.SetActive(false);
                OpenQuest3Object.gameObject.SetActive(false);
            }

            // E.g. two names give 2 * 0.5 + 0.3 * 2 = 1.6 seconds.
            openwait = OpenOtukaiList.Count * 0.5f + 0.3f * OpenOtukaiList.Count;

            // FirstOrDefault takes only the first tap, so Skip runs once, and AddTo ends the
            // subscription along with the gameObject.
            OnTapAsObservable().
                FirstOrDefault().
                Subscribe(_ => {
                    Skip();
                }).
                AddTo(gameObject);
        }

        protected override void Skip()
        {
            // Hides the skip prompt before the base class handles the skip.
            SkipImage.enabled = false;
            base.Skip();
        }

        

        public IEnumerator StartAction()
        {
            // Color is a struct, so this is a copy; only its alpha changes later, which keeps the
            // background's hue through both fades.
            var afterBG = FadeBG.color;

            var InColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            var OutColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

            //背景フェード
            afterBG.a = 0.5f;
            // Dims the background to half alpha over 0.5 seconds.
            TweenValue(FadeBG.gameObject, BGColorChange, FadeBG.color, afterBG, 0.5f);
            
            yield return StartCoroutine(WaitTimeOrSkip(1.0f));

            //出る
            TweenValue(QuestStartObject.gameObject, QuestStartObjectAlphaChange, QuestStartObject.alpha, 1.0f, 0.5f).
                setEase(LeanTweenType.easeInSine);

            // Fades the banner in while its image slides to local Y -20 with an exponential
            // ease-out.
            TweenMoveLocalY(QuestStartImage.gameObject,-20,1.6f).setEase(LeanTweenType.easeOutExpo);

            yield return StartCoroutine(WaitTimeOrSkip(1.3f));

            // The sound starts as the spheres begin to light.
            SePlayer.Instance.Play(SE_ID);

            TweenValue(questSphere.gameObject, SphereColorChange, questSphere.color, InColor, 0.33f);
            TweenValue(questSphereLight.gameObject, SphereAddingColorChange, questSphereLight.color, InColor, 0.33f);

            // Both spheres slide to local X 640 over 0.8 seconds while they fade in.
            TweenMoveLocalX(questSphereLight.gameObject, 640.0f, 0.8f).setEase(LeanTweenType.easeInSine);
            TweenMoveLocalX(questSphere.gameObject, 640.0f, 0.8f).setEase(LeanTweenType.easeInSine);
            TweenValue(QuestStartImageAdding.gameObject, QuestStartImageAddingColorChange, QuestStartImageAdding.color, InColor, 0.33f);

            yield return StartCoroutine(WaitTimeOrSkip(0.33f));

            // The light layer fades out faster, 0.1 seconds, than the sphere, 0.35 seconds.
            TweenValue(questSphereLight.gameObject, SphereAddingColorChange, questSphereLight.color, OutColor, 0.1f);
            TweenValue(questSphere.gameObject, SphereColorChange, questSphere.color, OutColor, 0.35f);


            yield return StartCoroutine(WaitTimeOrSkip(0.33f));

            TweenValue(QuestStartImageAdding.gameObject, QuestStartImageAddingColorChange, QuestStartImageAdding.color, OutColor, 0.33f);

            yield return StartCoroutine(WaitTimeOrSkip(0.33f));

            // Each name slot appears 0.3 seconds after the previous one, fading in and sliding to
            // local X 0; only indices 0 to 2 have a slot.
            for (int i = 0; i < OpenOtukaiList.Count; i++)
            {
                var index = i;
                
                yield return StartCoroutine(WaitTimeOrSkip(0.3f));

                if (index == 0)
                {
                    TweenValue(OpenQuest1Object.gameObject, OpenQuestObjectAlphaChange1, OpenQuest1Object.alpha, 1.0f, 0.4f);
                    TweenMoveLocalX(OpenQuest1Object.gameObject, 0.0f, 0.5f).setEase(LeanTweenType.easeOutSine);
                }
                else if (index == 1)
                {
                    TweenValue(OpenQuest2Object.gameObject, OpenQuestObjectAlphaChange2, OpenQuest2Object.alpha, 1.0f, 0.4f);
                    TweenMoveLocalX(OpenQuest2Object.gameObject, 0.0f, 0.5f).setEase(LeanTweenType.easeOutSine);
                }
                else if (index == 2)
                {
                    TweenValue(OpenQuest3Object.gameObject, OpenQuestObjectAlphaChange3, OpenQuest3Object.alpha, 1.0f, 0.4f);
                    TweenMoveLocalX(OpenQuest3Object.gameObject, 0.0f, 0.5f).setEase(LeanTweenType.easeOutSine);
                }
            }



            // Subtracts the 0.3 seconds per name already spent in the loop, so this waits 3.63 +
            // 0.5 per name; with two names that is 4.63 seconds.
            yield return StartCoroutine(WaitTimeOrSkip(3.63f + openwait - 0.3f * OpenOtukaiList.Count));

            //背景フェード
            afterBG.a = 0.0f;
            TweenValue(FadeBG.gameObject, BGColorChange, FadeBG.color, afterBG, 0.5f);

            // Once the banner has faded to zero, the completion callback destroys this object,
            // which ends the cutscene.
            TweenValue(QuestStartObject.gameObject, QuestStartObjectAlphaChange, QuestStartObject.alpha, 0.0f, 0.5f).
                OnCompleteAsync().
                Subscribe(_ => {Destroy(gameObject); }).
                AddTo(gameObject);
        }

        void OnDestroy()
        {
            // Cancels all LeanTween tweens, not only this object's, so none keeps writing to
            // components that are being destroyed.
            LeanTween.cancelAll(true);
        }

        /// <summary>
        /// The setters below are the callbacks that TweenValue calls with each interpolated value;
        /// each one writes to a single component.
        /// </summary>
        void BGColorChange(Color col) 
        {
            FadeBG.color = col;
        }
        void SphereColorChange(Color col)
        {
            questSphere.color = col;
        }
        void SphereAddingColorChange(Color col)
        {
            questSphereLight.color = col;
        }
        void QuestStartImageAddingColorChange(Color col) 
        {
            QuestStartImageAdding.color = col;
        }
        void QuestStartObjectAlphaChange(float alpha) 
        {
            QuestStartObject.alpha = alpha;
        }
        void OpenQuestObjectAlphaChange1(float alpha)
        {
            OpenQuest1Object.alpha = alpha;
        }
        void OpenQuestObjectAlphaChange2(float alpha)
        {
            OpenQuest2Object.alpha = alpha;
        }
        void OpenQuestObjectAlphaChange3(float alpha)
        {
            OpenQuest3Object.alpha = alpha;
        }
    }
}
