/*
 * Shows one home-screen character, picked at random from those whose time window is open, and
 * cycles through its dialogue lines. Initialize must run first: it groups the period-valid entries
 * by character, loads the face sprite sheets and the body sprite and material, and sets
 * isInitialized, which Start polls before the first UpdateView. Each UpdateView picks the next
 * unused line and restarts MessageUpdate, which types the line out, holds it for init_time seconds
 * and then calls UpdateView again, so the lines repeat in a loop.
 */
using Datapool.Staticdata;
using Extension;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Codex
{
	public class HomeCharacterController : MonoBehaviour,ISpriteUser
	{
		[SerializeField]
		private Image Character;
		[SerializeField]
		private Image FaceDiff;
		[SerializeField]
		private Text Name;
		[SerializeField]
		private Text Message;
		[SerializeField]
		private int characterID = 101;
		/// <summary>
		/// IDs of lines already shown for the current character; GetPattern adds to this list and
		/// clears it once every line has been used.
		/// </summary>
		[SerializeField]
		private List<int> usePatternID;

		[SerializeField]
		private float init_time = 3f;

		private Dictionary<int, Homecharacter[]> patternListDic;
		public bool IsTalkOK;
		private bool isInitialized = false;
		private Coroutine coroutine;
		[SerializeField]
		private float time;
		private bool onclick;

		public IEnumerator Initialize()
		{
			Character.enabled = FaceDiff.enabled = false;
			patternListDic = DATAPOOL.ROOT.Homecharacter.Select(x=> x.Value).Where(x=> PeriodCheck(x.tm_id)).GroupBy((Homecharacter x) => x.character).ToDictionary(t => t.Key, t => t.ToArray());
			// The int overload of RandomRange excludes its upper bound, so with 3 characters the
			// index is 0, 1 or 2; an empty dictionary yields 0 through ElementAtOrDefault.
			characterID = patternListDic.Keys.ElementAtOrDefault(UnityEngine.Random.RandomRange(0, patternListDic.Keys.Count));

			// Face sheets are loaded for every eligible character, not only the chosen one.
			var loadList = patternListDic.Keys.Distinct().Select(id => string.Format("c_{0}", id));
			foreach (var tpsName in loadList)
			{
				yield return SpriteLoader.LoadSpriteSheet("SpriteSheet/CharacterFaceDiff/" + tpsName + "/" + tpsName, this)
					.StartAsCoroutine();
			}

			var sp = AssetLoader.loadSprite("IMG/Character/" + characterID + "/chara" + characterID).ToYieldInstruction();
			yield return sp;
			Character.sprite = sp.Result;
			sp.Dispose();
			var mat = AssetLoader.loadMaterial("IMG/Character/" + characterID + "/chara" + characterID).ToYieldInstruction();
			yield return mat;
			Character.material = mat.Result;
			mat.Dispose();

			// The body image is shown and Start released only when both loads succeeded; otherwise
			// Start keeps waiting.
			if (!sp.HasError && !mat.HasError)
			{
				Character.enabled = true;
				this.isInitialized = true;
			}
		}

		private IEnumerator Start()
		{
			while (!this.isInitialized)
			{
				yield return null;
			}
			this.UpdateView();
		}

		private Homecharacter GetPattern()
		{
			Homecharacter pattern = null;
			var patternList = patternListDic[characterID].Where(x => !usePatternID.Any(id => id == x.ID)).ToArray();
			pattern = patternList.FirstOrDefault();
			if (patternList.Length == 0)
			{
				usePatternID.Clear();
				pattern = patternListDic[characterID].FirstOrDefault();
			}
			if (pattern != null)
			{
				usePatternID.Add(pattern.ID);
			}
			return pattern;
		}

		public void UpdateView(bool onClick = false)
		{
			var pattern = GetPattern();
			if (pattern == null)
			{
				CodexUtil.ELog(string.Format("pattern is null [usedID]:{0},[characterID]:{1},[patternList.Length]:{2}", usePatternID.ToResult(), characterID, patternListDic[characterID].Length));
				return;
			}

			if (pattern.face_diff != 0)
			{
				var tpsName = "chara" + characterID + "_" + pattern.face_diff.ToString();
				FaceDiff.sprite = SpriteLoader.loadSprite(tpsName);
				FaceDiff.material = SpriteLoader.MaskMat(tpsName);
				FaceDiff.enabled = true;
			}
			else
			{
				FaceDiff.enabled = false;
			}

			Name.text = pattern.name;
			// Stopping the previous run keeps a single typing loop alive; otherwise repeated calls
			// would start overlapping loops writing into Message.
			if (coroutine != null)
			{
				StopCoroutine(coroutine);
				coroutine = null;
			}
			coroutine = this.StartCoroutine(MessageUpdate(pattern, onClick));
		}

		private IEnumerator MessageUpdate(Homecharacter data,bool onClick = false)
		{
			// Typing waits until another component sets IsTalkOK.
			while (!IsTalkOK)
			{
				yield return null;
			}
			if (ApplicationManager.IsJpApp)
			{
				if (data.voice != 0)
				{
					// Voice plays only for clicked lines in the JP build; the automatic repeats
					// are silent.
					if (onClick)
					{
						var voice = DATAPOOL.ROOT.Adv_voice.findById(data.voice);
						yield return StartCoroutine(VoicePlayer.Instance.PreLoadAdv(voice.name));
						VoicePlayer.Instance.PlayAdv(data.voice);
					}
				}
			}

			Message.text = string.Empty;
			foreach (var word in data.message.ToCharArray())
			{
				Message.text += word;
				// Delay per character is (4 - TextSpeed) * 2 / 100 seconds: TextSpeed 1 gives 0.06
				// s, TextSpeed 4 gives no wait.
				yield return new WaitForSeconds(((4f - ApplicationManager.optionDatas.TextSpeed) * 2f) / 100f);
			}
			Message.text = data.message;

			time = init_time;
			while (time > 0)
			{
				time -= Time.deltaTime;
				yield return null;
			}

			this.UpdateView(false);
		}

		private bool PeriodCheck(int tmID)
		{
			int check = 0;
			// An ID of 0 means no time limit; otherwise only a CheckEvent result of -1 excludes
			// the entry.
			if (tmID != 0)
			{
				check = TimeUtils.CheckEvent(DATAPOOL.ROOT.Timemanagement.findById(tmID));
			}

			return (check != -1);
		}

		private void OnDestroy()
		{
			Character.sprite = null;
			Character.material = null;
			Character = null;
		}
	}
}
