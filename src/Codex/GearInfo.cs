/*
 * Wraps one piece of gear for display, built either from the player's own gear_t or from a gear
 * record held by a guardian. Both constructors load the Gear_main entry, make MainSlot and SubSlot
 * objects, and then compute TotalRank from their ranks. IsLockRP carries the lock state, and
 * SetGearT replaces gt after a server update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Datapool.Staticdata;
using CONSTPARAM;
using Datapool;
using UniRx;
using UnityEngine;

namespace Codex
{
	public class GearInfo
	{
		public BoolReactiveProperty IsLockRP = new BoolReactiveProperty ();

		public GearInheritanceData MaterialGear;
		public int SelectSlotIndex;

		public GearInfo (gear_t g)
		{
			gt = g;
			gdUid =  gt.gd_uid;
			uid = gt.uid;
			uniqueId = gt.unique_id;
			Rare = gt.rare;

			IsLockRP.Value = gt != null && gt.lock_flg == 1;

			if (gt != null)
			{
				gearMain = DatapoolFinderEx.findById<Gear_main,int> (DATAPOOL.ROOT.Gear_main, gt.gear_id);
				gearMainProcs = new List<MainSlot> ();
				foreach (var mainslot in gt.mainslot)
				{
					gearMainProcs.Add (new MainSlot (mainslot, gt.gear_id));
				}

				// Sub slots are built from Rare and the series. TotalRank is computed last because
				// it reads both slot lists.
				gearSubProc = gt.subslot.CreateSubSlotData (Rare, gearMain.series);
				TotalRank = CalcGearTotalRank ();
			}
		}

		public GearInfo (guardian_gear_t g,string g_uid,string u_id)
		{
			gdt = g;
			gdUid = g_uid;
			uid = u_id;
			uniqueId = gdt.U;
			Rare = gdt.R;
			// The owned gear_t with the same unique id supplies the lock state; when none is
			// found, gt stays null and the gear shows as unlocked.
			gt = DATAPOOL.ROOT.gear.FirstOrDefault (geart => geart.unique_id == gdt.U);

			IsLockRP.Value = gt != null && gt.lock_flg == 1;

			if (gdt != null)
			{
				gearMain = DatapoolFinderEx.findById<Gear_main,int> (DATAPOOL.ROOT.Gear_main, gdt.G);
				gearMainProcs = new List<MainSlot> ();
				foreach (var mainslot in gdt.M)
				{
					gearMainProcs.Add (new MainSlot (mainslot, gdt.G));
				}

				gearSubProc = gdt.S.CreateSubSlotData (Rare, gearMain.series);
				TotalRank = CalcGearTotalRank ();
			}
		}

		public gear_t gt { get; private set; }

		public guardian_gear_t gdt { get; private set; }

		public Gear_main gearMain { get; private set; }

		public List<MainSlot> gearMainProcs { get; private set; }

		/// <summary>
		/// First main slot, or null when the gear has none.
		/// </summary>
		public MainSlot gearMainProc {
			get {
				return gearMainProcs.FirstOrDefault ();
			}
		}

		public List<SubSlot> gearSubProc { get; private set; }

		public string uid { get; private set; }

		public string uniqueId { get; private set; }

		public int Id { get; private set; }

		public string gdUid { get; private set; }

		public int Rare { get; private set; }

		public ENUM_gear_rank TotalRank { get; private set; }

		public string TotalRankText {
			get { 
				return this.TotalRank.RankText ();
			}
		}

		public int PartsType {
			get{ return gearMain.body_region; }
		}

		public int SeriesType {
			get { return gearMain.series; }
		}

		public string Name {
			get { return gearMain.name; }
		}

		public int OpenSlotNum {
			get { return Rare; }
		}

		public int EmptySlotNum {
			// Rare counts the open slots, so with Rare 3 and one filled slot this is 2.
			get { return Rare - FillSlotNum; }
		}

		public int FillSlotNum {
			get { return gearSubProc.Count (g => g.SlotState () == SLOT_STATE.FILL); }
		}

		public int Stamp {
			get{ return gt.stamp; }
		}

		public bool isNull {
			get { return gt == null && gdt == null; }
		}

		public bool isHelper {
			// Gear whose uid differs from the logged-in user's uid counts as a helper's.
			get { return uid == DATAPOOL.ROOT.userdata.uid ? false : true; }
		}

		public bool isEquip {
			get { return !string.IsNullOrEmpty (gdUid); }
		}

		public int Equip {
			get { return isEquip ? 0 : 1; }
		}

		public bool isLock { get { return IsLockRP.Value; } }

		public bool isRarityOver{ get{ return Rare >= 2; } }

		public UnityEngine.Sprite thumbnail {
			get { return gearMain.thumbnail (); }
		}

		public UnityEngine.Sprite typeIcon {
			get { return gearMain.typeIcon (); }
		}

		public Player_guardian EquipGuardian ()
		{
			// Only a null gdUid returns early; an empty one is searched for like any other id.
			if (gdUid == null)
				return null;

			var guardian = DATAPOOL.ROOT.HaveGuardians ().FirstOrDefault (g => g.uniqueId == gdUid);

			return guardian == null ? null : guardian.sd;
		}

		/// <summary>
		/// The detail dialog also calls this with the server's reply, so the lock state follows the
		/// returned record.
		/// </summary>
		public void SetGearT(gear_t geart)
		{
			gt = geart;
			IsLockRP.Value = gt != null && gt.lock_flg == 1;
		}

		private ENUM_gear_rank CalcGearTotalRank ()
		{
			var totalpoint = 0;
			var rank = ENUM_gear_rank.NONE;

			// Only graded sub slots add to the total, each by its rank's enum value.
			var subRank = from x in gearSubProc
						  where x.SlotRank () != ENUM_gear_rank.NONE
				          select x;

			foreach (var sub in subRank)
			{
				totalpoint += (int)sub.SlotRank ();
			}

			// The main slot's rank then shifts the total. For example, sub ranks summing to 40
			// with main rank A give 30.
			switch (gearMainProc.SlotRank ())
			{
				case ENUM_gear_rank.E:
					totalpoint += -25;
					break;
				
				case ENUM_gear_rank.D:
					totalpoint += -25;
					break;
				
				case ENUM_gear_rank.C:
					totalpoint += -25;
					break;
				
				case ENUM_gear_rank.B:
					totalpoint += -17;
					break;
				
				case ENUM_gear_rank.A:
					totalpoint += -10;
					break;

				case ENUM_gear_rank.S:
					totalpoint += -2;
					break;

				case ENUM_gear_rank.Splus:
					totalpoint += 5;
					break;

				default:
					break;
			}

			// Point thresholds and ranks are both sorted by enum value, so band i maps to rank
			// i+1.
			var evarr = ((ENUM_gear_rank_point[])System.Enum.GetValues (typeof(ENUM_gear_rank_point))).Cast<ENUM_gear_rank_point> ().OrderBy (x => (int)x).ToArray ();
			var rankarr = ((ENUM_gear_rank[])System.Enum.GetValues (typeof(ENUM_gear_rank))).Cast<ENUM_gear_rank> ().OrderBy (x => (int)x).ToArray ();

			// A total in [evarr[i], evarr[i+1]) picks rankarr[i+1], reaching the last band picks
			// its rank, and a total below every band falls back to rankarr[1].
			for (int i = 0; i < evarr.Length; i++)
			{
				if (i == evarr.Length - 1)
				{
					rank = (int)evarr[i] <= totalpoint ? rankarr.ElementAt (i + 1) : rankarr.ElementAt (1);
					break;
				}

				if ((int)evarr[i] <= totalpoint && (int)evarr[i + 1] > totalpoint)
				{
					rank = rankarr.ElementAt (i + 1);
					break;
				}
			}

			// A result whose enum value is 0 is shown as E.
			if ((int)rank == 0)
			{
				return ENUM_gear_rank.E;
			}

			if (rank == ENUM_gear_rank.NONE)
			{
				CodexUtil.ELog (string.Format ("[uniqueId]:{0},CalcGearTotalRank:: rank table no hit ", this.uniqueId));
			}

			return rank;
		}

	}
}
