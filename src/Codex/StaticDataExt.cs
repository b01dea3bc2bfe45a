/*
 * Extension methods that classify abilities by their numeric type, proc and target codes, and
 * compute elemental matchups from attack multipliers. They read screen-setting flags to decide
 * header display, prefab paths and transition style. Other helpers resolve related rows from the
 * shared data pool, group message-book pages and skills, and pick the map to return to from the
 * user's last stage and a temporarily saved area. One also checks whether the configured Photon
 * server uses custom authentication.
 */
using Datapool.Staticdata;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Codex;

namespace Codex {
	public static class StaticDataExt {
		#region パラメーター情報
		#region Ability
		public static bool IsHeal(this Ability self){
			// Types 1 and 8 always count as heal; type 3 counts only with proc 50.
			return ( ( self.type == 3 && self.proc == 50 ) || self.type == 1 || 8 == self.type );}
		public static bool IsBuffDebuff(this Ability self){
			return self.type == 2 || 4 == self.type;}
        //こうげき
		public static bool IsDamage(this Ability self){
			return ( self.type == 0 || self.type == 10 || self.type == 7 );}
		public static bool IsSpoil(this Ability self){
			if (self.proc == 210 || self.proc == 211) {
				return true;
			}
			return false;}
		public static bool IsSpecial(this Ability self){
			return self.is_special > 0;}
		public static bool IsAllTarget(this Ability self){
			return (self.target == 13
				|| self.target == 12
				|| self.target == 14
				|| self.target == 15
				|| self.target == 16
				|| self.target == 17
				|| 18 == self.target
				);}
        //たんたい
		public static bool IsSingleTarget(this Ability self){
			return (11 == self.target
				);}
        //みかた
		public static bool IsFriendsTarget(this Ability self){
			// Operator precedence makes this (0 <= target <= 8) || target == 19.
			return (self.target <= 8 && 0 <= self.target
				|| 19 == self.target);}
		public static bool IsSelfTarget(this Ability self){
			return (self.target == 0);}
		public static bool IsAllPTNRTarget(this Ability self){
			// Codes 2 through 8: the friendly range without 0, the self code, and 1, the single
			// random partner code.
			return (2 == self.target
				|| 3 == self.target
				|| 4 == self.target
				|| 5 == self.target
				|| 6 == self.target
				|| 7 == self.target
				|| 8 == self.target
				);}
        //たんたい　パーティからのランダム
		public static bool IsOnePTNRTarget(this Ability self){
			return (1 == self.target
				);}
		/// <summary>
		/// Returns 3 when the multiplier for this element is below 100, 1 when above, and 2 at
		/// exactly 100; 80 gives 3. The element value indexes atkmagnify directly, so it must lie
		/// within that array.
		/// </summary>
		public static int Compatibility(this Ability self, Enemy_guardian enemy){
			if (enemy.atkmagnify[self.element] < 100) {
				return 3;
			} else if (enemy.atkmagnify[self.element] > 100) {
				return 1;
			}
			return 2;}
        //とおなじやつ
		public static int Compatibility(this Ability self, Player_guardian player){
			// Same thresholds as the enemy overload, applied to a player guardian's multipliers.
			if (player.atkmagnify[self.element] < 100) {
				return 3;
			} else if (player.atkmagnify[self.element] > 100) {
				return 1;
			}
			return 2;
		}
		public static Sprite AbnormalityTextSprite(this Ability self){
			return SpriteLoader.loadSprite("battle_state_moji" + self.buff_icon);
		}
		public static Sprite BuffTextSprite(this Ability self){
			return SpriteLoader.loadSprite("battle_state_moji" + self.buff_icon);
		}
		#endregion
		#endregion

		#region 敵キャラクター情報
		public static bool IsBoss(this Enemy_guardian self) {
			return self.is_boss == 1;
		}
		#endregion


        //---------
        #region アビリティから
        public static Abilitytarget getTargetProc(this Ability self)
        {
            return DATAPOOL.ROOT.Abilitytarget.findById(self.target);
        }

