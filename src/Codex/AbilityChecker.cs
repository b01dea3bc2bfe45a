/*
 * A debug panel for choosing one ability at a time and trying it in battle. LoadAllAbility groups
 * the data pool's abilities by element, keeping one ability per series. ChangeElementType and
 * ChangeAbility move the selection indices, then call UpdateCurrentSelectAbility, which preloads
 * the ability's sound effects and gives it to every skill button of a single-player battle. A
 * second set of methods cycles the enemy guardian through a fixed id list, storing the position in
 * PlayerPrefsData.ACGuardianIndex. StartAbilityChecker must run before any selection call so that
 * abilityDic is filled.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Datapool.Staticdata;
using static DATAPOOL;
using DG.Tweening;

using UniRx;
using System.Linq;

namespace Codex
{
	/// <summary>
	/// ability checker.
	/// </summary>
	public class AbilityChecker : MonoBehaviour {
		/// <summary>
		/// Holds a URL and its JSON text; the constructor sets only the URL.
		/// </summary>
		private class AbilityCheckStaticData{
			public string URL;
			public string Json;
			public AbilityCheckStaticData(string url){
				URL = url;
			}
		}

		/// <summary>
		/// Selected element, kept in the range 0..6 by ChangeElementType; it is the key into
		/// abilityDic and the index into abilityIndexArray.
		/// </summary>
		int elementTypeIndex = 0;	
		/// <summary>
		/// Per element, the position of the selected ability in that element's list, so each
		/// element keeps its own selection.
		/// </summary>
		int[] abilityIndexArray;

		/// <summary>
		/// Element number to its abilities; cleared and refilled by LoadAllAbility.
		/// </summary>
		Dictionary<int,List<Datapool.Staticdata.Ability>> abilityDic = new Dictionary<int, List<Datapool.Staticdata.Ability>> ();
		Dictionary<int, string> elementNameDic = new Dictionary<int, string>() ;

		Text elementTypeSelectText;
		Text abilitySelectText;
		Text playerEnemyToggleText;
		Text changeEnemyPrefabText;

		List<GameObject> uiPartsGameObjectList = new List<GameObject> ();

		/// <summary>
		/// Guardian ids that ChangeSelectedEnemyGuardianPrefab cycles through, in this order;
		/// PlayerPrefsData.ACGuardianIndex indexes this array.
		/// </summary>
		static readonly int[] enemyGuardianIndexArray = new int[] {
			104, // キマイラ
			102, // 竜
			1, // シマウマ＆ライオン
		};

		#region AbilityCheckerのアクセスメソッド

		/// <summary>
		/// Finds the checker by its hierarchy path under the Canvas, so it returns null when that
		/// object is absent or inactive.
		/// </summary>
		public static AbilityChecker GetAbilityChecker()
		{
			var obj = GameObject.Find ("Canvas/AbilityChecker");
			if (obj != null)
			{
				return obj.GetComponent<AbilityChecker> ();
			}
			else
			{
				return null;
			}
		}


		public int GetSelectedEnemyGuardianIndex()
		{
			// Expects the stored index to be 0..2; ChangeSelectedEnemyGuardianPrefab keeps it
			// there with a modulo.
			return enemyGuardianIndexArray [PlayerPrefsData.ACGuardianIndex];
		}


		public void ChangeSelectedEnemyGuardianPrefab()
		{
			int index = PlayerPrefsData.ACGuardianIndex + 1;
			// The modulo wraps past the end, e.g. stored 2 becomes 3 % 3 = 0, back to the first
			// guardian.
			index = index % enemyGuardianIndexArray.Length;

			PlayerPrefsData.ACGuardianIndex = index;
			// The label is refreshed before the coroutine that swaps the enemies starts.
			UpdateEnemyGuardianPrefabNameText ();

			UpdateEnemyGuardianPrefab ();
		}


		/// <summary>
		/// ボタンに書かれているテキストを更新する
		/// </summary>
		public void UpdateEnemyGuardianPrefabNameText()
		{
			if (changeEnemyPrefabText != null)
			{
				// EnemyGuardians is keyed by the guardian id as a string.
				string enemyPrefabName = DATAPOOL.ROOT.EnemyGuardians [GetSelectedEnemyGuardianIndex ().ToString ()].prefab;
				changeEnemyPrefabText.text = enemyPrefabName;
			}
		}

		public void UpdateEnemyGuardianPrefab()
		{
			// Without a 3D controller there are no enemies to replace, so nothing is started.
			if (BattlePlayer.Instance.Controller3D != null)
			{
				StartCoroutine (BattlePlayer.Instance.Controller3D.ChangeEnemysForAbilityCheck (GetSelectedEnemyGuardianIndex ()));
			}
		}
		#endregion


		#region ボタンのアクティブ

		public void SetActiveAbilityChecker(bool isVisible){
			foreach (var g in uiPartsGameObjectList) {
				g.SetActive (isVisible);
			}
		}

		void Start () {


		}

		/// <summary>
		/// Starts the ability checker.
		/// </summary>
		/// <returns>The ability checker.</returns>
		public IEnumerator StartAbilityChecker(){

			// UpdateAbilityDataPool below runs LoadAllAbility again, and the UI is shown only
			// after that coroutine finishes.
			LoadAllAbility (); // ability読み込み

			yield return StartCoroutine(UpdateAbilityDataPool ());

			SetActiveAbilityChecker (true);
		}

		/// <summary>
		/// Reloads the JS.
		/// </summary>
		public void ReloadJSON ()
		{
			StartCoroutine(UpdateAbilityDataPool ());
		}

		/// <summary>
		/// Rebuilds the ability groups, hides the SRDebug panel, then yields one frame.
		/// </summary>
		IEnumerator UpdateAbilityDataPool(){

			LoadAllAbility ();
			SRDebug.Instance.HideDebugPanel ();
			yield return null;

		}

		/// <summary>
		/// Parses a JSON object whose keys are strings into a dictionary of T.
		/// </summary>
		Dictionary<string,T> DeserializeJson<T>(string json)
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string,T>> (json);
		}



		public void Prompt()
		{
		}



		#endregion


		/// <summary>
		/// 現在の選択中のアビリティを更新する
		/// </summary>
		void UpdateCurrentSelectAbility(){

			// Without element names there is nothing to display, so nothing is updated.
			if (elementNameDic.Count == 0)
			{
				return;
			}

			if (elementTypeSelectText != null)
			{
				elementTypeSelectText.text = elementNameDic [elementTypeIndex];
			}

			var ability = GetCurrentSelectAbility ();
			if (ability != null)
			{
				// Sound ids from the ability's invoke and hit effects; an effect id that finds no
				// Effect adds no sound.
				List<int> seIDList = new List<int> ();

				Effect invokeEffect = DatapoolFinderEx.findById<Effect,int>(ROOT.Effect, ability.invokefx_id);
				Effect hitEffect = DatapoolFinderEx.findById<Effect,int>(ROOT.Effect, ability.hitfx_id);
				if (invokeEffect != null)
				{
					seIDList.Add (invokeEffect.se_id);
				}

				if (hitEffect != null)
				{
					seIDList.Add (hitEffect.se_id);
				}

				// Loads all collected sounds at once; the subscription is tied to this GameObject
				// and ends when it is destroyed.
				Observable.WhenAll (
					seIDList.Select (seId => SingletonBase<SePlayer>.Instance.LoadAsync (seId, true))
				)
					.Subscribe ()
					.AddTo (this.gameObject);
			}
				
			if (abilitySelectText != null)
			{
				// Label format is "index.name" then the ID on a new line, e.g. index 3 gives
				// "3.<name>\n<ID>".
				abilitySelectText.text = abilityIndexArray [elementTypeIndex] + "." + ability.name + "\n" + ability.ID;
			}

			// The as-cast gives null for any other BattlePlayer type, so only a single-player
			// battle receives the ability.
			SingleBattlePlayer battlePlayer = BattlePlayer.Instance as SingleBattlePlayer;
			if (battlePlayer != null)
			{
				if (battlePlayer.Controller2D.ButtonLayer != null)
				{
					// Every skill button gets the same ability, both on the battle side and on the
					// button's own controller.
					for (int i = 0; i < battlePlayer.Controller2D.ButtonLayer.GetSkillButtonNum (); i++) {
						battlePlayer.ChangeAbilityFordebug (i, ability.ID);

						SkillButtonController skillbuttonController = battlePlayer.Controller2D.ButtonLayer.GetSkillButtonController(i);
						if (skillbuttonController != null)
						{
							skillbuttonController.ChangeCurrentAbilityForDebug(ability);
						}
					}
				}
			}
		}
		/// <summary>
		/// 現在の選択中のアビリティを返す
		/// </summary>
		/// <returns>The current select ability.</returns>
		Ability GetCurrentSelectAbility(){
			// Throws if the element has no list or if the stored index is outside that list.
			return this.abilityDic [elementTypeIndex] [abilityIndexArray [elementTypeIndex]];
		}


		/// <summary>
		/// ゲームオブジェクトがなければnullを返す。
		/// あったらそのUITextComponentを返す
		/// </summary>
		/// <returns>The text component.</returns>
		/// <param name="name">Name.</param>
		Text GetTextComponent(string name){
			// Logs the name and returns null when the child or its Text component is missing.
			Transform child = this.gameObject.transform.FindChild (name);
			if (child != null) {
				Text text = child.gameObject.GetComponent<Text> ();
				if (text != null) {
					return text;
				}
			}
			CodexUtil.ELog (name + " notFound.");
			return null;
			
		}

		/// <summary>
		/// 指定した属性のアビリティリストを返す
		/// </summary>
		/// <returns>The ability list.</returns>
		/// <param name="element">Element.</param>
		List<Ability> GetAbilityList(int element){
			// Creates and registers an empty list the first time an element is seen, so callers
			// can always add to the result.
			if (this.abilityDic.ContainsKey (element)) {
				return this.abilityDic [element];
			} else {
				var abilityList = new List<Ability> ();
				this.abilityDic.Add (element, abilityList);
				return abilityList;
			}
		}

		/// <summary>
		/// 属性の種類を変更する
		/// </summary>
		public void ChangeElementType(bool isIndexPlus){
			// Wraps at both ends: 6 plus one gives 0, and 0 minus one gives 6.
			this.elementTypeIndex += isIndexPlus ? 1 : -1;
			if (this.elementTypeIndex > 6) {
				this.elementTypeIndex = 0;
			} else if (this.elementTypeIndex < 0) {
				this.elementTypeIndex = 6;
			}

			if (elementTypeSelectText != null)
			{
				// Element 6 has a dark grey panel, so its text is white; every other element uses
				// black text.
				Color elementTextColor = elementTypeIndex == 6 ? Color.white : Color.black;
				Color elementPanelColor = GetElementColor (elementTypeIndex);

				elementTypeSelectText.color = elementTextColor;
				elementTypeSelectText.gameObject.transform.parent.GetComponent<Image> ().color = elementPanelColor;
			}

			UpdateCurrentSelectAbility ();
		}

		/// <summary>
		/// アビリティを変更する
		/// </summary>
		public void ChangeAbility(bool isIndexPlus){
			
			// Wraps inside the current element's list, e.g. with 5 abilities, index 4 plus one
			// gives 0 and index 0 minus one gives 4.
			this.abilityIndexArray [elementTypeIndex] += isIndexPlus ? 1 : -1;
			if (this.abilityIndexArray [elementTypeIndex] >= this.abilityDic [elementTypeIndex].Count) {
				this.abilityIndexArray [elementTypeIndex] = 0;
			} else if(this.abilityIndexArray [elementTypeIndex] < 0) {
				this.abilityIndexArray [elementTypeIndex] = this.abilityDic [elementTypeIndex].Count - 1;
			}

			UpdateCurrentSelectAbility ();
		}




		/// <summary>
		/// アビリティリソースをキャッシュする
		/// </summary>
		/// <param name="abilityId">Ability identifier.</param>
		public void CacheAbilityResource(int abilityId){

			// load effect files.
			BattleResourceCache.Instance().CacheAbilityEffect(new int[]{abilityId}, false);
		}

		/// <summary>
		/// すべてのアビリティを読み込んで用意する
		/// </summary>
		void LoadAllAbility(){
			// Clearing first means a reload rebuilds the groups instead of appending duplicates.
			abilityDic.Clear ();

			var serisIdList = new List<int>();


			foreach (var id in DATAPOOL.ROOT.Abilities.Keys) {
				var Ability = DATAPOOL.ROOT.Abilities[id];

				// series が0のものは除く
				if (Ability.series == 0) {
					continue;
				}

				// デバフ確率を100にする
				int i;
				// Sets every debuff rate to 100 on the data pool entry itself; this runs before
				// the series check, so abilities skipped below are changed too.
				for (i = 0; i < Ability.debuf_rate.Length; i++) {
					Ability.debuf_rate [i] = 100;
				}

				// series_idが被るものは弾く
				if (serisIdList.Contains (Ability.series)) {
					continue;
				}

				serisIdList.Add (Ability.series);

				var abilityList = GetAbilityList (Ability.element);
				abilityList.Add (Ability);
			}
		}

		/// <summary>
		/// プレイヤーか敵のゆびき攻撃かを切り替えるためのボタン用
		/// </summary>
		public void TogglePlayerOrEnemy()
		{
			// The label text itself is the state; IsPlayerAttack reads it back.
			if (playerEnemyToggleText.text.Equals("Player"))
			{
				playerEnemyToggleText.text = "Enemy";
			}
			else
			{
				playerEnemyToggleText.text = "Player";
			}
		}

		public bool IsPlayerAttack()
		{
			return playerEnemyToggleText.text.Equals ("Player") ? true : false;
		}


		/// <summary>
		/// アビリティの属性に応じてパネルの色を変える
		/// </summary>
		Color GetElementColor(int element)
		{
			// Values outside 0..6 keep this white default.
			Color elementColor = Color.white;
			switch (element) {
			case 0:
				elementColor = Color.white;
				break;
			case 1:
				elementColor = Color.red;
				break;
			case 2:
				elementColor = Color.cyan;
				break;
			case 3:
				elementColor = Color.green;
				break;
			case 4:
				elementColor = Color.gray;
				break;
			case 5:
				elementColor = Color.yellow;
				break;
			case 6:
				elementColor = new Color (0.25f, 0.25f, 0.25f);
				break;
			}
			return elementColor;
		}
	}
}
