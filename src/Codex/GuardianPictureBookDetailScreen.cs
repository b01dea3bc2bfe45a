/*
 * Shows one guardian from a list passed as the screen argument and lets the user step through that
 * list. Flicks and arrow buttons move the index with wrap-around, then MakeDetailScreen rebuilds
 * the texts, rarity stars and CV label. It also starts an asynchronous 3D model load that renders
 * into guardianImage. Once the new guardian's voice is preloaded, its voice plays. Tapping an
 * obtained guardian plays a random motion from actionList that differs from the previous one, and
 * further taps are blocked until the motion's end callback or a rebuild.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using UniRx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Codex.Book;
using Datapool;
using Datapool.Staticdata;

namespace Codex {

	/// <summary>
	/// Screen argument holding the guardian array and the current position; currentGuardian indexes
	/// gd directly, so index must stay within gd, and the screen changes index on every flick.
	/// </summary>
	public class GuardianPictureBookDetailSetting {

		public GuardianPictureBookDetailSetting(PlayerGuardianInfo[] guardians, int idx) {
			gd = guardians;
			index = idx;


		}
		public PlayerGuardianInfo[] gd { get; set; }
		public int index { get; set; }
		public PlayerGuardianInfo currentGuardian { get { return gd[index]; } }
	}

	public class GuardianPictureBookDetailScreen : ScreenBase
	{
		// ID
		[SerializeField]
		Text bookId;

		// 交戦マーク
		[SerializeField]
		Image getMark;

		// 属性
		[SerializeField]
		Image element;


		// ガーディアン名
		[SerializeField]
		Text guardianName;

		// レアリティ
		[SerializeField]
		GameObject rareContainer;
		[SerializeField]
		GameObject rareImage;

		// 種
		[SerializeField]
		Text raceText;

		// 交戦数
		[SerializeField]
		Text huntNum;

		// 報酬獲得レベル
		[SerializeField]
		Image huntAchieveMark;


		// ドロップ情報
		[SerializeField]
		Text rareDropText;

		// フレーバーテキスト
		[SerializeField]
		Text detailText;

		// 未取得表示
		[SerializeField]
		GameObject nonGetText;
		[SerializeField]
		Image nonGetMark;
		[SerializeField]
		RawImage guardianImage;
		[SerializeField]
		Button guardianTap;

		[SerializeField]
		GameObject Loading;

		[SerializeField]
		FlickDetectorComponent flick;



        // 居住地
        [SerializeField]
        private Text homeAreaText;

        // ボタン
        [SerializeField]
        private Button rightArrowButton;
        [SerializeField]
        private Button leftArrowButton;

        // 奥行き調整
        [SerializeField]
        private GameObject deckCameraRes;

        [SerializeField]
        private GameObject	guardianLight1;
        [SerializeField]
        private GameObject	guardianLight2;

        [SerializeField]
        private Text CvName;

		Animator aniGuardian;
		AnimatorStateInfo aniState;
		AnimatorClipInfo[] animCrips;

		/// <summary>
		/// Set when a tapped motion starts and cleared by OnMotionEnd or by MakeDetailScreen; taps
		/// are ignored while it is true.
		/// </summary>
		bool isPlaying = false;
		GameObject  guardianObject;

		GuardianPictureBookDetailSetting info;
		GuardianController controller;

		/// <summary>
		/// Entry 0 stands for the hit motion; the other entries are Ability IDs.
		/// </summary>
		List<Int32> actionList = new List<int>();

		Datapool.Staticdata.Player_guardian sdPlayer_guardian;
		/// <summary>
		/// Position in actionList chosen by the previous tap, passed to GetRandomNumber so the next
		/// pick differs.
		/// </summary>
		int lastRandNum;
		/// <summary>
		/// Original local position of the CV label's parent, captured once so the per-guardian
		/// offset is applied from the same base each time.
		/// </summary>
		Vector3 basePosition;

		GameObject guardianViewCameraObject;
		/// <summary>
		/// Subscription of the pending model load, disposed before a new load starts.
		/// </summary>
		IDisposable modelLoadCancel;

		protected override IEnumerator BeforeInitializeScreen (IObservable<UniRx.Unit> initialRequestDataAsObservable)
		{
			// Null if the argument is not a GuardianPictureBookDetailSetting.
			info = this.Argument as GuardianPictureBookDetailSetting;

			// Must be read before MakeDetailScreen, which moves this parent.
			basePosition = new Vector3(CvName.gameObject.Parent().transform.localPosition.x, CvName.gameObject.Parent().transform.localPosition.y, CvName.gameObject.Parent().transform.localPosition.z);

			// Sets sdPlayer_guardian, which the voice preload on the next line needs.
			MakeDetailScreen();

			//ボイスの事前ロード
			yield return PreloadVoiceAsObservable(sdPlayer_guardian.voice).StartAsCoroutine();

			// A left flick and the left arrow are handled the same way; any direction other than
			// FLICK_LEFT moves forward.
			Observable.Merge<FlickDirection>(
				flick.FlickAsObservable(),
				leftArrowButton.OnClickAsObservable().Select(_=>FlickDirection.FLICK_LEFT),
				rightArrowButton.OnClickAsObservable().Select(_=>FlickDirection.FLICK_RIGHT)
			)
				.Subscribe(
					dir => {
						if (dir == FlickDirection.FLICK_LEFT) {

							info.index--;
							if (info.index < 0) {
								// Wraps to the end, e.g. with 5 guardians index -1 becomes 4.
								info.index = (info.gd.Length - 1);
							}
						} else {

							info.index++;
							if (info.index >= info.gd.Length) {
								info.index = 0;
							}
						}

						MakeDetailScreen();
						// The voice plays only after its clips for the new guardian finish
						// preloading.
						PreloadVoiceAsObservable(sdPlayer_guardian.voice).Subscribe(
							_=>{
								SingletonBase<VoicePlayer>.Instance.Play(sdPlayer_guardian.voice, VoicePlayer.VoiceType.Gacha);
							}
						).AddTo(this);
					})
				.AddTo(this);

			yield break;
		}

		public override IEnumerator InitialRequestData() {
			yield break;
		}

		protected override void InitializeScreen ()
		{
			base.InitializeScreen ();

			Add3DObject(guardianLight1);
			Add3DObject(guardianLight2);

            // Taps do nothing for guardians not yet obtained or while a motion is running.
            guardianTap.OnClickAsObservable()
				.Where(_=>info.currentGuardian.isGet)
				.Where(_=>!isPlaying)
				.Subscribe(_=>{ 
					PlayNewAnimation();
				})
				.AddTo(this);
		}

		protected override void ScreenAnimated ()
		{
			base.ScreenAnimated ();
			SingletonBase<VoicePlayer>.Instance.Play(sdPlayer_guardian.voice, VoicePlayer.VoiceType.Gacha);
		}

		void PlayNewAnimation() {

		    // Index 0 plays the hit motion; any other index looks up the Ability whose ID sits at
		    // that position.
		    int randomValue = GetRandomNumber(0,actionList.Count, lastRandNum);
                if (randomValue == 0)
                {
					PlayHitMotion(controller);

			    }
			    else
			    {
				    Ability ability;
					ability = DatapoolFinderEx.findById <Ability, Int32>(DATAPOOL.ROOT.Ability,actionList[randomValue]);
					PlayMotion(controller,ability);
			    }

			isPlaying = true;
			lastRandNum = randomValue;
		}

		/// <summary>
		/// Refreshes every widget for info.currentGuardian, replaces the 3D model, and rebuilds
		/// sdPlayer_guardian and actionList.
		/// </summary>
		void MakeDetailScreen() {

			var g = info.currentGuardian;

			// ID
			bookId.text = g.bookIdString;

			// 属性
			element.sprite = g.elementSprite();

			// ガーディアン名
			guardianName.text = g.sd.Name ();

			//種族
			raceText.text = g.RaceName;

			// ドロップ情報
			rareDropText.text = g.RareDropText;

			// フレーバーテキスト
			detailText.text = g.FlavorText;

            //BookSelect -------------------------------------------------
            Guardianhome home = DatapoolFinderEx.findById<Guardianhome, int>(DATAPOOL.ROOT.Guardianhome, g.homearea);
            // Left empty when no Guardianhome matches, so the label still gets built.
            string homename = string.Empty;
            if (home != null)
                homename = home.guardian_home;
            homeAreaText.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_PICTUREBOOK_C_01, homename);

			// huntNumCap selects a different text ID for the same hunt count.
			if(g.huntNumCap ) {		
				//交戦数
				huntNum.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_PICTUREBOOK_B_04, g.huntNum);
			} else {
				//交戦数
				huntNum.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_PICTUREBOOK_B_01, g.huntNum);
			}
			var achieveLevelText = g.rewardLevelText;

			if(achieveLevelText != null) {
				// 報酬獲得レベル
				huntAchieveMark.gameObject.Child("AchieveText")
					.GetComponent<Text>().text = achieveLevelText;
			}

			// The reward badge is hidden when there is no reward level text.
			huntAchieveMark.gameObject.SetActive(achieveLevelText != null);
			//BookSelect -------------------------------------------------

			//レアリティ
			rareContainer.Children().Destroy();
			// One rareImage copy per rarity point, e.g. Rarity 3 gives three stars after the old
			// ones are destroyed.
			for (int i = 0; i < g.Rarity; i++) {
				rareContainer.Add(rareImage);
			}



			bool isGet = g.isGet;

			// 交戦マーク
			getMark.enabled = isGet;
			detailText.SetActive(isGet);

			nonGetMark.enabled = !isGet;
			nonGetText.SetActive(!isGet);
			// The image stays hidden and the loading indicator stays shown until the load's
			// completion handler swaps them.
			guardianImage.enabled = false;
			Loading.SetActive(true);

			// 3Dモデル設定
			if(modelLoadCancel != null) {
				// Stops the previous guardian's load so a quick flick does not place an earlier
				// model.
				modelLoadCancel.Dispose();
			}
			modelLoadCancel = AssetLoader.fromAB<GameObject>(g.prefab3d)
				.ForEachAsync(go => {

					// 古いやつ消去
					Children3dObject().Where(child=>!child.name.StartsWith("GuardianTo2DLight")).Destroy();
					if (guardianViewCameraObject != null) {
						guardianViewCameraObject.Destroy(false);
					}

					// 置く
					guardianObject = Add3DObject(go);

					guardianObject.AddComponent<DummyGuardianController>();
					controller = guardianObject.AddComponent<GuardianController>();

					aniGuardian = guardianObject.GetComponent<Animator>();

					// カメラ設定
					guardianViewCameraObject = guardianObject.Add(deckCameraRes);
					// Detached from the model after creation, and made to render into
					// guardianImage's render texture.
					guardianViewCameraObject.transform.SetParent(null);
					guardianViewCameraObject.GetComponent<ScreenGuardianCamera>().SetTargetGuardianModel(guardianObject, g.sd, setting.screen_key, false);
					guardianViewCameraObject.GetComponent<Camera>().targetTexture = guardianImage.mainTexture as RenderTexture;
				})
				.Subscribe(_ => {
					guardianImage.enabled = true;
					// ドラッグ恒制御
					var Drag = base.gameObject.SafeAddComponent<ScreenDragGuardianRotation>();
					Drag.SetDragGuardianRotation(guardianImage, guardianObject);

					Loading.SetActive(false);
				})
				.AddTo(this)
			;

			// Static record for the current guardian, used for its voice and its ability list.
			sdPlayer_guardian = DatapoolFinderEx.findById <Datapool.Staticdata.Player_guardian, Int32>(DATAPOOL.ROOT.Player_guardian,info.currentGuardian.ID);

			actionList.Clear();
			actionList = null;
			actionList = new List<int>();

			actionList.Add(0);
			// Reads the first five ability slots and skips zeros, e.g. [12,0,7,0,0] gives
			// actionList [0,12,7].
			for (int i = 0; i < 5; i++){
				if (sdPlayer_guardian.ability[i] != 0)
				{
					actionList.Add(sdPlayer_guardian.ability[i]);
				}
			}

			Datapool.Staticdata.Voice voice = DatapoolFinderEx.findById <global::Datapool.Staticdata.Voice, Int32>(DATAPOOL.ROOT.Voice,sdPlayer_guardian.voice);
			// The CV label is shown only in the JP app and only when a Voice record exists.
			if ( voice != null && ApplicationManager.IsJpApp) {

				CvName.gameObject.Parent().SetActive(true);
				CvName.text = "CV: " + voice.cv;

				float height = 0.0f;
				// For a guardian not yet obtained, the label is raised by the height of
				// nonGetMark, always measured from basePosition.
				if(!isGet){
					height = nonGetMark.rectTransform.sizeDelta.y;
				}
				CvName.gameObject.Parent().transform.localPosition = new Vector3(basePosition.x, basePosition.y + height, basePosition.z);

			} else {
				CvName.gameObject.Parent().SetActive(false);
			}

			// Taps on the new guardian are not blocked by a motion left from the previous one.
			isPlaying = false;
		}
		public IObservable<UniRx.Unit> PreloadVoiceAsObservable(int voiceId) {
			return Observable.FromCoroutine(() => PreloadVoice(voiceId));
		}

		/// <summary>
		/// Starts preloads for all nine voice entries before waiting, so they run together, then
		/// yields on each until all are done.
		/// </summary>
		IEnumerator PreloadVoice(int voiceId) {
			Datapool.Staticdata.Voice voice = DatapoolFinderEx.findById <global::Datapool.Staticdata.Voice, Int32>(DATAPOOL.ROOT.Voice,voiceId);

			List<Coroutine> coroutines = new List<Coroutine>();
			coroutines.Add(Observable.FromCoroutine(() => SingletonBase<VoicePlayer>.Instance.PreLoad(voice.ID, voice.gacha)).StartAsCoroutine());
			coroutines.Add(Observable.FromCoroutine(() => SingletonBase<VoicePlayer>.Instance.PreLoad(voice.ID, voice.normal_attack)).StartAsCoroutine());
			coroutines.Add(Observable.FromCoroutine(() => SingletonBase<VoicePlayer>.Instance.PreLoad(voice.ID, voice.attack_a)).StartAsCoroutine());
			coroutines.Add(Observable.FromCoroutine(() => SingletonBase<VoicePlayer>.Instance.PreLoad(voice.ID, voice.attack_b)).StartAsCoroutine());
			coroutines.Add(Observable.FromCoroutine(() => SingletonBase<VoicePlayer>.Instance.PreLoad(voice.ID, voice.attack_c)).StartAsCoroutine());
			coroutines.Add(Observable.FromCoroutine(() => SingletonBase<VoicePlayer>.Instance.PreLoad(voice.ID, voice.hit)).StartAsCoroutine());
			coroutines.Add(Observable.FromCoroutine(() => SingletonBase<VoicePlayer>.Instance.PreLoad(voice.ID, voice.hit_b)).StartAsCoroutine());
			coroutines.Add(Observable.FromCoroutine(() => SingletonBase<VoicePlayer>.Instance.PreLoad(voice.ID, voice.buf)).StartAsCoroutine());
			coroutines.Add(Observable.FromCoroutine(() => SingletonBase<VoicePlayer>.Instance.PreLoad(voice.ID, voice.sp)).StartAsCoroutine());
			foreach (var coroutine in coroutines) {
				yield return coroutine;
			}
		}
		void PlayHitMotion(GuardianController actor)
		{
				// Plays the damage action and calls OnMotionEnd when it finishes, which clears
				// isPlaying.
				actor.PlayMotion((int)Const.ACTION_ID.DAMAGE,OnMotionEnd);

			SingletonBase<VoicePlayer>.Instance.Play(sdPlayer_guardian.voice, SingletonBase<VoicePlayer>.Instance.GetDamageVoiceType());
		}
		void PlayMotion(GuardianController actor, Ability ability)
		{
			actor.PlayMotion(ability.action_id,OnMotionEnd);
			//歌モーションなら歌ボイスを再生する
			VoicePlayer.VoiceType voiceType = actor.GetAbilityUseVoiceType(ability);
			SingletonBase<VoicePlayer>.Instance.Play(sdPlayer_guardian.voice, voiceType);
		}


		void OnMotionEnd() {
			isPlaying = false;
		}

		/// <summary>
		/// Destroys the model, its controller and the detached camera, which is no longer under the
		/// model.
		/// </summary>
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			Destroy(guardianObject);
			guardianObject = null;
			Destroy(controller);
			controller = null;
			Destroy(guardianViewCameraObject);
			guardianViewCameraObject = null;
		}

        int GetRandomNumber(int min,int max,int last)
        {
            // Picks from [min, max-2] and shifts values at or above last up by one, so the result
            // is in [min, max-1] and never equals last. With max 4 and last 1, Range(0,3) gives
            // 0..2 and the result is 0, 2 or 3. When the list holds only the hit motion (max 1),
            // min is returned, as it is the only choice.
            if (max - min <= 1) return min;
            int rand = UnityEngine.Random.Range(min, max-1);
            return (last > rand ? rand : rand + 1);
            
        }
    }
}