        public static void targetTeam(this Abilitytarget target, out bool to_friend, out bool to_player, out bool to_player_all)
        {
            // The friendly side counts when any friend field or self is positive. The enemy side
            // counts when either enemy count is positive, and a count above 1 marks it as hitting
            // several.
            to_friend = target.friend_dead > 0 || target.friend_fixed > 0 || target.friend_rndm > 0 || target.self > 0;
            to_player = target.enemy_fix > 0 || target.enemy_rndm > 0;
            to_player_all = target.enemy_fix > 1 || target.enemy_rndm > 1;
        }

        public static bool IsSolo(this Ability self)
        {
            //１体限定ならtrue
            var proc = getTargetProc(self);
            // Solo only when exactly one fixed friend, one fixed enemy or self is targeted. Random
            // single targeting is not counted, so IsOverAll is true for it.
            return (proc.friend_fixed == 1) || (proc.enemy_fix == 1) || (proc.self == 1);
        }
        public static bool IsOverAll(this Ability self)
        {
            return !IsSolo(self);
        }

        //特殊カメラかどうか
        public static bool IsSpecialCameraMode(this Ability self)
        {
            return self.sp_camwork == 0 ? false : true;
        }


        //パッシブ説明
        public static string PassiveDescription(this Ability self)
        {
            // The explanation row is keyed by buff_icon, not by the ability id. A missing row logs
            // an error and yields an empty string.
            Passiveexplain a = DATAPOOL.ROOT.Passiveexplain.findById(self.buff_icon);
            if (a == null)
            {
                CodexUtil.DError("PassiveDescriptionError " + self.buff_icon);
                return string.Empty;
            }
            return a.description;
        }
        #endregion


        #region パーティ編成画面情報
        public static string PrefabName(this Screensetting self)
        {
            // from_load 1 appends the .prefab extension; 2 and every other value return the bare
            // path.
            switch (self.from_load)
            {
                case 1:
                    return "Screen/" + self.prefab_name + ".prefab";
                case 2:
                default:
                    return "Screen/" + self.prefab_name;
            }
        }

		#endregion
		/// <summary>
		/// ガーディアン情報　3D Prefabのパス
		/// </summary>
		/// <returns>The prefab.</returns>
		/// <param name="self">Self.</param>
		public static string prefab3d(this Player_guardian self)
		{
			return "ArtModels/Guardians/Prefab/"+self.prefab+".prefab";

		}




        //なまえを
        public static string thumbnail(this Playerguardian_orb self)
        {
            // The guardian id is zero-padded to five digits, so 42 gives guardian_orb_00042.
            return "guardian_orb_" + self.guardian_id.ToString("D5");
        }
        //データを
        public static Player_guardian SdPlayerGuardian(this Playerguardian_orb self)
        {
            return DATAPOOL.ROOT.Player_guardian.findById(self.guardian_id);
        }


        public static bool isShowHeader(this Screensetting self)
        {
            return self.is_header == 1 ? true : false;
        }
        public static bool isShowBack(this Screensetting self)
        {
            return self.is_back == 1 ? true : false;
        }
        public static bool IsBackKey(this Screensetting self)
        {
            return self.is_back_key == 1 ? true : false;
        }
        public static bool isShowStatus(this Screensetting self)
        {
            return self.is_status == 1 ? true : false;
        }
        public static bool isShowMenu(this Screensetting self)
        {
            return self.is_menu == 1 ? true : false;
        }
        public static bool isShowBg(this Screensetting self)
        {
            return self.is_background == 1 ? true : false;
        }
        public static string BgPath(this Screensetting self)
        {
            var bg = self.bgimage_key;
            return bg;
        }

        //遷移する前のシーンと遷移後のシーンを比較して、遷移タイプを判別する
        public static CONSTPARAM.Screensetting.ENUM_transition_type TransitionType(this Screensetting self, Screensetting next) {
            // A different background key or background flag forces a fade. Two screens with the
            // same image and flag slide.
            if (self.bgimage_key != next.bgimage_key || self.is_background != next.is_background) {
				return CONSTPARAM.Screensetting.ENUM_transition_type.FADE;
			} else {
				return CONSTPARAM.Screensetting.ENUM_transition_type.SLIDE;
			}
		}
        public static Datapool.Staticdata.Arealist AreaList(this Datapool.Staticdata.Stagelist self)
        {
            return DatapoolFinderEx.findById<Arealist, int>(DATAPOOL.ROOT.Arealist, self.area_id);
        }

