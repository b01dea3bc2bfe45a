/*
 * Plays a one-shot quest-update presentation and then destroys its own game object.
 * StartProduction chains a quest RPC, then loads the sound effect, then SetUp, then StartAction,
 * so the animation always runs on texts and names that SetUp has already filled. SetUp collects
 * the names of newly opened otukai into NewOpenOtukaiNames, and StartAction reads that list to
 * decide how many slots to animate and how long to wait. Each pause goes through the base
 * WaitTimeOrSkip, and the first tap calls Skip.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


using Datapool.Staticdata;

//クエストの上位連絡からの受信結果用
namespace Codex {
	public class QuestUpdate : TweenEffectBase {
        const int SE_ID = 205;       

        #region SerializeField
        [SerializeField]
        Text questNumbaer;
        [SerializeField]
        Text questNamed;
        [SerializeField]
        Text NextQuestNamed;
        [SerializeField]
        Text OpenQuest1;
        [SerializeField]
        Text OpenQuest2;
        [SerializeField]
        Text OpenQuest3;
        [SerializeField]
        CanvasGroup OpenQuest1Object;
        [SerializeField]
        CanvasGroup OpenQuest2Object;
        [SerializeField]
        CanvasGroup OpenQuest3Object;
        [SerializeField]
        CanvasGroup QuestUpdateObject;
        [SerializeField]
        CanvasGroup NextQuestObject;

        [SerializeField]
        Image chackImage;
        [SerializeField]
        Image chackImageAdding;

        [SerializeField]
        Image SkipImage;
        [SerializeField]
        Image FadeBG;
        #endregion

        #region public method

        /// <summary>
        /// Nothing runs until the returned stream is subscribed; the sound is requested before
        /// SetUp, so it is already loaded when StartAction plays it.
        /// </summary>
        public IObservable<Unit> StartProduction(Questlist quest, Otukailist otukai){
            return ObservableJRpc.QuestEnumerate ().SelectMany (_ => SingletonBase<SePlayer>.Instance.LoadAsync(SE_ID, false))
								.Do(_ => SetUp(quest, otukai))
								.SelectMany(_ => StartAction());						
		}
		#endregion

		//新規開放おつかいnameの保存
		List<string> NewOpenOtukaiNames = new List<string> ();

        void SetUp(Datapool.Staticdata.Questlist quest, Datapool.Staticdata.Otukailist otukai) {
            // Only otukai whose ID is greater than the given otukai's ID count as newly opened;
            // with opened IDs 3, 4 and 5 and an otukai ID of 3, the names for 4 and 5 are kept.
            var receiveInfo = DATAPOOL.ROOT.questReceives.quests.FirstOrDefault (q => q.ID == quest.ID);
			//新規開放するクエストスタティックを調べて、その名前を格納する。
			receiveInfo.OpenOtukaiList().Where(data => data.sdata.ID > otukai.ID).ForEach(data => NewOpenOtukaiNames.Add(data.sdata.name));

			CodexUtil.DLog(string.Format("Add:{0}",receiveInfo.OpenOtukaiList().Where(data => data.sdata.ID > otukai.ID).Select(x => (int)x.sdata.ID).ToResult()));

            // Pads the number to three digits, so a q_num of 7 shows as "No.007".
            questNumbaer.text = string.Format ("No.{0:D3}", quest.q_num);
			questNamed.text = quest.name;
			NextQuestNamed.text = otukai.name;

            Vector3 pos = questNamed.transform.localPosition;
            // Places the number left of the name label at the label's own height, offset by 12 per
            // character plus 50; a five-character name gives x = -110.
            float f = (float)quest.name.Length * 12f + 50f;
            pos.x = -f;
            questNumbaer.transform.localPosition = pos;

			// One to three names fill that many slots and hide the rest; zero names, or more than
			// three, hide all three slots.
			if(NewOpenOtukaiNames.Count == 1)
			{
				OpenQuest1.text = NewOpenOtukaiNames[0];
				OpenQuest2Object.gameObject.SetActive(false);
				OpenQuest3Object.gameObject.SetActive(false);
			}
			else if(NewOpenOtukaiNames.Count == 2)
			{
				OpenQuest1.text = NewOpenOtukaiNames[0];
				OpenQuest2.text = NewOpenOtukaiNames[1];
				OpenQuest3Object.gameObject.SetActive(false);
			}
			else if(NewOpenOtukaiNames.Count == 3)
			{
				OpenQuest1.text = NewOpenOtukaiNames[0];
				OpenQuest2.text = NewOpenOtukaiNames[1];
				OpenQuest3.text = NewOpenOtukaiNames[2];
			}
			else
			{
				OpenQuest1Object.gameObject.SetActive(false);				
				OpenQuest2Object.gameObject.SetActive(false);				
				OpenQuest3Object.gameObject.SetActive(false);				
			}
				

			// Only the first tap triggers Skip, and AddTo ties the subscription to this game
			// object, so it is disposed when Destroy runs at the end.
			OnTapAsObservable ().FirstOrDefault ()
								.Subscribe(_ => Skip()).AddTo(gameObject);
		}

		/// <summary>
		/// Hides the skip image before the base skip logic runs.
		/// </summary>
		protected override void Skip(){
			SkipImage.enabled = false;
			base.Skip ();
		}

		IEnumerator StartAction() {
            //　白くするカラー
			Color afterBG = FadeBG.color;
			// Keeps the background's own RGB and only sets the target alpha to half.
			afterBG.a = 0.5f;

            Color InColor = new Color(1, 1, 1,1);
            Color OutColor = new Color(1, 1, 1, 0);

            //NewQuestUpdateの表示を待つ時間
            float openwait = (float)NewOpenOtukaiNames.Count * 0.5f + 0.3f * NewOpenOtukaiNames.Count;

			//背景を白くする
			TweenValue(FadeBG.gameObject, BGColorChange, FadeBG.color, afterBG, 0.5f);
			// Waits a full second although the fade takes 0.5 s, so the background settles before
			// the sound and title appear.
			yield return StartCoroutine(WaitTimeOrSkip(1f));
            
            SingletonBase<SePlayer>.Instance.Play(SE_ID);

			//クエスト開放のアニメーション
			TweenValue (QuestUpdateObject.gameObject, QuestUpdateObjectAlphaChange, QuestUpdateObject.alpha, 1f, 0.5f).setEase(LeanTweenType.easeInSine);
			yield return StartCoroutine(WaitTimeOrSkip(0.5f));

			//クエスト名表示
			TweenValue (NextQuestObject.gameObject, NextQuestObjectAlphaChange, NextQuestObject.alpha, 1f, 0.4f);
			TweenMoveLocalX (NextQuestObject.gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutSine);
			yield return StartCoroutine(WaitTimeOrSkip(0.5f));
            //花丸表示
			TweenValue (chackImage.gameObject, ChackImageColorChange, chackImage.color, InColor, 0.2f);
			TweenValue (chackImageAdding.gameObject, ChackImageAddingColorChange, chackImageAdding.color, InColor, 0.2f);

            yield return StartCoroutine(WaitTimeOrSkip(0.2f));
            //花丸の光だけ消す
			TweenValue (chackImageAdding.gameObject, ChackImageAddingColorChange, chackImageAdding.color, OutColor, 0.2f);
			yield return StartCoroutine(WaitTimeOrSkip(0.8f));
			//クエスト名を戻す
			TweenValue (NextQuestObject.gameObject, NextQuestObjectAlphaChange, NextQuestObject.alpha, 0f, 0.4f);
			TweenMoveLocalX (NextQuestObject.gameObject, -200f, 0.5f).setEase(LeanTweenType.easeOutSine);
			
			//新規おつかい表示アニメーション
			for (int i = 0; i < NewOpenOtukaiNames.Count; i++)
			{
				var index = i;
				// Each new name waits 0.3 s and then fades its slot in while sliding it to x = 0;
				// only the first three names have slots to animate.
				yield return StartCoroutine(WaitTimeOrSkip(0.3f));
				if(index == 0)
				{
					TweenValue (OpenQuest1Object.gameObject, OpenQuestObjectAlphaChange1, OpenQuest1Object.alpha, 1f, 0.4f);
					TweenMoveLocalX (OpenQuest1Object.gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutSine);
				}
				else if(index == 1)
				{
					TweenValue (OpenQuest2Object.gameObject, OpenQuestObjectAlphaChange2, OpenQuest2Object.alpha, 1f, 0.4f);
					TweenMoveLocalX (OpenQuest2Object.gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutSine);
				}
				else if(index == 2)
				{
					TweenValue (OpenQuest3Object.gameObject, OpenQuestObjectAlphaChange3, OpenQuest3Object.alpha, 1f, 0.4f);
					TweenMoveLocalX (OpenQuest3Object.gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutSine);
				}
			}
			// The loop has already waited 0.3 s per name, so the time spent here totals 0.8 s per
			// name plus 0.7 s: with two names the loop waits 0.6 s and this 1.7 s, and with none
			// this waits 0.7 s.
			yield return StartCoroutine(WaitTimeOrSkip(openwait + 1f - 0.3f * (NewOpenOtukaiNames.Count + 1)));

            //クエスト表示を戻す
            TweenValue(QuestUpdateObject.gameObject, QuestUpdateObjectAlphaChange, QuestUpdateObject.alpha, 0f, 0.5f);
			yield return StartCoroutine(WaitTimeOrSkip(0.8f));
			//背景を元に戻す
			TweenValue(FadeBG.gameObject, BGColorChange, FadeBG.color, afterBG, 0.5f);
			yield return StartCoroutine(WaitTimeOrSkip(0.6f));

			// Ends the presentation; no further step runs after the object is destroyed.
			Destroy(gameObject);
		}

		/// <summary>
		/// These setters are the callbacks given to TweenValue; each writes the tweened value
		/// straight into one image color or CanvasGroup alpha.
		/// </summary>
		void BGColorChange(Color col)
		{
			FadeBG.color = col;
		}
		void ChackImageColorChange(Color col)
		{
			chackImage.color = col;
		}
		void ChackImageAddingColorChange(Color col)
		{
			chackImageAdding.color = col;
		}
		void QuestUpdateObjectAlphaChange(float alpha)
		{
			QuestUpdateObject.alpha = alpha;
		}
		void NextQuestObjectAlphaChange(float alpha)
		{
			NextQuestObject.alpha = alpha;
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
