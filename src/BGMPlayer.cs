/*
 * Plays background music through two audio sources, an intro that plays once and a loop that
 * repeats, loading clips by asset name through SoundLoader coroutines. Start polls BGMChecker
 * every second and stops or resumes both sources to match it. Fade-outs stop the source and clear
 * its clip, so StopAll empties both sources; callers that still need their clips save them first,
 * as PlayABLoopAfterStop does. StopAll also records the loop position in interruptionTime, which
 * LoopPlay and LoopPlayFadeIn can resume from when passed true.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using Codex;
using System;
using System.Linq;
using System.Collections.Generic;

public class BGMPlayer : SingletonBase<BGMPlayer> {

	/// <summary>
	/// Multiplies the option BGM level in GetBgmVolume, so an option value of 1.0 plays at 0.9.
	/// </summary>
	public const float BGM_VOLUME_CORRECTION_VALUE = 0.9f;

	/// <summary>
	/// Fade処理の時間.
	/// </summary>
	private const float fadeTime = 0.8f;

	/// <summary>
	/// フェードイン時間.
	/// </summary>
	const float fadeInTime = 2.0f;

	[SerializeField]
	AudioSource introAudioSource;
	[SerializeField]
	AudioSource loopAudioSource;
	/// <summary>
	/// Loop playback position saved by StopAll just before fading out.
	/// </summary>
	float interruptionTime = 0.0f;

	/// <summary>
	/// Only log() reads this, taking one key as the asset name and its value as the isResource
	/// flag.
	/// </summary>
	Dictionary<string, bool> BGM_Name = new Dictionary<string, bool>()
	{
		{ "adventure_01", false},
		{ "bossbattle_01", false},
		{ "bossbattle_02", false},
		{ "bossbattle_03", false},
		{ "menu_01", false},
		{ "normalbattle_01", false},
		{ "normalbattle_02", false},
		{ "result_01", false},
		{ "title_01", true}
	};

	void Start()
	{
		// Fires immediately, then once per second, for as long as this GameObject lives (AddTo
		// disposes the subscription on destroy).
		Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1))
			.Select(_ => BGMChecker.IsPlayBGMusic())
			.CatchIgnore ((Exception ex) => { 
				CodexUtil.ELog (ex.Message);
			})
			.Subscribe (isPlayBGM => {
				if(DebugInfo.Instance.isEnable.Value)
				{
					CodexUtil.DLog("IsPlayBGM = " + isPlayBGM);
				}

				// A true result stops both sources; a false result restarts any source that has a
				// clip but is idle.
				if(isPlayBGM)
				{
					// BGM再生中なのでBGM停止.
					if (loopAudioSource.clip != null && loopAudioSource.isPlaying) {
						loopAudioSource.Stop ();
					}

					if (introAudioSource.clip != null && introAudioSource.isPlaying) {
						introAudioSource.Stop ();
					}
				}
				else
				{
					// BGM再生できるのでBGM再開.
					// loop, intro再生.
					if (loopAudioSource.clip != null && !loopAudioSource.isPlaying) {
						loopAudioSource.Play ();
					}

					if (introAudioSource.clip != null && !introAudioSource.isPlaying) {
						introAudioSource.Play ();
					}
				}

				if(DebugInfo.Instance.isEnable.Value)
				{
					// デバッグ表示(loopAudioSource, introAudioSource)
					CodexUtil.DLog(string.Format("[loopAudioSource is Playing] :{0},[introAudioSource is Playing] :{1}",loopAudioSource.isPlaying,introAudioSource.isPlaying));
				}
			})
			.AddTo (gameObject);
	}
		
	public IEnumerator LoadIntro(string assetName , bool isResource = false)
	{
		// Waits frame by frame while a different intro clip is still playing, until a fade-out
		// clears it or it stops.
		while (introAudioSource.clip != null && assetName != introAudioSource.clip.name && introAudioSource.isPlaying) {
			yield return null;
		}

		yield return Load (assetName, (AudioClip clip) => {
			introAudioSource.clip = clip;
		},isResource);
	}

	/// <summary>
	/// Does nothing if the loop source already holds a clip of this name.
	/// </summary>
	public IEnumerator LoadLoop(string assetName , bool isResource = false)
	{
		if (loopAudioSource.clip == null || (loopAudioSource.clip != null && assetName != loopAudioSource.clip.name)) {
			// Waits for the fade-out, which clears both clips, before the new loop clip is
			// assigned.
			yield return  StartCoroutine(StopAll ());

			yield return Load (assetName, (AudioClip clip) => {
				loopAudioSource.clip = clip;
			},isResource);
		} 
	}

	Coroutine Load(string assetName , Action<AudioClip> onResult , bool isResource = false)
	{
		return SoundLoader.Instance.LoadBGM (assetName,isResource).StartAsCoroutine ((AudioClip clip) => {
			onResult(clip);
		});
	}

	/// <summary>
	/// Loads both clips in parallel and routes them by name: a clip named introAssetName goes to
	/// the intro source, and every other clip goes to the loop source.
	/// </summary>
	public IEnumerator LoadAB(string introAssetName , string loopAssetName , bool isResource = false)
	{
		yield return  Observable.WhenAll(SoundLoader.Instance.LoadBGM (introAssetName,isResource),
				SoundLoader.Instance.LoadBGM (loopAssetName,isResource))
            .StartAsCoroutine((AudioClip[] clips) => {
				foreach(var clip in clips)
				{
					if(clip.name == introAssetName)
					{
						introAudioSource.clip = clip;
					}
					else
					{
						loopAudioSource.clip = clip;
					}
				}
			});
	}
		
	public void SetVolume(float volume)
	{
		introAudioSource.volume = volume;
		loopAudioSource.volume = volume;
	}

	public void IntroPlay()
	{
		introAudioSource.volume = GetBgmVolume();
		introAudioSource.Play ();
	}

	public void LoopPlay(bool interruption = false)
	{
		loopAudioSource.loop = true;
		loopAudioSource.volume = GetBgmVolume ();
        // With interruption true, playback resumes from the position StopAll last saved; otherwise
        // it starts at 0.
        loopAudioSource.time = interruption ? interruptionTime : 0.0f;
		loopAudioSource.Play ();
	}

	public void LoopPlayFadeIn(bool interruption = false)
	{
		loopAudioSource.loop = true;
		loopAudioSource.volume = 0;
        loopAudioSource.time = interruption ? interruptionTime : 0.0f;
		loopAudioSource.Play ();
		StartCoroutine (FadeIn (loopAudioSource));
	}

	/// <summary>
	/// Aを再生後にBを無限ループ再生.
	/// </summary>
	public void PlayABLoop()
	{
		StartCoroutine (PlayABLoopAfterStop ());
	}

	/// <summary>
	/// Clips are copied out before StopAll, because its fade-outs set each clip to null; they are
	/// put back afterwards.
	/// </summary>
	IEnumerator PlayABLoopAfterStop()
	{
		var introClip = introAudioSource.clip;
		var loopClip = loopAudioSource.clip;
		yield return StartCoroutine (StopAll ());
		introAudioSource.clip = introClip;
		loopAudioSource.clip = loopClip;
		loopAudioSource.volume = GetBgmVolume ();
		IntroPlay ();
		// Schedules the loop to start after the intro clip's length in seconds, so it follows the
		// intro without a gap.
		PlayDelayed (introAudioSource.clip.length);
	}

	void PlayDelayed(float time)
	{
		loopAudioSource.loop = true;
		loopAudioSource.PlayDelayed (time);
	}

	public void IntroPlayWithLoad(string assetName , bool isResource = false)
	{
		if (introAudioSource.clip != null && assetName != introAudioSource.clip.name) {
			// Started without waiting; LoadIntro then blocks until the fade-out has cleared the
			// old intro clip.
			StartCoroutine (StopAll ());
		} 

		LoadIntro(assetName, isResource).ToObservable ().StartAsCoroutine ((UniRx.Unit _) => {
			IntroPlay();
		});
	}

	public void IntroStop(string assetName)
	{
		// Only fades when the intro holds a clip whose name differs from assetName.
		if (introAudioSource.clip != null && assetName != introAudioSource.clip.name) {
			StartCoroutine(FadeOut(introAudioSource));
		}
	}

	public void LoopPlayStart()
	{
		//ローカルプレイならやらない.
		if(BGMChecker.IsPlayBGMusic())
		{
			return;
		}

		if(!loopAudioSource.isPlaying)
		{
			LoopPlay (false);
		}
	}

	/// <summary>
	/// Fades out whatever clip the loop source holds; the coroutine finishes when the fade does.
	/// </summary>
	public IEnumerator LoopStop(string assetName)
	{
		if (loopAudioSource.clip != null ) {
			yield return StartCoroutine(FadeOut (loopAudioSource));
		} 
	}

	/// <summary>
	/// Emits once after loading a new loop clip and fading it in from the saved position, or emits
	/// at once if that clip is already loaded.
	/// </summary>
	public IObservable<Unit> PlayInterruptionFadeIn(string assetName , bool isResource = false)
	{
		var isOtherBGM = (loopAudioSource.clip == null || (loopAudioSource.clip != null && assetName != loopAudioSource.clip.name));
			
		if(isOtherBGM)
		{
			return Observable.FromCoroutine(() => LoadLoop (assetName,isResource)).Do(_ => {
				LoopPlayFadeIn(true);
			}).Take(1);
		}
			
		return Observable.ReturnUnit();
	}

	void UnLoadAll()
	{
	}
		

	public IEnumerator StopAll()
	{
		if (introAudioSource.isPlaying || loopAudioSource.isPlaying) {
			// Saved before fading, because FadeOut stops the source and clears its clip.
			interruptionTime = loopAudioSource.time;
			yield return StartCoroutine (StopFadeOut ());
		} 

	}

	IEnumerator StopFadeOut()
	{
		if (introAudioSource.clip != null) {
			yield return StartCoroutine (FadeOut (introAudioSource));
		}

		if (loopAudioSource.clip != null) {
			yield return StartCoroutine (FadeOut (loopAudioSource));
		} 
	}

	/// <summary>
	/// フェードアウト処理.
	/// </summary>
	/// <param name="bgm">Bgm.</param>
	IEnumerator FadeOut(AudioSource bgm)
	{
		if (bgm.volume != GetBgmVolume ()) {
			yield break;
		}

		var spentTime= 0.0f;
		var maxVol = GetBgmVolume();

		while(true)
		{
			//処理中にBGM音量変更されても戻る処理でそれを上書きしてしまうため
			//Fade開始処理は最大音量時だけにする.

			// 音量ダウン.
			spentTime += Time.deltaTime;

			if(spentTime > fadeTime)
			{
				bgm.Stop ();
				// Clearing the clip is what ends the wait loop in LoadIntro.
				bgm.clip = null;
				yield break;
			}

			// Linear ramp: with maxVol 0.9 and 0.4 s spent, volume is 0.9 - 0.9 / (0.8 / 0.4) =
			// 0.45.
			bgm.volume = maxVol - (maxVol / (fadeTime / spentTime));
			yield return null;
		}
	}

	/// <summary>
	/// Runs only when the source starts at volume 0, as LoopPlayFadeIn arranges.
	/// </summary>
	IEnumerator FadeIn(AudioSource bgm)
	{
		if (bgm.volume != 0.0f) {
			yield break;	
		}

		var spentTime= 0.0f;
		var maxVol = GetBgmVolume();

		while(true)
		{
			// 音量アップ.
			spentTime += Time.deltaTime;

			if(spentTime > fadeInTime)
			{
				bgm.volume = maxVol;
				yield break;
			}

			// With maxVol 0.9 and 1.0 s spent, the volume is 0.9 × 0.5 = 0.45; after 2 s it is set
			// exactly to maxVol.
			float setVolume = maxVol * (spentTime / fadeInTime);  

			if(maxVol < setVolume)
			{
				setVolume = maxVol;
			}

			bgm.volume = setVolume;

			yield return null;
		}
	}

	public float GetBgmVolume()
	{
		return ApplicationManager.optionDatas.BGM * BGM_VOLUME_CORRECTION_VALUE;
	}

	public string log()
	{
		// Takes the ninth entry in the dictionary's enumeration order, loads it as the loop clip
		// and starts it if allowed.
		var targetBGM =  this.BGM_Name.ElementAt (8);
		Observable.FromCoroutine(() => this.LoadLoop (targetBGM.Key, targetBGM.Value)).StartAsCoroutine((_) => {
			this.LoopPlayStart();

		});

		return string.Format("[playBgmName]:{0},[IsPlaying]{1}",loopAudioSource.clip != null ? loopAudioSource.clip.name : null,loopAudioSource.isPlaying);
	}
}
