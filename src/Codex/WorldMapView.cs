/*
 * Runs the world map screen. Before it appears, it loads the unlock-effect sprites and sound,
 * works out which maps are unlocked and which of those the player has not yet seen, and creates
 * the map buttons. Once shown, it plays an opening effect and then an unlock effect for each new
 * map, passing the extended viewed-map list to SetViewMap after each one. It then waits for the
 * first map button click and moves to that map. Touch and the back key stay off during the effects
 * through the setting flag that touchEnable, the click handler and OnBackKeyPressed share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Unity.Linq;
using Datapool.Staticdata;

namespace Codex
{
    /// <summary>
    /// ワールドマップページ
    /// </summary>
    public partial class WorldMapView : ScreenBase
    {
        /// <summary> 新しく開放されたマップ時のSE_ID </summary>
        private const int SE_ID_NEW_MAP = 230;

        /// <summary>
        /// ゼウス大神殿のmap_id
        /// </summary>
        private const int ZEUS_TOWN = 120;

        /// <summary> 制作したボタンを管理する親 </summary>
        [SerializeField]
        private GameObject ButtonLayer;

        /// <summary> マップボタン </summary>
        [SerializeField]
        private GameObject ResMapButton;

        /// <summary> 新しいマップが開かれた時の演出 </summary>
        [SerializeField]
        private GameObject NewMapEffect;

        /// <summary> featherかける用のCanvasGroup </summary>
        [SerializeField]
        private CanvasGroup cGroup;

        /// <summary> 生成したボタン </summary>
        private List<WorldMapCell> buttonList = new List<WorldMapCell>();

        /// <summary> 新規マップ開放の配列 </summary>
        private int[] newMapIds = null;

        /// <summary> 開放されているマップのId配列 </summary>
        private int[] OpendMapIds = null;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield return SpriteLoader.LoadSpriteSheet("NewWorldOpened", this)
                .StartAsCoroutine();

            yield return PreloadEffectSE()
                .StartAsCoroutine();

            // Fills newMapIds, which InitializeScreen later hands to PlayEffect.
            CheckNewMap();

            yield return Observable.FromCoroutine(() =>
            {
                return CreateMapButton();
            })
                .StartAsCoroutine();
            yield break;
        }

        protected override void InitializeScreen()
        {
            ScreenManager.Instance.SetTipsViewBlack(false);
            // AddTo ties the effect coroutine to this object, so it is disposed if the screen is
            // destroyed mid-effect.
            Observable.FromCoroutine(() => PlayEffect(newMapIds))
                .Subscribe()
                .AddTo(gameObject);

            base.InitializeScreen();
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        public override void ViewDidAppear()
        {
        }

        /// <summary>
        /// Blocks raycasts on the shared screen canvas and sets the flag that OnBackKeyPressed
        /// checks, where 1 allows going back and 0 ignores the key.
        /// </summary>
        private void touchEnable(bool enable)
        {
            ScreenManager.Instance.CachedCanvasGroup.blocksRaycasts = enable;
            setting.is_back_key = enable ? 1 : 0;
        }

        private IObservable<int> onClickButtonAsObservable()
        {
            return buttonList.Select(cell => cell.OnClickAsObservable()).Merge();
        }

        private void CheckNewMap()
        {
            // Collects the distinct map ids referenced by non-event area entries and resolves each
            // one to its map record.
            var maplists = DATAPOOL.ROOT.Arealist.Select(x => x.Value).Where(value => value.is_event == 0).Select(value => value.map_id).Distinct().Select(mapId => DatapoolFinderEx.findById<Maplist, int>(DATAPOOL.ROOT.Maplist, mapId)).ToArray();

            var seenIds = maplists
                .Where(map => UnlockConditionChecker.IsUnlocked(map.ID, map.open_type, map.open_id, map.open_id2)).Select(map => map.ID).ToArray();

            // On the first visit nothing counts as new, and only map 101 is recorded as seen and
            // open.
            if (DATAPOOL.ROOT.userdata.view_map == null)
            {
                newMapIds = new int[] { };
                DATAPOOL.ROOT.userdata.view_map = "101";
                OpendMapIds = new int[] { 101 };
            }
            else
            {
                string[] PlayedIds = DATAPOOL.ROOT.userdata.view_map.Split(new[] { ',' });

                // Example: view_map "101,102" with unlocked maps 101, 102 and 103 gives newMapIds
                // [103] and OpendMapIds [101, 102]; ids are matched as strings, so they must
                // appear in view_map exactly as ToString prints them.
                newMapIds = seenIds.Where(mapId => !PlayedIds.Contains(mapId.ToString())).ToArray();
                OpendMapIds = seenIds.Where(x => !newMapIds.Any(y => y == x)).ToArray();
            }
        }

        /// <summary>
        /// マップ解放時の演出を行う
        /// </summary>
        private IEnumerator PlayEffect(int[] ids)
        {
            // With no new maps the effects are skipped and only the click handling below is set
            // up.
            if (ids.NullOrEmpty() == false)
            {
                touchEnable(false);

                SePlayer.Instance.Play(SE_ID_NEW_MAP);
                var anim = ScreenManager.Instance.canvasObject.Add(NewMapEffect).GetComponent<UnityAnimationBase>();
                // Waits for the first end-of-animation signal before removing the effect object.
                yield return anim.onEndAnimation().AsUnitObservable().FirstOrDefault().StartAsCoroutine();
                anim.gameObject.Destroy();

                foreach (var id in ids)
                {
                    if (id == 0) continue;
                    yield return StartCoroutine(UnlockEffect(id));
                }
            }

            // マップボタンが押された時の処理
            onClickButtonAsObservable()
                .FirstOrDefault()
                .Subscribe(mapId =>
                {
                    Codex.CodexUtil.DLog("Map_Id" + mapId);
                    if (mapId != 0)
                    {
                        if (IsDive(mapId))
                        {
                            // The back key stays disabled while the dive effect runs.
                            setting.is_back_key = 0;
                            ScreenManager.Instance.GenerateScreenEffect("DiveEffect", mapId).StartAsCoroutine();
                        }
                        else
                        {
                            ScreenManager.Instance.SetNextScreen(15, mapId).StartAsCoroutine();
                        }
                    }

                })
                .AddTo(gameObject);

            // Runs even when no effects played, so touch is always left enabled once click
            // handling is in place.
            touchEnable(true);
        }

        /// <summary>
        /// マップが開放された時の演出
        /// </summary>
        private IEnumerator UnlockEffect(int Id)
        {
            string OpenIds = string.Empty;
            var map = DatapoolFinderEx.findById<Maplist, int>(DATAPOOL.ROOT.Maplist, Id);

            var button = ButtonLayer.Add(ResMapButton).GetComponent<WorldMapCell>();
            // The button joins buttonList only after its effect finishes, and PlayEffect merges
            // buttonList after every unlock effect, so the new button's clicks are included.
            yield return StartCoroutine(button.PlayEffect(map, UnlockConditionChecker.IsQuestBadgeVisible(map.ID, true)));
            buttonList.Add(button);

            if (DATAPOOL.ROOT.userdata.view_map == null)
            {
                OpenIds = Id.ToString();
            }
            else
            {
                string tmp = DATAPOOL.ROOT.userdata.view_map;
                // Appends to the stored comma list, e.g. "101,102" plus 103 gives "101,102,103".
                OpenIds = tmp + ("," + Id.ToString());
            }
            yield return ObservableJRpc.SetViewMap(OpenIds).StartAsCoroutine();
        }

        /// <summary>
        /// ダイブ演出の判定
        /// </summary>
        private bool IsDive(int openId)
        {
            // The dive effect plays only when moving into or out of map 120: 120 to 101 and 101 to
            // 120 dive, while 120 to 120 and 101 to 102 do not. The target is also stored as the
            // current map, so each call changes the result of the next one.
            var isDive = false;

            if (TemporarilySaved.mapId == ZEUS_TOWN)
            {
                isDive = openId != ZEUS_TOWN;
            }
            else
            {
                isDive = openId == ZEUS_TOWN;
            }

            TemporarilySaved.mapId = openId;

            return isDive;
        }

        /// <summary>
        /// 開放演出が発生した際に必要になるSEをプリロードする
        /// </summary>
        private IObservable<Unit> PreloadEffectSE()
        {
            int[] seIds = { SE_ID_NEW_MAP };

            // WhenAll completes once every listed sound has loaded; with the single id here it
            // waits for that one load.
            return Observable.WhenAll(seIds.Select(seId => SePlayer.Instance.LoadAsync(seId, false)));
        }

        public override void OnBackKeyPressed()
        {
            // Going back is allowed only when the flag is 1; touchEnable(false) and a dive set it
            // to 0.
            if (setting.is_back_key == 1)
            {
                ScreenManager.Instance.OnBackPressed();
                base.OnBackKeyPressed();
            }
        }
    }
}
