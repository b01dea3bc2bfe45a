/*
 * Builds and drives a scrollable, zoomable map view. It loads day or night texture tiles into a
 * one- or two-row layout and spawns clouds once per component. On each LoadImages call it rebuilds
 * area, quest, tracking-arrow and treasure icons, but only when the open areas or quests differ
 * from the previous call. LoadImages must run before PlayDiscoveryEffect, because it fills the
 * visibility-change list that the effect consumes entry by entry while panning to each area. The
 * camera helpers turn map pixel coordinates, whose y grows downward, into anchored positions of
 * the scroll content and clamp them to the map size recorded by LoadMapImage. Destruction is
 * published to ISpriteUser observers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.Events;
using Datapool;
using Datapool.Staticdata;
using UniRx;
using Unity.Linq;
using Cross;

namespace Codex
{
	public class MapImageResourceLoader : MonoBehaviour, ISpriteUser
	{
		// 画像リソーススへのパス
		private const string MAP_IMAGE_DAYTIME = "IMG/Map/map{0}_img{1}.png";
		/// <summary>
		/// Both formats take the map ID as {0} and a tile number starting at 1 as {1}; LoadMapImage
		/// picks the night format when isNight is true.
		/// </summary>
		private const string MAP_IMAGE_NIGHTTIME = "IMG/Map/map{0}_img{1}_night.png";

		/// <summary>
		/// Content holding the tiles: its localScale is the zoom, and its anchored position is what
		/// the camera helpers move and clamp.
		/// </summary>
		[SerializeField] private RectTransform MapScrollArea;
		/// <summary>
		/// Viewport rectangle: half its sizeDelta is the centre offset, and its rect size limits
		/// how far the content may scroll.
		/// </summary>
		[SerializeField] private RectTransform MapScrollerRect;
		public RectTransform ScrollRect
		{
			get
			{
				return MapScrollerRect;
			}
			set
			{
				MapScrollerRect = value;
			}
		}

		[SerializeField] private RectTransform IconConteiner;
		private CanvasGroup iconCanvas = null;
		public CanvasGroup IconBaseCanvas
		{
			get
			{
				// Adds the CanvasGroup on first access and caches it, so the whole icon container
				// fades as one group.
				return this.iconCanvas ?? (this.iconCanvas = IconConteiner.gameObject.SafeAddComponent<CanvasGroup>());
			}
		}

		/// <summary>
		/// Tile rows in top-to-bottom order; SetupMapImageLayout fills it from the two serialized
		/// rows and drops the second when only one row is needed.
		/// </summary>
		private List<HorizontalLayoutGroup> mapImageHorizontalLayoutGroupList = new List<HorizontalLayoutGroup>();
		[SerializeField] private VerticalLayoutGroup MapImageVerticalLayoutGroup;
		[SerializeField] private HorizontalLayoutGroup MapImageHorizontalLayoutGroupFirstLine;
		[SerializeField] private HorizontalLayoutGroup MapImageHorizontalLayoutGroupSecondLine;

		//画面
		public IMapScreen MapScreenInterface;

		//アイコン生成オブジェクト
		[SerializeField] private TreasureIconGenerator TreasureIconGeneratorObj;
		[SerializeField] private AreaIconGenerator AreaIconGeneratorObj;
		[SerializeField] private MosaicGenerator MosaicGeneratorObj;
		[SerializeField] private QuestIconGenerator QuestIconGeneratorObj;

		//イベント発生位置追跡
		[SerializeField] private EventPositionTrackingArrowGenerator EventPosTrackingArrowGeneratorObj;

		//エリアリストデータ
		List<AreaIconInfo> areaIconList = new List<AreaIconInfo>();
		[SerializeField] private RectTransform EventPosTrackingAreaRect;
		private CanvasGroup trackingGroup = null;
		public CanvasGroup TrackingGroup
		{
			get
			{
				return this.trackingGroup ?? (this.trackingGroup = this.EventPosTrackingAreaRect.gameObject.SafeAddComponent<CanvasGroup>());
			}
		}


		//雲画像
		[SerializeField] private CloudGenerator cloudgenerator;

		[SerializeField] private Image ClearMask;

		//1枚の画像のサイズ(横)
		private readonly float MapOneImageWith = 2048f;

		//1枚の画像のサイズ(縦)
		private readonly float MapOneImageHeight = 1024f;

		//x軸の画像の枚数
		int mapGridX = 1;

		//y軸の画像の枚数
		int mapGridY = 1;
		//カメラ移動時間
		private readonly float CameraMoveDuration = 1.0f;

		//マップのレイアウト
		private float mapw;
		/// <summary>
		/// Together with mapw, the map size in pixels at scale 1, recorded by LoadMapImage and read
		/// by both clamping methods, so the clamps see zero until a map has been loaded.
		/// </summary>
		private float maph;

		//エリアを生成したかどうか
		private bool isAreaCreate = false;

		//エリア解放情報
		private List<MapAreaVisibleStateChangeInfo> visibleStateChangeList = new List<MapAreaVisibleStateChangeInfo>();
		//回収したエリアリスト
		private List<int> lastAreaIds = new List<int>();

		//回収したクエストリスト
		private List<OtukaiMapState> lastQuestList = new List<OtukaiMapState>();

		//大改産アイコン出現時間
		public static float MapIconAppearanceTime;

		#region LoadImages
		public IEnumerator LoadImages(Maplist map, List<Arealist> areaList, List<Treasurelist> treasureList, treasure_t[] treasures, bool isNight, float mapIconAppearanceTime)
		{
			// Any null input hides the clear mask and ends the load with nothing built.
			if (map == null || areaList == null || treasureList == null)
			{
				ClearMask.gameObject.SetActive(false);
				yield break;
			}

			ClearMask.gameObject.SetActive(true);

			// Stored in a static field shared by every instance; PlayDiscoveryEffectCore later
			// overwrites it with 0.2 before showing a discovered area icon.
			MapIconAppearanceTime = mapIconAppearanceTime;
			//まだマップを生成していなければ
			if (!isAreaCreate)
			{
				//マップ画像の生成と配置
				yield return Observable.FromCoroutine(() => LoadMapImage(map, isNight)).StartAsCoroutine();

				//雲の生成
				cloudgenerator.Initialize(map, MapScrollArea);
				cloudgenerator.GenerateClouds();
				// Tiles and clouds are built once per component; later calls only refresh the
				// icons.
				isAreaCreate = true;
			}

			//エリア解放状態の変化をチェックする
			List<MapAreaVisibleState> previousAreaVisibleStateList = AreaVisibleStateChecker.LoadPreviousAreaVisibleState(map.ID);
			List<MapAreaVisibleState> currentAreaVisibleStateList = AreaVisibleStateChecker.GetCurrentAreaOpenState(map.ID);
			visibleStateChangeList = AreaVisibleStateChecker.GetAreaVisibleStateChange(previousAreaVisibleStateList, currentAreaVisibleStateList);
			// Writing the current state back after the diff means the next call compares against
			// this one.
			AreaVisibleStateChecker.WriteAreaVisibleState(map.ID, currentAreaVisibleStateList);

			// Different counts force a rebuild; equal counts rebuild only if some current open
			// area ID is missing from the previous list. On the first call lastAreaIds is empty,
			// so zero open areas plus zero quests take the no-update exit and no icons are built.
			List<int> currentareaids = GetOpenAreaIds(currentAreaVisibleStateList);
			bool needupdate = false;
			//元々のlastAreaIdsに無いものを起動したらupdate
			if (currentareaids.Count == lastAreaIds.Count)
			{
				for (int i = 0; i < currentareaids.Count; i++)
				{
					if (!lastAreaIds.Contains(currentareaids[i]))
					{
						needupdate = true;
						break;
					}
				}
			}
			else
			{
				needupdate = true;
			}

			// Replaced before the early exit, so the next call always compares against the latest
			// state.
			lastAreaIds = currentareaids;

			// Quests follow the same rule, with each current quest matched against the previous
			// list by CheckQuestState.
			List<OtukaiMapState> currentquestlist = QuestIconGeneratorObj.GetQuestList(map);
			if (currentquestlist.Count == lastQuestList.Count)
			{
				for (int i = 0; i < currentquestlist.Count; i++)
				{
					if (!CheckQuestState(currentquestlist[i]))
					{
						needupdate = true;
						break;
					}
				}
			}
			else
			{
				needupdate = true;
			}

			lastQuestList = currentquestlist;

			//エリアに状態の変化が発生した場合
			if (!needupdate)
			{
				CodexUtil.DLog("MapImageResourceLoader( NO NEED UPDATE )");

				ClearMask.gameObject.SetActive(false);
				yield break;
			}
			//エリア開放状態の画像を全部でも非表示にして透明化させる
			yield return Observable.FromCoroutine(() => AreaIconGeneratorObj.Initialize(visibleStateChangeList)).StartAsCoroutine();
			areaIconList = new List<AreaIconInfo>();
			#region エリア画像の大初期配置
			//エリア画像の大初期配置
			AreaIconGeneratorObj.GenerateAreaIcons(areaList, areaIconList, map, IconConteiner, EventPosTrackingAreaRect, visibleStateChangeList);

			#endregion

			List<QuestIconInfo> questIconList = new List<QuestIconInfo>();

			yield return Observable.FromCoroutine(() => QuestIconGeneratorObj.Generate(questIconList, currentquestlist, IconConteiner, EventPosTrackingAreaRect, MapScreenInterface)).StartAsCoroutine();
			// Arrows use the quest icons filled by the previous step and the area icons whose
			// QuestType is non-zero, so quest generation has to finish first.
			yield return Observable.FromCoroutine(() => EventPosTrackingArrowGeneratorObj.Generate(questIconList, areaIconList.Where(x => x.QuestType != 0).ToList<AreaIconInfo>(), EventPosTrackingAreaRect)).StartAsCoroutine();



			List<TreasureIconInfo> treasureIconList = new List<TreasureIconInfo>();
			#region 宝箱の初期配置
			//宝箱の初期配置
			yield return Observable.FromCoroutine(() => TreasureIconGeneratorObj.Generate(treasureList, treasures, map, treasureIconList, IconConteiner)).StartAsCoroutine();

			#endregion

			//エリア解放によって誰かのフリーミッション(全部ではない)が起動される可能性があるため
			//演出が無い時でもトラッキング矢印を表示させるための処理
			if (visibleStateChangeList.Count > 0)
			{
				//エリア画像を完全に表示させる
				this.IconBaseCanvas.alpha = 1.0f;
			}

			// Screen touch is switched off only when no area changed visibility.
			if (visibleStateChangeList.Count <= 0)
			{
				ScreenManager.Instance.SetScreenTouchEnable(false);
			}

			// Reached only after a rebuild; the two earlier exits hide the mask themselves.
			ClearMask.gameObject.SetActive(false);
		}

		#endregion
		#region DiscoveryEffect
		/// <summary>
		/// Wraps the coroutine so callers can subscribe; the work runs on subscription and
		/// completes at once when LoadImages found no visibility changes.
		/// </summary>
		public IObservable<Unit> PlayDiscoveryEffect()
		{
			return Observable.FromCoroutine(() => PlayDiscoveryEffectCore());
		}


		private IEnumerator PlayDiscoveryEffectCore()
		{
			//アニメーションがなければ処理せずに通る
			if (visibleStateChangeList.NullOrEmpty())
			{
				yield break;
			}

			// Consumes the list from its head, so a second call after it finishes has nothing to
			// play until LoadImages refills the list.
			while (visibleStateChangeList.Count > 0)
			{
				//演出を行うエリアの順番を取得する
				MapAreaVisibleStateChangeInfo info = visibleStateChangeList.First();

				//座標位置を指定する
				Arealist areaSd = DatapoolFinderEx.findById(DATAPOOL.ROOT.Arealist, info.AreaId.ToString());
				// Pans to the area's static position and waits the same duration, so the tween
				// ends before any effect starts.
				SetCameraPos(areaSd.pos_x, areaSd.pos_y, CameraMoveDuration);
				yield return new WaitForSeconds(CameraMoveDuration);


				#region 演出
				//演出ありの場合:エリア新規開放 + アリエナイやつを見つける演出
				if (info.EffectType == AreaVisibleStateChangeEffectType.DiscoverAreaEffect)
				{
					//演出に入る前に開いたエリアIDを保存しておくことで、後の処理に影響を出さないようにしている
					TemporarilySaved.SetLastAreaId(info.AreaId);

					//エリアアイコンを「なにかを見つけた演出」段階にさせる
					List<AreaIconInfo> areaicon = areaIconList.Where(x => x.AreaId == info.AreaId).ToList();
					if (areaicon != null && areaicon.Count > 0)
					{
						// Written to the shared static field, so the shorter time also stays in
						// effect for later readers; Appear is started without waiting for it.
						MapIconAppearanceTime = 0.2f;
						areaicon[0].gameObject.SetActive(true);
						Observable.FromCoroutine(() => areaicon[0].Appear()).StartAsCoroutine();
					}

					// Waits for the discovery animation before the entry is removed; entries of
					// other effect types only get the camera move.
					yield return Observable.FromCoroutine(() => AreaIconGeneratorObj.StartDiscoverArea(info.AreaId, IconConteiner)).StartAsCoroutine();
				}
				#endregion
				visibleStateChangeList.RemoveAt(0);
			}
		}
		#endregion


		#region LoadMapImage()
		public IEnumerator LoadMapImage(Maplist map, bool isNight)
		{
			//一シーン、マップに一度だけ処理する
			mapw = map.map_width;
			maph = map.map_height;
			// Tile counts round up: a 3000 x 1024 map gives ceil(3000/2048)=2 by
			// ceil(1024/1024)=1, so tiles 1 and 2 are requested.
			mapGridX = Mathf.CeilToInt((map.map_width / MapOneImageWith));
			mapGridY = Mathf.CeilToInt((map.map_height / MapOneImageHeight));
			int imageNum = mapGridX * mapGridY;

			List<Texture2D> mapImagesList = new List<Texture2D>();

			for (int i = 0; i < imageNum; i++)
			{
				#region テクスチャーの読み込み
				string imagepath = string.Format(!isNight ? MAP_IMAGE_DAYTIME : MAP_IMAGE_NIGHTTIME, map.ID, i + 1);
				// Tiles load one after another and are appended in load order, which
				// SetupMapImageLayout lays out row by row.
				yield return AssetLoader.fromAB<Texture2D>(imagepath).StartAsCoroutine((texture) =>
				{
					mapImagesList.Add(texture);
				});
				#endregion
			}
			#region レイアウトの設定
			yield return Observable.FromCoroutine(() => SetupMapImageLayout(map, mapImagesList)).StartAsCoroutine();
			#endregion
		}
		#endregion

		#region SetupMapImageLayout()
		private IEnumerator SetupMapImageLayout(Maplist map, IList<Texture2D> mapImagesList)
		{
			if (map == null || mapImagesList == null || mapImagesList.Count == 0)
			{
				yield break;
			}

			#region エラーチェック
			// Only two serialized rows exist, and columns are likewise capped at 2, so larger
			// grids return without building anything.
			if (mapGridX < 0 || 2 < mapGridX || mapGridY < 0 || 2 < mapGridY)
			{
				yield break;
			}
			// If the number of loaded textures differs from the number of grid cells, it logs and
			// leaves the layout untouched.
			if (mapImagesList.Count != mapGridX * mapGridY)
			{
				CodexUtil.ELog("TextureNumError");
				yield break;
			}
			#endregion

			#region マップ生成の土台を作成する
			MapScrollArea.sizeDelta = new Vector2(map.map_width, map.map_height);

			Vector2 oneGridTextureSize = Vector2.zero;
			oneGridTextureSize.x = MapOneImageWith;
			oneGridTextureSize.y = MapOneImageHeight;

			RectTransform verticalRectTransform = MapImageVerticalLayoutGroup.GetComponent<RectTransform>();
			// Sized to whole tiles: for example, 2 x 1 gives 4096 x 1024, which can exceed the map
			// size set on the scroll area above.
			Vector2 verticalRectSize = new Vector2(oneGridTextureSize.x * mapGridX, oneGridTextureSize.y * mapGridY);
			verticalRectTransform.sizeDelta = verticalRectSize;

			mapImageHorizontalLayoutGroupList.Add(MapImageHorizontalLayoutGroupFirstLine);
			mapImageHorizontalLayoutGroupList.Add(MapImageHorizontalLayoutGroupSecondLine);

			//二段目のみ削除
			if (mapGridY == 1 && MapImageHorizontalLayoutGroupSecondLine != null)
			{
				// With a single row, the second row is destroyed and removed, so indexing by
				// vertical never reaches it.
				Destroy(MapImageHorizontalLayoutGroupSecondLine.gameObject);
				mapImageHorizontalLayoutGroupList.Remove(MapImageHorizontalLayoutGroupSecondLine);
				MapImageHorizontalLayoutGroupSecondLine = null;
			}

			#endregion

			#region テクスチャーを貼り付ける親を作成し、テクスチャーを当てる
			int imageIndex = 0; //テクスチャーを取得するindex
			for (int vertical = 0; vertical < mapGridY; vertical++)
			{
				HorizontalLayoutGroup horizontalLayoutGroup = mapImageHorizontalLayoutGroupList[vertical];

				RawImage[] images = horizontalLayoutGroup.GetComponentsInChildren<RawImage>();

				for (int horizonal = 0; horizonal < mapGridX; horizonal++)
				{
					Texture2D texture = mapImagesList[imageIndex++];
					GameObject imageObj = null;
					RawImage rawImage = null;
					// Existing RawImage children are reused only when their count equals the
					// column count; otherwise a new RawImage object is added for each tile beside
					// any existing ones.
					if (images.Count() == mapGridX)
					{
						imageObj = images[horizonal].gameObject;
						rawImage = imageObj.GetComponent<RawImage>();
					}
					else
					{
						imageObj = new GameObject(texture.name);
						rawImage = imageObj.AddComponent<RawImage>();
						imageObj.transform.SetParent(horizontalLayoutGroup.transform);
						imageObj.transform.localPosition = Vector3.zero;
						imageObj.transform.localScale = Vector3.one;
					}

					if (rawImage != null)
					{
						rawImage.texture = texture;
					}
				}
			}
			#endregion
		}
		#endregion

		#region SetCameraPos()
		/// <summary>
		/// Centres map point (x, y) in the viewport at the current scale, then clamps. With
		/// viewport 1000 x 600, scale 1, point (1500, 400) and a 2048 x 1024 map: the target is
		/// (-(1500-500), 400-300) = (-1000, 100), and the X range [-1048, 0] and Y range [0, 424]
		/// leave it unchanged.
		/// </summary>
		public void SetCameraPos(int x, int y, float duration)
		{

			float currentscale = MapScrollArea.localScale.x;
			Vector2 basePos = MapScrollerRect.sizeDelta / 2;
			Vector2 calcputPos = new Vector2(x, y);
			Vector2 calcputPos2 = calcputPos * currentscale;
			Vector2 buff = new Vector2(-(calcputPos2.x - basePos.x), calcputPos2.y - basePos.y);
			float outPosX = buff.x;
			float outPosY = buff.y;
			float outMaxX = -(this.mapw * currentscale - MapScrollerRect.rect.width);
			float outMaxY = this.maph * currentscale - MapScrollerRect.rect.height;

			if (0 < outPosX)
			{
				outPosX = 0;
			}

			// This check runs after the upper bound, so when the map is narrower than the viewport
			// outMaxX is positive and wins; the Y clamp likewise ends at outMaxY.
			if (outPosX < outMaxX)
			{
				outPosX = outMaxX;
			}

			if (outPosY < 0)
			{
				outPosY = 0;
			}

			if (outMaxY < outPosY)
			{
				outPosY = outMaxY;
			}

			MapScrollArea.DOAnchorPos(new Vector2(outPosX, outPosY), duration);
		}
		#endregion

		#region SetInitialCameraPos()
		//初期座標を設定(StartMapScreen()の一番最後で行うこと)
		public void SetInitializeCameraPos(Maplist map)
		{
			// Applies only while the content's x is exactly 0, meaning it has not been moved
			// horizontally; a zero duration makes the tween instant.
			if (this.MapScrollArea.localPosition.x == 0)
			{
				this.SetCameraPos(map.camera_pos_x, map.camera_pos_y, 0f);
			}
		}
		#endregion

		#region SetScale()
		/// <summary>
		/// Rescales around the viewport centre. With old scale 1, position (-1000, 100),
		/// half-viewport (500, 300) and new scale 2: startPos is (-1500, 400), it scales to (-3000,
		/// 800), and the new position is (-2500, 500), which is what SetCameraPos gives for the
		/// same map point at scale 2.
		/// </summary>
		public void SetMapScale(float scale)
		{
			// 現在のスケールを取得
			float oldScale = this.MapScrollArea.localScale.x;
			// 中央位置のX,Y座標を取得
			Vector2 oldCenterPos = new Vector2(this.MapScrollArea.localPosition.x, this.MapScrollArea.localPosition.y);
			// マップの中央座標計算用表示エリア半分サイズ位相
			Vector2 centerPos = this.MapScrollerRect.sizeDelta / 2;
			// ScrollRectの座標から、scale１でのマップ中央座標を計算
			Vector2 startPos = new Vector2(oldCenterPos.x - centerPos.x, oldCenterPos.y + centerPos.y);
			// マップScaleを持つ中央座標算出
			Vector2 basePos = startPos / oldScale;
			// 移動後のスケール
			Vector2 newScalePos = basePos * scale;
			// 移動後の中央座標
			Vector2 newCenterPos = new Vector2(newScalePos.x + centerPos.x, newScalePos.y - centerPos.y);

			// No bounds clamp happens here; SetCameraPosScaleRevise can pull the position back
			// inside afterwards.
			this.MapScrollArea.localScale = new Vector3(scale, scale, 1f);
			this.MapScrollArea.localPosition = new Vector3(newCenterPos.x, newCenterPos.y, 1.0f);

		}
		#endregion

		#region SetCameraPosScaleRevise()
		/// <summary>
		/// Clamps the current position with the same bounds as SetCameraPos, but for the given
		/// scale, and applies it directly instead of through a tween; z is set to 1.
		/// </summary>
		public void SetCameraPosScaleRevise(float scale)
		{
			float posX = MapScrollArea.localPosition.x;
			float posY = MapScrollArea.localPosition.y;
			float posMax_X = -(this.mapw * scale - MapScrollerRect.rect.width);
			float posMax_Y = this.maph * scale - MapScrollerRect.rect.height;

			if (0 < posX)
			{
				posX = 0;
			}

			if (posX < posMax_X)
			{
				posX = posMax_X;
			}

			if (posY < 0)
			{
				posY = 0;
			}

			if (posMax_Y < posY)
			{
				posY = posMax_Y;
			}

			this.MapScrollArea.localPosition = new Vector3(posX, posY,1.0f);
		}
		#endregion

		#region SetImageObjectPos()
		/// <summary>
		/// Parents the icon under the given rectangle and places it at map pixel coordinates,
		/// negating y because map y grows downward while anchored y grows upward. The scale is
		/// reset after reparenting.
		/// </summary>
		public static void SetImageObjectPos(GameObject iconObj, int posX, int posY, RectTransform baseRectTransform)
		{
			RectTransform mapPartRectTransform = baseRectTransform.GetComponent<RectTransform>();
			RectTransform mapObjRectTransform = iconObj.GetComponent<RectTransform>();
			mapObjRectTransform.SetParent(mapPartRectTransform.transform);
			mapObjRectTransform.anchoredPosition3D = new Vector3(posX, -posY);
			iconObj.transform.localScale = Vector3.one;
		}
		#endregion

		/// <summary>
		/// Keeps only the VisibleArea entries, in input order.
		/// </summary>
		private List<int> GetOpenAreaIds(List<MapAreaVisibleState> areastate)
		{
			List<int> openareaids = new List<int>();
			for (int i = 0; i < areastate.Count; i++)
			{
				if (areastate[i].VisibleState == AreaVisibleState.VisibleArea)
				{
					openareaids.Add(areastate[i].AreaId);
				}
			}

			return openareaids;
		}

		/// <summary>
		/// Linear search: returns true when any previous quest matches icon type, sprite name, data
		/// ID and quest ID; otherwise false, which forces LoadImages to rebuild.
		/// </summary>
		private bool CheckQuestState(OtukaiMapState mapstate)
		{
			for (int i = 0; i < lastQuestList.Count; i++)
			{
				//mapstateの値とlastQuestList[i]の値を比較することで
				//前回生成時と同じクエストを持っていればmapstateと一致する
				if (lastQuestList[i].icontype != mapstate.icontype) continue;
				if (lastQuestList[i].spritename != mapstate.spritename) continue;
				if (lastQuestList[i].otukaidata.ID != mapstate.otukaidata.ID) continue;
				if (lastQuestList[i].otukaidata.quest_id != mapstate.otukaidata.quest_id) continue;
				//IDがすべて一緒だったら成功
				return true;
			}
			//見つからなかったら失敗
			return false;
		}

		#region OnDestroy
		private Subject<ISpriteUser> onDestroySubject = new Subject<ISpriteUser>();

		public IObservable<ISpriteUser> OnDestroyAsSpriteUserObservable()
		{
			return this.onDestroySubject.AsObservable();
		}

		/// <summary>
		/// Emits this component once, then completes the subject, so observers receive no further
		/// notifications.
		/// </summary>
		void OnDestroy()
		{
			this.onDestroySubject.OnNext(this);
			this.onDestroySubject.OnCompleted();
		}

		#endregion
	}
}
