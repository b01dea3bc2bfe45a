/*
 * Shows a detail dialog for one guardian: its stats, active buffs and abilities. SetSelectGuardian
 * must be called before the screen initializes, because BeforeInitializeScreen reads _GuardianData
 * to load the icon sprite sheet. It then fills the profile, sizes the HP bar against minhp and
 * builds the ability list. Buff icons load asynchronously, so they can appear after the rest of
 * the profile. Clicking anywhere on the dialog, or on the close button, closes it.
 */
using Datapool.Staticdata;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using DG.Tweening;

namespace Codex
{
	public class GuardianDetailController : ScreenBase
	{
		private Player_guardian _GuardianData;

		[SerializeField]
		private Button closeButton;

		[SerializeField]
		private Text _GuardianName;

		[SerializeField]
		private Image _GuardianIcon;

		[SerializeField]
		private Image _Element;

		[SerializeField]
		private Text _Type;

		[SerializeField]
		private Text _GuardianLv;

		[SerializeField]
		private Text _GuardianMaxLv;

		[SerializeField]
		private GameObject _BuffLayer;

		private float _NowHp;

		[SerializeField]
		private Text _GuardianHp;

		[SerializeField]
		private Text _GuardianMaxHp;

		[SerializeField]
		private Image _HpBar;

		[SerializeField]
		private Text _Attack;

		[SerializeField]
		private Text _Defence;

		[SerializeField]
		private Text _mAttack;

		[SerializeField]
		private Text _mDefence;

		[SerializeField]
		private Text _Luck;

		[SerializeField]
		private GameObject _AbilityContents;

		[SerializeField]
		private GameObject _resAbilityCell;

		private List<int> _BuffId = new List<int>();

		/// <summary>
		/// An Hp of -1 means none was given and shows full HP, taken as minhp. A null buffids keeps
		/// the current list, which starts empty.
		/// </summary>
		public void SetSelectGuardian(Player_guardian guardian, float Hp = -1, List<int> buffids = null)
		{
			_GuardianData = guardian;
			if (Hp == -1)
			{
				_NowHp = _GuardianData.minhp;
			}
			else
			{
				_NowHp = Hp;
			}
			if (buffids != null)
			{
				_BuffId = buffids;
			}
		}

		protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
		{
			// The sheet is loaded first so that SetProfile can take the guardian's sprites from
			// it.
			yield return SpriteLoader.LoadSpriteSheet(_GuardianData.TpsheetIcon(), this).StartAsCoroutine();
			SetProfile();
			CodexUtil.SetBarLength(_HpBar, _NowHp, _GuardianData.minhp);
			CreateAbilityView();
		}

		public override IEnumerator InitialRequestData()
		{
			yield break;
		}

		void SetProfile()
		{
			if (_GuardianData == null)
			{
				CodexUtil.ELog("GuardianDataがNULL");
				return;
			}
			_GuardianName.text = _GuardianData.name;
			_GuardianIcon.sprite = _GuardianData.Sprite();
			_Element.sprite = _GuardianData.elementSprite();
			_GuardianMaxLv.text = _GuardianData.levelcap.ToString();
			_GuardianLv.text = _GuardianData.levelcap.ToString();
			_GuardianMaxHp.text = _GuardianData.minhp.ToString();
			_GuardianHp.text = _NowHp.ToString();

			// Each buff ID other than ABILITY_HATE is looked up as an Ability and gets its own
			// prefab instance under _BuffLayer. The load subscription is disposed together with
			// this dialog's object.
			if (_BuffId.Count != 0)
			{
				foreach (var i in _BuffId)
				{
					if (i == BuffIconController.ABILITY_HATE)
					{
						continue;
					}
					// abi is declared inside the loop, so each load callback captures its own
					// ability.
					global::Datapool.Staticdata.Ability abi = DatapoolFinderEx.findById<global::Datapool.Staticdata.Ability, int>(DATAPOOL.ROOT.Ability, i);
					AssetLoader.fromAB<GameObject>("Screen/GuardianDetail/DetailBuffIcon.prefab").Subscribe(delegate (GameObject icon)
					{
						var detailBuff = icon.gameObject.GetComponent<DetailBuffIconController>();
						detailBuff.enabled = true;
						detailBuff.SetPlayerBuff(abi);
						detailBuff.isPlayer = true;
						_BuffLayer.gameObject.Add(detailBuff.gameObject);
						icon.SetActive(true);
					}).AddTo(base.gameObject);
				}
			}

			_Type.text = "神族";

			_Attack.text = _GuardianData.minatk.ToString();
			_Defence.text = _GuardianData.mindef.ToString();
			_mAttack.text = _GuardianData.minmagatk.ToString();
			_mDefence.text = _GuardianData.minmagdef.ToString();
			_Luck.text = _GuardianData.minluck.ToString();
			_Luck.color = new Color(1, 0.7f, 0.9f, 1);
		}

		void CreateAbilityView()
		{
			var Ability = new List<global::Datapool.Staticdata.Ability>();

			// Reads ability IDs from index 1 onward and skips zero entries; each ID is used as a
			// string key into the Ability table.
			for (int i = 1; i < _GuardianData.ability.Length; i++)
			{
				if (_GuardianData.ability[i] != 0)
				{
					Ability.Add(DATAPOOL.ROOT.Ability[_GuardianData.ability[i].ToString()]);
				}
			}

			// Non-passive abilities sort by MP cost, then ID. For example, (cost, ID) pairs
			// (3,10), (1,20), (1,5) come out as (1,5), (1,20), (3,10).
			List<global::Datapool.Staticdata.Ability> normalstyle = (from x in Ability
																	 where x.is_passive == 0
																	 orderby x.consume_mp, x.ID
																	 select x).ToList<global::Datapool.Staticdata.Ability>();

			for (int i = 0; i < normalstyle.Count; i++)
			{
				var abi = _AbilityContents.Add(_resAbilityCell).GetComponent<AbilityDetailController>();
				abi.Create(normalstyle[i]);
			}

			// The sorted rows are followed by the SP ability and then the passive list, each added
			// under _AbilityContents from _resAbilityCell.
			global::Datapool.Staticdata.Ability mainstyle = _GuardianData.SPAbility();
			var sp = _AbilityContents.Add(_resAbilityCell).GetComponent<AbilityDetailController>();
			sp.Create(mainstyle);

			foreach (var passive in _GuardianData.PassiveAbilityList())
			{
				var passiveabi = _AbilityContents.Add(_resAbilityCell).GetComponent<AbilityDetailController>();
				passiveabi.Create(passive);
			}
		}

		protected override void InitializeScreen()
		{
			// A click trigger on the dialog root and the close button both close the dialog; both
			// subscriptions end with this object.
			var closetrigger = gameObject.AddComponent<UniRx.Triggers.ObservablePointerClickTrigger>();
			closetrigger.OnPointerClickAsObservable().Subscribe(_ =>
			{
				SingletonBase<ScreenManager>.Instance.CloseDialog(false);
			}).AddTo(gameObject);
			closeButton.OnClickAsObservable().Subscribe(_ =>
			{
				SingletonBase<ScreenManager>.Instance.CloseDialog(false);
			}).AddTo(gameObject);
		}

	}
}
