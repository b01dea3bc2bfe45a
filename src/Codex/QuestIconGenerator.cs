/*
 * Builds the quest icons for one map and places them on the map's scroll content. GetQuestList
 * filters the static quest table by visibility, route flag, unlock state, clear state and event
 * schedule. It turns each quest that passes into OtukaiMapState entries: a received quest gives
 * its uncleared visit-type errands on this map, and an unreceived quest gives a Start icon for its
 * first errand. Generate destroys the icons from the previous call, loads the prefab if it is not
 * cached yet, and passes each state to CreateQuestIcon, which positions the instance, registers it
 * and starts its fade-in. questIconObjectList is shared by Generate and CreateQuestIcon so that
 * the next Generate can remove what the last one made.
 */
using ScreenManagement;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Codex
{
    /// <summary>
    /// マップ依存のクエストアイコン生成を行うクラスです。
    /// </summary>
    public class QuestIconGenerator : MonoBehaviour {
        
        /// <summary>
        /// Every instance created by CreateQuestIcon, kept so the next Generate call can destroy
        /// it.
        /// </summary>
        private List<GameObject> questIconObjectList = new List<GameObject>();
        /// <summary>
        /// Prefab cache, loaded by Generate only while it is null and reused on later calls.
        /// </summary>
        private GameObject iconPrefab;

        /// <summary>
        /// 表示しているマップIDのクエストを取得する
        /// マップ挿入時にComponentからthis.GetComponent<MapScreen>().parentMapidで取得
        /// <returns>クエストリスト</returns>
        /// </summary>
        public List<OtukaiMapState> GetQuestList(Datapool.Staticdata.Maplist mapSd)
        {
            List<OtukaiMapState> queststatelist = new List<OtukaiMapState>();
            var sdQuestList = DATAPOOL.ROOT.Questlist.Values.ToArray(); // 汎用クエストリスト取得
            // Only quests with visible == 1 and is_route == 0 go on; a quest failing either test
            // never gets an icon, whatever its progress.
            var enableQuestList = sdQuestList.Where(x => x.visible == 1 && x.is_route == 0); //表示するクエストIDを抽出する。
            // The unlock test is evaluated against the map being shown, using the quest's
            // open_type, open_id and open_id2.
            enableQuestList = enableQuestList.Where(x => UnlockConditionChecker.IsUnlocked(mapSd.ID, x.open_type, x.open_id, x.open_id2)); // 表示出来るクエストIDを抽出する。

            foreach (var quest in enableQuestList)
            {
                // クリア済みのクエストの場合 表示しない
                var isClear = DATAPOOL.ROOT.questClearInfo.ClearQuestList().Where(x => !x.IsRepeat()).Any(x => x.ID == quest.ID);
                // Only clears that are not repeats hide a quest; a cleared repeat quest still goes
                // through the checks below.
                if (isClear) continue;

                // イベントクエストならスケジュールをチェック
                if (quest.type == 3 && !UnlockConditionChecker.IsActiveQuest(quest))
                {
                    // Type 3 quests outside their active schedule are logged and skipped.
                    CodexUtil.DLog($"期間外のイベントクエストです [ID]:{quest.ID}, [name]:{quest.name}");
                    continue;
                }

                // Whether the quest is in the received list selects between the per-errand branch
                // and the Start-icon branch.
                var alreadyReceive = DATAPOOL.ROOT.questReceives.quests.FirstOrDefault(x => x.ID == quest.ID);

                // すでに受注したクエストの場合
                if (alreadyReceive != null)
                {
                    // A received quest can add zero or several states: null entries, cleared
                    // errands, errands on other maps and errands whose clear_type is not 2 are all
                    // skipped.
                    var questOtukaiList = alreadyReceive.OpenOtukaiList();

                    foreach (var item in questOtukaiList)
                    {
                        // お使いがない場合
                        if (item == null) continue;
                        // クリア済みのお使いの場合
                        if (item.isClear) continue;
                        // マップが違う場合
                        if (item.sdata.map_id != mapSd.ID) continue;
                        // 来訪型以外は出現なし
                        if (item.sdata.clear_type != 2) continue;

                        // 最初の出現条件の達成状況をみて達成状況適用先のお使いなら出現条件はクリアしていると判断
                        var massionOtukai = alreadyReceive.OpenOtukaiList().FirstOrDefault();

                        var itemType = item.sdata.ProgressType();
                        // The sprite comes from the quest named by the errand's own quest_id,
                        // looked up by its string key, and the icon type follows the errand's
                        // ProgressType.
                        var quest2 = DATAPOOL.ROOT.Questlist[item.sdata.quest_id.ToString()];
                        var spriteName = quest2.GetQuestIconSpriteName(itemType);
                        var questState = new OtukaiMapState();
                        questState.icontype = itemType;
                        questState.spritename = spriteName;
                        questState.otukaidata = item.sdata;
                        queststatelist.Add(questState);
                    }
                }
                else
                {
                    // For an unreceived quest only the first id in otukai_id is read, and that
                    // errand's map decides whether the quest appears here.
                    var otukaiId = DatapoolFinderEx.findById<Datapool.Staticdata.Otukailist, int>(DATAPOOL.ROOT.Otukailist, quest.otukai_id[0]);
                    // マップが違う場合
                    if (otukaiId.map_id != mapSd.ID) continue;
                    // 最初のお使いがクリア済み かつ リピート対象なら出現なし
                    if (otukaiId.ProgressType() == QuestIconType.Hoka && otukaiId.IsRepeat()
                        && DATAPOOL.ROOT.questClearInfo.ClearQuestList().Any(x => x.ID == quest.ID) != false) continue;

                    // Reaching this point means the first errand is on this map and the quest is
                    // not a cleared repeat whose first errand has the Hoka progress type, so the
                    // quest is offered with the Start icon.
                    var spriteName = quest.GetQuestIconSpriteName(QuestIconType.Start);
                    var questState = new OtukaiMapState();
                    questState.icontype = QuestIconType.Start;
                    questState.spritename = spriteName;
                    questState.otukaidata = otukaiId;
                    queststatelist.Add(questState);
                }
            }
            // Order follows the enumeration of Questlist values, with a received quest's errands
            // in OpenOtukaiList order.
            return queststatelist;
        }

        /// <summary>
        /// Drops the prefab reference and empties the list without calling Destroy on the listed
        /// objects.
        /// </summary>
        private void OnDestroy()
        {
            iconPrefab = null;
            questIconObjectList.Clear();
        }
        
        /// <summary>
        /// クエストアイコンを生成する
        /// </summary>
        /// <param name="questIconList">クエストアイコンのリスト</param>
        /// <param name="queststatelist"> クエストの状態リスト</param>
        /// <param name="mapScrollArea">スクロールコンテント</param>
        public System.Collections.IEnumerator Generate(List<QuestIconInfo> questIconList, List<OtukaiMapState> queststatelist, RectTransform mapScrollArea, RectTransform mapScrollRect, IMapScreen mapScreen)
        {
            // アイコンをすべて削除
            foreach (var go in questIconObjectList)
            {
                // Destroy takes effect at the end of the frame, so the yield below lets the old
                // icons go before new ones are made.
                Destroy(go);
            }
            yield return null;

            questIconObjectList.Clear();
            if (iconPrefab == null)
            {
                // The loaded asset is stored through the callback; if it is still null afterwards,
                // the loop below logs once and creates nothing.
                yield return AssetLoader.fromAB<GameObject>("Screen/Map/QuestIcon.prefab").StartAsCoroutine(icon => {
                    // アイコンを初期化
                    iconPrefab = icon;
                });
            }

            List<UnityEngine.UI.Image> questIconImageList = new List<UnityEngine.UI.Image>();

            //クエスト状態リストからアイコンを生成させる
            foreach (var queststate in queststatelist)
            {
                if (iconPrefab == null)
                {
                    CodexUtil.ELog($"iconPrefab is Null [queststate] {queststate}");
                    // break leaves the whole loop, so a missing prefab produces a single error log
                    // per call.
                    break;
                }
                CreateQuestIcon(iconPrefab, queststate.spritename, queststate.icontype, questIconList, queststate.otukaidata, mapScrollArea, mapScrollRect, mapScreen);
            }
        }

        /// <summary>
        /// クエストアイコンを生成する
        /// 参考:http://docs.unity3d.com/ScriptReference/Instantiate.html
        /// </summary>
        /// <param name="iconPrefab">アイコンプレハブ</param>
        /// <param name="spriteName">アイコンスプライト名</param>
        /// <param name="iconType">イベント進捗状態</param>
        /// <param name="questIconList">アイコンを格納するリスト</param>
        /// <param name="otukaiSd">お使いのデータ情報</param>
        /// <param name="mapScrollArea">生成するコンテント</param>
        private void CreateQuestIcon(GameObject iconPrefab, string spriteName, QuestIconType iconType,
            List<QuestIconInfo> questIconList, Datapool.Staticdata.Otukailist otukaiSd, RectTransform mapScrollArea, RectTransform mapScrollRect, IMapScreen mapScreen)
        {
            // A fresh instance is made per state and recorded at once so that a later Generate
            // will remove it.
            var uiObj = GameObject.Instantiate(iconPrefab) as GameObject;
            questIconObjectList.Add(uiObj);
            // The name joins the errand ID and sprite name, e.g. ID 12 and sprite "abc" give
            // "12abc".
            uiObj.name = otukaiSd.ID + spriteName;
            var iconImage = uiObj.GetComponent<UnityEngine.UI.Image>();
            var alpha = false;
            iconImage.sprite = SpriteLoader.loadSprite(spriteName);
            // SetNativeSize resizes the rect to the sprite's pixel size.
            iconImage.SetNativeSize();
            var questIconInfo = uiObj.GetComponent<QuestIconInfo>();
            // Grid position, IDs, scroll rect and screen are copied so the icon can test its own
            // visibility and start an adventure when tapped.
            questIconInfo.PosX = otukaiSd.x_grid;
            questIconInfo.PosY = otukaiSd.y_grid;
            questIconInfo.QuestId = otukaiSd.quest_id;
            questIconInfo.OtukaiId = otukaiSd.ID;
            questIconInfo.MapScrollRect = mapScrollRect;
            questIconInfo.MapScreenInterface = mapScreen;
            var areaIconAnimation = uiObj.GetComponent<AreaIconAnimation>();
            areaIconAnimation.StartAnimation();
            // Places the object on the scroll content from its grid coordinates.
            MapImageResourceLoader.SetImageObjectPos(uiObj, otukaiSd.x_grid, otukaiSd.y_grid, mapScrollArea);

            // The caller's list is appended to and never cleared here, so entries from earlier
            // calls stay unless the caller resets it.
            questIconList.Add(questIconInfo);
            
            // Appear runs as a separate coroutine, so this method returns at once and all icons
            // fade in together.
            Observable.FromCoroutine(() => questIconInfo.Appear())
                .StartAsCoroutine();
        }
    }
}
