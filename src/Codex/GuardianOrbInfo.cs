/*
 * Wraps one item_guardian entry, holding the orb id and held count. It resolves the orb static
 * data once in the constructor and looks up the guardian static data again on every sd_guardian
 * access.
 */
using UnityEngine;
using SimpleJSON;
using Datapool.Staticdata;

namespace Codex
{
    public class GuardianOrbInfo
    {
        public GuardianOrbInfo(item_guardian_t t)
        {
            id = t.id;
            num = t.num;
            sd = DatapoolFinderEx.findById(DATAPOOL.ROOT.Playerguardian_orb, id);
        }
        public int id { get; set; }
        public int num { get; set; }
        public Playerguardian_orb sd { get; set; }
        public string thumbnail
        {
            get
            {
                return sd.thumbnail();
            }
        }
        public bool isMark
        {
            get
            {
                // Ten or more orbs set the mark, so 9 gives false and 10 gives true.
                return num >= 10;
            }
        }
        public Player_guardian sd_guardian
        {
            get
            {
                return DatapoolFinderEx.findById(DATAPOOL.ROOT.Player_guardian, sd.guardian_id);
            }
        }
    }
}
