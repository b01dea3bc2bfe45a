/*
 * Builds the map screen's area icons and the area discovery band. Initialize destroys icons from
 * the previous run and loads the icon prefab, plus the discovery prefab only when a discover
 * effect is pending. The three Generate methods each create icons through CreateAreaIcon, position
 * them, append them to the caller's list and register them in iconObjDic by area ID.
 * StartDiscoverArea later reads that dictionary to place the band, so calls must run in that
 * order: Initialize first, then generation, then discovery. Each icon's sprite name is the area's
 * icon name, with a suffix for the most important open quest touching the area.
 */
namespace Codex
{
using System.Collections.Generic;
using System.Linq;
using Codex.Quest;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Datapool.Staticdata;
using System.Collections;

// エリアアイコン生成
public class AreaIconGenerator : MonoBehaviour
{
private GameObject iconPrefab;
private GameObject areaDiscoverPrefab;
/// <summary>
/// Generated icon objects keyed by area ID. Dictionary.Add throws if the same area is registered
/// twice before Initialize clears it.
/// </summary>
private Dictionary<int, GameObject> iconObjDic = new Dictionary<int, GameObject>();
private RectTransform mapScrollAreaCopy;
void OnDestroy()
{
iconPrefab = null;
areaDiscoverPrefab = null;
this.iconObjDic.Clear();
}
/// <summary>
/// エリアアイコンの名前取得
/// </summary>
string GetAreaIconName(Arealist areaSd, area_t areaTable, ref int questType, bool isNight = false)
{
// Reset so the caller's value does not carry over. The result is the smallest nonzero quest type
// found.
questType = 0;
string iconName = areaSd.area_icon;

// Cleared areas have every '1' character in the icon name replaced with '0'.
if (UnlockConditionChecker.IsClearedArea(areaTable, areaSd))
iconName = iconName.Replace("1", "0");

// クエスト検索
if (DATAPOOL.ROOT.questReceives != null) {
    // 討伐判定用おつかい
    var otukaiList = DATAPOOL.ROOT.questReceives.quests
        .Where(x => !x.IsLimitOver())
        .Select(x => x.OpenOtukaiList().LastOrDefault())
        .Where(x =>  x.sdata.clear_type == 4).ToArray();

    // クエスト
    foreach (QuestReceiveInfo quest in DATAPOOL.ROOT.questReceives.quests.Where(x => !x.IsLimitOver())) {
        // おつかい
        List<QuestOtukaiInfo> otukais = quest.OpenOtukaiList().Where(x => x.sdata.clear_type != 2).ToList();
        
        // おつかいリスト
        foreach (QuestOtukaiInfo otukai in otukais) {
            // otukaiList holds the last open errand of each unexpired quest whose clear type is 4.
            // SubjugationCheck searches it for stage subjugation quests.
            Otukailist sdata = otukai.sdata;   // マスターデータ
            
            CodexUtil.DLog("-------------------- otukaiID:" + sdata.ID);
            CodexUtil.DLog("clear_type:" + sdata.clear_type);
            
            // Clear type 1 compares the area's stages with the errand's clear_id list.
            switch (sdata.clear_type) {
            // ステージ
            case 1:
                // Stage IDs of zero or less are skipped. If the errand targets a stage and is not
                // yet cleared, its quest type is merged in. Otherwise that stage's subjugation
                // quest type is merged.
                foreach (var item in areaSd.stage_id.Where(x => x > 0)) {
                    if (sdata.clear_id.Contains(item) && !otukai.isClear) {
                        questType = UpdateQuestTypeFromQuestID(questType, sdata.quest_id);
                        // Leaves only the stage loop. The remaining stages are not checked for
                        // this errand, but later errands still are.
                        break;
                    }
                    questType = UpdateQuestType(questType, SubjugationCheck(item, otukaiList));
                }
                break;
                // ステージ
            case 2:
                switch (sdata.prog_region_type) {
                case 1:
                    foreach (var item in areaSd.stage_id.Where(x => x > 0)) {
                        Stagelist stageSd = DATAPOOL.ROOT.Stagelist.findById(item);
                        if (otukai.isRegionStage(item) && !otukai.isClear) {
                            questType = UpdateQuestTypeFromQuestID(questType, sdata.quest_id);
                            break;
                        }
                        questType = UpdateQuestType(questType, SubjugationCheck(item, otukaiList));
                    }
                    break;
                case 2:
                    if (sdata.prog_region_id == areaSd.ID && !otukai.isClear) {
                        questType = UpdateQuestTypeFromQuestID(questType, sdata.quest_id);
                    }else{
                        foreach (var item in areaSd.stage_id.Where(x => x > 0)) {
                            Stagelist stageSd = DATAPOOL.ROOT.Stagelist.findById(item);
                            questType = UpdateQuestType(questType, SubjugationCheck(item, otukaiList));
                        }
                    }
                        break;
                case 3:
                    foreach (var item in areaSd.stage_id.Where(x => x > 0)) {
                        if (otukai.isRegionStage(item) && !otukai.isClear) {
                            questType = UpdateQuestTypeFromQuestID(questType, sdata.quest_id);
                            break;
                        }
                        Stagelist stageSd = DATAPOOL.ROOT.Stagelist.findById(item);
                        questType = UpdateQuestType(questType, SubjugationCheck(item, otukaiList));
                    }
                    break;
                }
                break;
            }
        }
    }
}
CodexUtil.DLog("RESULT IconName:" + iconName);

// For example, questType 2 appends "_sub", and questType 0 leaves the name unchanged.
iconName += GetQuestTypeName(questType);
return iconName;
}
/// <summary>
/// クエストデータ取得
/// </summary>
private Questlist GetQuestData(int questid)
{
// The quest master table is keyed by string, so the ID is converted.
return DATAPOOL.ROOT.Questlist.findById(questid.ToString());
}
/// <summary>
/// クエストIDから情報を更新
/// </summary>
private int UpdateQuestTypeFromQuestID(int currentquesttype, int questid)
{
var questdata = GetQuestData(questid);

// Merges the type of the quest that owns the errand.
return UpdateQuestType(currentquesttype, questdata.type);
}
/// <summary>
/// クエストタイプから情報を更新
/// </summary>
private int UpdateQuestType(int currentquesttype, int newquesttype)
{
// Zero means no quest, so a zero value never replaces a real type. Between two nonzero types the
// smaller wins. For example, current 3 and new 1 give 1, and current 2 and new 0 give 2.
if (currentquesttype == 0)
return newquesttype;
if (newquesttype == 0)
return currentquesttype;

if (newquesttype < currentquesttype)
return newquesttype;
return currentquesttype;
}
/// <summary>
/// クエストタイプから情報を取得
/// </summary>
private string GetQuestTypeName(int currentquesttype)
{
// Types 1, 2 and 3 map to suffixes. Zero and any other value add nothing.
switch (currentquesttype) {
case 1:
return "_main";
case 2:
return "_sub";
case 3:
return "_limited";
default:
return string.Empty;
}
}
/// <summary>
/// ステージの討伐クエストのタイプを取得
/// </summary>
int SubjugationCheck(int stageId, QuestOtukaiInfo[] list)
{
Stagelist s = DATAPOOL.ROOT.Stagelist.findById(stageId);
if (s == null) {
// The area ID shown in the log is the stage ID's first five digits.
CodexUtil.ELog(string.Format("エリア[{0}]に存在しないステージ[{1}]が設定されています", stageId.ToString().Remove(5), stageId));
return 0;
}

// Finds the subjugation errand for this stage in the prebuilt list.
var targetQuest = StageUtil.SubjugationQuestCheck(s, list);
if (targetQuest != null)
{
    // Returns the type of the received quest that owns the errand. FirstOrDefault yields 0 when no
    // such quest is received.
    return DATAPOOL.ROOT.questReceives.quests.Where(x => x.ID == targetQuest.sdata.quest_id).Select(x => x.Quest.type).FirstOrDefault();
}
return 0;
}
public IEnumerator Initialize(List<MapAreaVisibleStateChangeInfo> visibleStateChangeList)
{
//前回使用したIconのDestroy
var keys = this.iconObjDic.Keys;
foreach (var key in keys)
{
// Destroy takes effect at the end of the frame. Waiting one frame lets the old objects go before
// the dictionary is cleared.
Destroy(iconObjDic[key]);
}
yield return null;
iconObjDic.Clear();
List<IObservable<GameObject>> loadList = new List<IObservable<GameObject>>();
// ロードを浪費しない為に
var iconindex = -1;
var discindex = -1;
// Prefabs stay cached across Initialize calls, so each one is loaded at most once per component.
if (this.iconPrefab == null)
{
loadList.Add(AssetLoader.fromAB<GameObject>("Screen/Map/AreaIcon.prefab"));
iconindex = 0;
}
if (this.areaDiscoverPrefab == null)
{
// The discovery prefab is loaded only when some entry asks for a discover effect.
// StartDiscoverArea needs it, so such a call must come after an Initialize that loaded it.
if (visibleStateChangeList.FirstOrDefault(x => x.EffectType == AreaVisibleStateChangeEffectType.DiscoverAreaEffect) != null)
{
loadList.Add(AssetLoader.fromAB<GameObject>("Screen/Map/DiscoveryProduction.prefab"));
// The index is 1 if the icon prefab is also being loaded, otherwise 0.
discindex = loadList.Count - 1;
}
}
if (loadList.Count > 0)
{
// WhenAll returns results in loadList order, so the saved indices pick the right prefab. The
// coroutine resumes only after every load finishes.
yield return Observable.WhenAll(loadList.ToArray()).StartAsCoroutine(go =>
{
if (iconindex != -1)
this.iconPrefab = go[iconindex];
if (discindex != -1)
this.areaDiscoverPrefab = go[discindex];
});
}
}
/// <summary>
/// Needs the area's icon already in iconObjDic, otherwise the lookup throws.
/// </summary>
private GameObject CreateAreaDiscoverObj(GameObject prefab, Arealist areaSd, RectTransform rectTrans)
{
var discoverObj = Instantiate(prefab);
discoverObj.name = areaSd.name + "_area_discover";
var iconObj = discoverObj.GetComponent<DiscoveryBand>();

    // The band sits 70 units above the icon's local position. SetParent with worldPositionStays
    // false keeps that value as a local position under rectTrans.
    var discoverIconPos = iconObjDic[areaSd.ID].transform.localPosition;
    discoverIconPos.y += 70f;
    discoverObj.transform.localPosition = discoverIconPos;
    discoverObj.transform.SetParent(rectTrans.transform, false);
    // "発見" is appended to the area name only in the Japanese build.
    iconObj.SetFont(areaSd.name + (ApplicationManager.IsJpApp ? "発見" : string.Empty));
    iconObj.PlayProduction();
    return discoverObj;
}
public IEnumerator StartDiscoverArea(int areaId, RectTransform rectTrans)
{
Arealist discoveredAreaSd = DATAPOOL.ROOT.Arealist.findById(areaId.ToString());
var discoverObj = CreateAreaDiscoverObj(areaDiscoverPrefab, discoveredAreaSd, rectTrans);
// Waiting for the band's full action time lets a caller yield until the production ends.
yield return new WaitForSeconds(DiscoveryBand.MAX_ACTION_TIME);
}

