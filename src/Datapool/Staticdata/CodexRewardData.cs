/*
 * Wraps one reward entry. A numeric reward type selects which static-data table is searched for
 * the id, and the record found, seen through IReward, supplies the name, sprite, material and
 * treasure-box art. Both constructors funnel into CreateInstance, which resolves the record,
 * copies its id and name into serialized fields, and stores the count. The display accessors
 * forward to the resolved record, so they expect the lookup to have succeeded. ToString reads only
 * the copied fields, and SuffixString picks a counter word from the reward type alone.
 */
using UnityEngine;
using Codex;
using UnityEngine.UI;
using Datapool.Staticdata;


namespace Datapool.Staticdata
{
	[System.Serializable]
  	public class CodexRewardData {

	  	[SerializeField] int itemId;
    	[SerializeField] string name;
    	[SerializeField] CONSTPARAM.ENUM_reward_type type;

    	public int Num;

    	/// <summary>
    	/// rarity matters only for gear rewards; every other type ignores it.
    	/// </summary>
    	public CodexRewardData(int id, int reward_type, int num, int? rarity = null){
    		CreateInstance(id, reward_type, num, rarity);
   		}

    	/// <summary>
    	/// No rarity is passed here, so a gear reward built this way keeps a null rarity and shows
    	/// the default gold box.
    	/// </summary>
    	public CodexRewardData(reward_t t) {
      		CreateInstance(t.id, t.type, t.num);
    	}
    	
    	void CreateInstance(int id, int reward_type, int num, int? rarity = null) {
      		// The int is cast without a range check. A value with no matching case falls to
      		// default and leaves rewardData null.
      		rewardType = (CONSTPARAM.ENUM_reward_type)reward_type;

	      	switch(rewardType) {
			    case CONSTPARAM.ENUM_reward_type.REWARD_MAGICSTONE:
			        rewardData = DatapoolFinderEx.findById<Magicstone, int>(DATAPOOL.ROOT.Magicstone, id);
	      			break;
		      	case CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_ORB:
			        rewardData = DatapoolFinderEx.findById<Playerguardian_orb, int>(DATAPOOL.ROOT.Playerguardian_orb, id);
	      			break;
		      	case CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_REAL:
			        rewardData = DatapoolFinderEx.findById<Player_guardian, int>(DATAPOOL.ROOT.Player_guardian, id);
	      			break;
		      	// Point rewards are read from the Normalitem table.
		      	case CONSTPARAM.ENUM_reward_type.REWARD_POINT:
			        rewardData = DatapoolFinderEx.findById<Normalitem, int>(DATAPOOL.ROOT.Normalitem, id);
	      			break;
		      	case CONSTPARAM.ENUM_reward_type.REWARD_QUEST:
			        rewardData = DatapoolFinderEx.findById<Questitem, int>(DATAPOOL.ROOT.Questitem, id);
	      			break;
		      	case CONSTPARAM.ENUM_reward_type.REWARD_TICKET:
			        rewardData = DatapoolFinderEx.findById<Ticket, int>(DATAPOOL.ROOT.Ticket, id);
	      			break;
	      		case CONSTPARAM.ENUM_reward_type.REWARD_GEAR:
	      			rewardData = DatapoolFinderEx.findById<Datapool.Staticdata.Gear_main, int>(DATAPOOL.ROOT.Gear_main, id);
	      			// Writes the rarity onto the record the lookup returned, where
	      			// Gear_main.TreasureBox reads it to pick the box colour; null here means gold.
	      			if(rewardData != null) ((Datapool.Staticdata.Gear_main)rewardData).rarity = rarity;
	      			break;
    
	            default:
	               break;
			}

			// A failed lookup only writes a log line. itemId, name and type keep their defaults,
			// but Num is still stored below.
			if(rewardData == null){
      			CodexUtil.DLog("reward type is not define : " + rewardType + ", id = " + id);
			}else{
      			itemId = rewardData.ItemId();
      			name = rewardData.Name();
      			type = rewardType;
			}
      		this.Num = num;
      	}

      	public IReward rewardData { get; set; }
    	public CONSTPARAM.ENUM_reward_type rewardType { get; set; }
    	public string NumStr() {
      		return Num.ToString();
    	}

    	public string Name() {
      		return rewardData.Name();
    	}

    	public string Tpsheet() {
      		return rewardData.Tpsheet();
    	}

    	public Sprite Sprite() {
      		return rewardData.Sprite();
    	}

    	public Material Material() {
      		return rewardData.Material();
    	}
    	
    	public Sprite TreasureBox(bool isLarge = false) {
      		return rewardData.TreasureBox(isLarge);
    	}
    	
    	//ステージドロップのときはhukuroの小さいの行く
    	public Sprite TreasureBoxForStageDrop() {
    		// Passes isLarge false with isStageDrop true, leaving each reward class to choose its
    		// own stage-drop art.
    		return rewardData.TreasureBox(false, true);
    	}

    	public string SuffixString() {
      		// Only the Japanese app gets a counter suffix, chosen by type; every other build gets
      		// an empty string. Point rewards get none in either case, and unknown types log a
      		// warning and fall back to the magic-stone suffix.
      		switch(rewardType) {
				case CONSTPARAM.ENUM_reward_type.REWARD_MAGICSTONE: //マジックストーン
					return ApplicationManager.IsJpApp ? "個" : string.Empty;
				case CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_ORB: //ガーディアンオーブ
					return ApplicationManager.IsJpApp ? "個" : string.Empty;
				case CONSTPARAM.ENUM_reward_type.REWARD_GUARDIAN_REAL: //ガーディアン
					return ApplicationManager.IsJpApp ? "体" : string.Empty;
				case CONSTPARAM.ENUM_reward_type.REWARD_POINT: //ノーマルアイテム
					return ApplicationManager.IsJpApp ? string.Empty : string.Empty;
				case CONSTPARAM.ENUM_reward_type.REWARD_QUEST: //クエストアイテム
					return ApplicationManager.IsJpApp ? "個" : string.Empty;
				case CONSTPARAM.ENUM_reward_type.REWARD_TICKET: //チケット
					return ApplicationManager.IsJpApp ? "枚" : string.Empty;
				//ギア
				case CONSTPARAM.ENUM_reward_type.REWARD_GEAR:
					return ApplicationManager.IsJpApp ? "個" : string.Empty;
				default:
					CodexUtil.WLog(string.Format("PurchaseRewardTypeが未定義です。[rewardType]:{0}", rewardType));
					return ApplicationManager.IsJpApp ? "個" : string.Empty;
			}
		}

		public override string ToString ()
		{
			return string.Format ("[CodexRewardData: itemId={0}, name={1}, type={2}, Num={3}]", itemId, name, type, Num);
		}
  } 
}