		// 指定した図鑑データの中で、一番大きいページ数をもらう
		public static int GetMaxPage(this Dictionary<string,Rpcmessage> self){
			// Enumerable.Max over an empty sequence of ints throws, so the dictionary must hold at
			// least one message.
			return self.Values.Max (rpc => rpc.page);
        }

        /// <summary>
        /// 図鑑データをページ数でグループ化してもらう
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static IEnumerable<IGrouping<int, Rpcmessage>> Grouping(this Dictionary<string, Rpcmessage> self)
        {
            // Groups come out in the order each page first appears during dictionary enumeration,
            // not sorted by page.
            return self.Select(kvp => kvp.Value).GroupBy(rpc => rpc.page);
        }

        //ラストプレイマップを
        public static int GetLastPlayMap(this Datapool.Staticdata.userdata_t self)
        {
            //ステージから取る
            Datapool.Staticdata.Stagelist stage = DATAPOOL.ROOT.Stagelist.findById(self.last_stage_id);
            Datapool.Staticdata.Arealist area = new Datapool.Staticdata.Arealist();
            if (stage != null)
            {
                //一時保存のエリアIDを入れている場合、こちらを優先させる
                if (TemporarilySaved.areaId != 0 && stage.area_id != TemporarilySaved.areaId)
                {
                    // A nonzero saved area that differs from the stage's area wins: its map id is
                    // returned, or the saved map id if that area has no record.
                    var tmparea = DATAPOOL.ROOT.Arealist.findById(TemporarilySaved.areaId);
                    if (tmparea == null)
                    {
                        CodexUtil.DError("GetLastPlayMapError " + TemporarilySaved.areaId);
                        return TemporarilySaved.mapId;
                    }
                    return tmparea.map_id;
                }
                area = DATAPOOL.ROOT.Arealist.findById(stage.area_id);
            }
            else
            {
                // When last_stage_id has no stage record, the saved map id is used.
                return TemporarilySaved.mapId;
            }
            // Areas with is_event 0 return the stage's own map. Any other value, tutorial areas
            // (4) included, returns the saved map id.
            return area.is_event == 0 ? stage.map_id : TemporarilySaved.mapId;
        }



		//行動アイコンスプライトを
		public static Sprite ActionSprite(this Datapool.Staticdata.Ability self){
			return SpriteLoader.loadSprite(self.action_icon);}
		//状態アイコンのアトラス参照を
		public static Sprite BuffIconSprite(this Datapool.Staticdata.Ability self){
			return SpriteLoader.loadSprite("condition_"+self.buff_icon);}


        //このエリアはチュートリアルかどうか？
        public static bool IsTutorial(this Datapool.Staticdata.Arealist self)
        {
            return self.is_event == 4;
        }

        //スキル用
        public static IEnumerable<Datapool.Staticdata.Playerskill> findBySeries(this Dictionary<string, Datapool.Staticdata.Playerskill> self, int findSeries)
        {
            // Deferred filter over every skill with the given series id; it is empty when none
            // match.
            return self.Values.Where(ps => ps.series_id == findSeries);
        }

        /// <summary>
        /// スキル表示用のデータにして返す
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static IEnumerable<PlayerSkillTableData> ToPSTableData(this Dictionary<string, Datapool.Staticdata.Playerskill> self)
        {
            // Groups the shared Playerskill table by series id, producing one PlayerSkillTableData
            // per series.
            var group = DATAPOOL.ROOT.Playerskill.Values.GroupBy(ps => ps.series_id);
            return group.Select(s => new PlayerSkillTableData(s));
        }




        /// <summary>
        /// 接続中のPhotonサーバーがカスタム認証を使うかどうか
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static bool IsCustomAuth(this Dictionary<string, Datapool.Staticdata.Photonsvlist> self)
        {
            string server = DATAPOOL.ROOT.maintenance.photon_server;
            // The server name from the maintenance data is the key. A server with no entry means
            // no custom auth rather than an exception.
            return self.ContainsKey(server) && self[server].custom_auth == 1;
        }
    }
}
