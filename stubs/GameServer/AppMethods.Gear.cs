// Stand-in for the game server: the gear job's app methods (equip and unequip on a guardian, lock,
// sale, inheritance of a sub slot). Each works on the player's gear and guardians with the Gear_main
// table and answers the changed gear and guardians as the client merges them.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class AppMethods
    {
        /// <summary>Sub slots a gear has at most (open ones: its rare).</summary>
        private const int SubSlotCount = 3;

        private void AddGearMethods()
        {
            table["guardian/setgear"] = SetGear;
            table["guardian/withoutgear"] = WithoutGear;
            table["gear/lockflg"] = GearLockFlg;
            table["gear/sale"] = GearSale;
            table["gear/implant"] = GearImplant;
        }

        private JObject OwnGear(string uniqueId) =>
            ((JArray)(state.Player["gear"] ?? new JArray())).OfType<JObject>().FirstOrDefault(g => (string)g["unique_id"] == uniqueId)
            ?? throw RpcError.BadParams();

        private JObject OwnGuardian(string uniqueId) =>
            ((JArray)(state.Player["guardian"] ?? new JArray())).OfType<JObject>().FirstOrDefault(g => (string)g["unique_id"] == uniqueId)
            ?? throw RpcError.BadParams();

        private JObject GearRow(int gearId) => state.Row("Gear_main", gearId) ?? throw RpcError.BadParams();

        private int Region(int gearId) => (int)GearRow(gearId)["body_region"];

        /// <summary>
        /// Whether the guardian's slot for a body region is open, as the detail page shows it: head,
        /// body and arm open with player skill 12 at step 1, 2 and 3; leg and other once the
        /// guardian's reincarnations reach its gear_equip_reincarnation[0] and [1]; the neck never.
        /// </summary>
        private bool SlotOpen(JObject guardian, int region)
        {
            var skillStep = new Dictionary<int, int> { [1] = 1, [3] = 2, [4] = 3 };
            if (skillStep.TryGetValue(region, out int step))
            {
                var learned = (state.Player["playerskill"]?["step"] ?? new JArray()).FirstOrDefault(s => (int)s["sid"] == 12);
                return learned != null && (int)learned["step"] >= step;
            }
            if (region != 5 && region != 6) return false;
            var row = state.Row("Player_guardian", (int)guardian["guardian_id"]);
            return row != null && (int)guardian["reincarnation"] >= (int)row["gear_equip_reincarnation"][region - 5];
        }

        /// <summary>A gear as a guardian carries it (U, G, R, M, S).</summary>
        private static JObject Worn(JObject gear) => new JObject
        {
            ["U"] = gear["unique_id"], ["G"] = gear["gear_id"], ["R"] = gear["rare"],
            ["M"] = gear["mainslot"].DeepClone(), ["S"] = gear["subslot"].DeepClone(),
        };

        private static JArray Gears(JObject guardian) => (JArray)(guardian["gears"] ??= new JArray());

        /// <summary>Takes the gear off whichever guardian wears it; answers that guardian, or null.</summary>
        private JObject TakeOff(JObject gear)
        {
            string wearer = (string)gear["gd_uid"];
            gear["gd_uid"] = "";
            if (string.IsNullOrEmpty(wearer)) return null;
            var guardian = OwnGuardian(wearer);
            foreach (var worn in Gears(guardian).Where(w => (string)w["U"] == (string)gear["unique_id"]).ToList()) worn.Remove();
            return guardian;
        }

        private static JObject Changes(IEnumerable<JObject> gears, IEnumerable<JObject> guardians) => new JObject
        {
            ["gear_change"] = new JArray(gears.Distinct().Select(g => g.DeepClone())),
            ["guardian_change"] = new JArray(guardians.Where(g => g != null).Distinct().Select(g => g.DeepClone())),
        };

        /// <summary>
        /// params: [guardian unique_id, gear unique_id]. The gear goes to the slot of its body region
        /// (which must be open); the gear worn there comes off, and a gear worn by another guardian
        /// leaves that guardian. A gear the guardian already wears is refused.
        /// </summary>
        private JObject SetGear(RpcParams p)
        {
            var guardian = OwnGuardian(p.Str(0));
            var gear = OwnGear(p.Str(1));
            int region = Region((int)gear["gear_id"]);
            if ((string)gear["gd_uid"] == (string)guardian["unique_id"] || !SlotOpen(guardian, region)) throw RpcError.BadParams();
            var gears = new List<JObject> { gear };
            var guardians = new List<JObject> { TakeOff(gear), guardian };
            foreach (var worn in Gears(guardian).Where(w => Region((int)w["G"]) == region).ToList())
            {
                var old = OwnGear((string)worn["U"]);
                TakeOff(old);
                gears.Add(old);
            }
            gear["gd_uid"] = guardian["unique_id"];
            Gears(guardian).Add(Worn(gear));
            return Changes(gears, guardians);
        }

        /// <summary>params: [guardian unique_id, body region 1-6]. The gear worn in that slot comes off; an empty slot is refused.</summary>
        private JObject WithoutGear(RpcParams p)
        {
            var guardian = OwnGuardian(p.Str(0));
            int region = p.Int(1);
            var worn = Gears(guardian).FirstOrDefault(w => Region((int)w["G"]) == region) ?? throw RpcError.BadParams();
            var gear = OwnGear((string)worn["U"]);
            TakeOff(gear);
            return Changes(new[] { gear }, new[] { guardian });
        }

        /// <summary>params: [gear unique_id, flag 0/1].</summary>
        private JObject GearLockFlg(RpcParams p)
        {
            var gear = OwnGear(p.Str(0));
            int flag = p.Int(1);
            if (flag != 0 && flag != 1) throw RpcError.BadParams();
            gear["lock_flg"] = flag;
            return new JObject { ["gear_change"] = new JArray(gear.DeepClone()) };
        }

        /// <summary>
        /// params: the gear unique_ids. Each must be the player's, unlocked and worn by no guardian
        /// (else nothing is sold). A gear pays Gear_main.stone_exc_pt[rare - 1] of the exchange stone
        /// (the first Magicstone with is_exchange 1).
        /// </summary>
        private JObject GearSale(RpcParams p)
        {
            var ids = p.Strings().ToList();
            if (ids.Count == 0 || ids.Distinct().Count() != ids.Count) throw RpcError.BadParams();
            var sold = ids.Select(OwnGear).ToList();
            if (sold.Any(g => (int)g["lock_flg"] == 1 || !string.IsNullOrEmpty((string)g["gd_uid"]))) throw RpcError.BadParams();
            var stone = state.Table("Magicstone").Properties().Select(r => (JObject)r.Value).FirstOrDefault(r => (int)r["is_exchange"] == 1)
                ?? throw RpcError.BadParams();
            int num = sold.Sum(g => (int)GearRow((int)g["gear_id"])["stone_exc_pt"][(int)g["rare"] - 1]);
            foreach (var g in sold) g.Remove();
            int stoneId = (int)stone["ID"];
            AddCount("item_stone", stoneId, num);
            var total = state.List("item_stone").First(s => (int)s["id"] == stoneId);
            return new JObject
            {
                ["item_stone_change"] = new JArray(total),
                ["gear_delete"] = new JArray(ids),
                ["exchange"] = new JObject { ["item_stone_add"] = new JArray(new JObject { ["id"] = stoneId, ["num"] = num }) },
            };
        }

        /// <summary>
        /// params: [base unique_id, base slot, material unique_id, material slot]. The material's
        /// filled sub slot takes the base's open slot (index below its rare); the material, of the
        /// same series, unlocked and worn by no one, is used up. A guardian wearing the base carries
        /// the new copy.
        /// </summary>
        private JObject GearImplant(RpcParams p)
        {
            var baseGear = OwnGear(p.Str(0));
            int baseSlot = p.Int(1);
            var material = OwnGear(p.Str(2));
            int materialSlot = p.Int(3);
            var subslots = (JArray)material["subslot"];
            if (baseGear == material || baseSlot < 0 || baseSlot >= System.Math.Min((int)baseGear["rare"], SubSlotCount)
                || materialSlot < 0 || materialSlot >= subslots.Count || subslots[materialSlot].Type == JTokenType.Null
                || (int)GearRow((int)baseGear["gear_id"])["series"] != (int)GearRow((int)material["gear_id"])["series"]
                || (int)material["lock_flg"] == 1 || !string.IsNullOrEmpty((string)material["gd_uid"]))
                throw RpcError.BadParams();
            var slots = (JArray)baseGear["subslot"];
            while (slots.Count <= baseSlot) slots.Add(JValue.CreateNull());
            slots[baseSlot] = subslots[materialSlot].DeepClone();
            material.Remove();
            JObject wearer = null;
            if (!string.IsNullOrEmpty((string)baseGear["gd_uid"]))
            {
                wearer = OwnGuardian((string)baseGear["gd_uid"]);
                foreach (var worn in Gears(wearer).Where(w => (string)w["U"] == (string)baseGear["unique_id"])) worn["S"] = slots.DeepClone();
            }
            var result = Changes(new[] { baseGear }, new[] { wearer });
            result["gear_delete"] = new JArray(material["unique_id"]);
            return result;
        }
    }
}