    /// <summary>
    /// 他のエリアのアイコンを生成
    /// </summary>
public void GenerateAreaIcons(List<Arealist> areaList, List<AreaIconInfo> areaIconList, Maplist mapSd, RectTransform mapScrollArea, RectTransform mapScrollRect, List<MapAreaVisibleStateChangeInfo> visibleStateChangeList)
{
    // Mapのサイズを覚えておく
    mapScrollAreaCopy = mapScrollArea;
    
    // エリアアイコンを追加する
    for(var i = 0; i < areaList.Count; i++) {
        Arealist areaSd = areaList[i];

        // 見えるかどうかの判定
        if(!UnlockConditionChecker.IsUnlocked(mapSd.ID, areaSd.open_type, areaSd.open_id, areaSd.open_id2))
			continue;

		// Icons here are always created with isNight false. mapScrollRect becomes the rectangle
		// used for the icon's visibility checks.
		AreaIconInfo iconInfo = CreateAreaIcon(areaSd, mapSd, mapScrollRect, false);

		// 表示位置を調整する
		MapImageResourceLoader.SetImageObjectPos(iconInfo.gameObject, areaSd.pos_x, areaSd.pos_y, mapScrollArea);

		// 情報を保持
		areaIconList.Add(iconInfo);
        // Registered here so CreateAreaDiscoverObj can find the icon later.
        this.iconObjDic.Add(areaSd.ID, iconInfo.gameObject);

        // Areas with a pending discover effect stay inactive and are not faded in. The others
        // start Appear as an independent coroutine that nothing waits on.
        if(CheckDiscover(areaSd, visibleStateChangeList)){
            iconInfo.gameObject.SetActive(false);
        }else{
            Observable.FromCoroutine(() => iconInfo.Appear()).StartAsCoroutine();
        }
    }
}

    /// <summary>
    /// Returns true if any change entry is a discover effect for this area.
    /// </summary>
    private bool CheckDiscover(Arealist areadata, List<MapAreaVisibleStateChangeInfo> visibleStateChangeList){
        for (int i = 0; i < visibleStateChangeList.Count; i++)
        {
            if (visibleStateChangeList[i].EffectType == AreaVisibleStateChangeEffectType.DiscoverAreaEffect
                && visibleStateChangeList[i].AreaId == areadata.ID)
            {
                return true;
            }
        }
        return false;
    }

/// <summary>
/// モザイクの下にあるアイコン
/// </summary>
public IEnumerator GenerateUnderMosaic(List<Arealist> areaList, List<AreaIconInfo> areaIconList, Maplist mapSd, RectTransform mapScrollArea, bool isNight, List<MapAreaVisibleStateChangeInfo> visibleStateChangeList)
{
// Only areas awaiting a discover effect get icons here.
var discoverAreaList = visibleStateChangeList.Where(x => x.EffectType == AreaVisibleStateChangeEffectType.DiscoverAreaEffect).ToList();
foreach (var info in discoverAreaList)
{
// Change entries whose area is not in areaList are logged and skipped.
Arealist areaSd = areaList.FirstOrDefault(x => x.ID == info.AreaId);
if (areaSd == null)
{
CodexUtil.ELog("AreaIdError " + info.AreaId);
continue;
}
// エリアアイコンを生成
AreaIconInfo iconInfo = CreateAreaIcon(areaSd, mapSd, mapScrollArea, isNight);

        // 表示位置を調整する
        MapImageResourceLoader.SetImageObjectPos(iconInfo.gameObject, areaSd.pos_x, areaSd.pos_y, mapScrollArea);

        // 情報を保持
        areaIconList.Add(iconInfo);
        // In this path mapScrollArea also serves as the icon's visibility rectangle.
        this.iconObjDic.Add(areaSd.ID, iconInfo.gameObject);
    }
    // No yields, so all the work happens on the first step of the coroutine.
    yield break;
}

/// <summary>
/// Mosaicの上にあるIcon
/// 状態が変化しやすい（フエールなど）
/// </summary>
public IEnumerator GenerateOnMosaic(List<Arealist> areaList, List<AreaIconInfo> areaIconList, Maplist mapSd, RectTransform mapScrollArea, RectTransform mapScrollRect, bool isNight)
{
    // Mapのサイズを覚えておく
    mapScrollAreaCopy = mapScrollArea;

    // エリアアイコンを追加する
    for(var i = 0; i < areaList.Count; i++) {

        Arealist areaSd = areaList[i];
        // Skips areas already in the caller's list, for example those created by
        // GenerateUnderMosaic. This also keeps iconObjDic.Add from throwing.
        var alreadyGeneratedIcon = areaIconList.FirstOrDefault(x => x.AreaId == areaSd.ID);
        if(alreadyGeneratedIcon != null) continue;
        // 見えるかどうかの判定
        if(!UnlockConditionChecker.IsUnlocked(mapSd.ID, areaSd.open_type, areaSd.open_id, areaSd.open_id2)) 
			continue;

		AreaIconInfo iconInfo = CreateAreaIcon(areaSd, mapSd, mapScrollRect, isNight);

		// 表示位置を調整する
		MapImageResourceLoader.SetImageObjectPos(iconInfo.gameObject, areaSd.pos_x, areaSd.pos_y, mapScrollArea);

		// 情報を保持
		areaIconList.Add(iconInfo);
        this.iconObjDic.Add(areaSd.ID, iconInfo.gameObject);
	}
    yield break;
}
    
    AreaIconInfo CreateAreaIcon(Arealist areaSd, Maplist mapSd, RectTransform mapScrollRect, bool isNight){
        // iconPrefab must already be loaded by Initialize.
        GameObject iconObj = Instantiate(iconPrefab);
		iconObj.name = areaSd.ID.ToString() + areaSd.name;
		
		Image iconImage = iconObj.GetComponent<Image>();
		
		area_t areaTable = null;
		// The area progress entry is left null if map data is absent, the map is not found, or it
		// has no entry for this area.
		if (DATAPOOL.ROOT.map != null) {
			map_t mapTable = DATAPOOL.ROOT.map.FirstOrDefault(x => x.map_id == mapSd.ID);
			if (mapTable != null && mapTable.area != null)
				areaTable = mapTable.area.FirstOrDefault(a => a.id == areaSd.ID);
		}
        
		int questType = 0;
		// GetAreaIconName fills questType through ref, and the same value is stored on the icon
		// below.
		iconImage.sprite = SpriteLoader.loadSprite(GetAreaIconName(areaSd, areaTable, ref questType, isNight));
		// Sizes the image to the newly assigned sprite.
		iconImage.SetNativeSize();
        
		AreaIconInfo areaIconInfo = iconObj.GetComponent<AreaIconInfo>();
		areaIconInfo.areaName = areaSd.name;
		areaIconInfo.AreaId = areaSd.ID;
		areaIconInfo.MapId = mapSd.ID;
		areaIconInfo.PosX = areaSd.pos_x;
		areaIconInfo.PosY = areaSd.pos_y;
		areaIconInfo.QuestType = questType;
        areaIconInfo.MapScrollRect = mapScrollRect;
        
		bool isCleared = false;
		if (areaTable != null)
			isCleared = UnlockConditionChecker.IsClearedArea(areaTable, areaSd);

		AreaIconAnimation iconAni = iconObj.GetComponent<AreaIconAnimation>();
		// Uncleared areas animate. Cleared areas have their effect disabled.
		if (!isCleared)
			iconAni.StartAnimation();
		else
			iconAni.DisableEffect();

		// The cleared mark shows only when no quest suffix applies. For example, a cleared area
		// with questType 2 gets the "_sub" sprite and no mark.
		areaIconInfo.SetVisibleClearedMark(isCleared && questType == 0);
        return areaIconInfo;
    }
}
}
