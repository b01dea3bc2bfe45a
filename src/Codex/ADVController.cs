/*
 * Runs a scripted adventure scene. ADVStart locks screen input, starts looping music, records the
 * scene number and player name, and starts LoadData. LoadData parses the scene's JSON into page
 * records, fills gaps and placeholders, builds the screen, preloads character sprites and shadow
 * materials into caches that GetCharacterSprite and GetCharacterMaterial serve, wires the skip
 * button, then runs SetData. SetData walks pages by the screen's currentIndex until a finish
 * command or a skip calls EndAdventure, which restores music and input, publishes the result
 * outside debug runs, destroys the screen and clears the caches.
 */
namespace Codex
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using OBC;
    using DrareLin.Util;
    using Datapool.Staticdata;
    using System.Linq;
    using Unity.Linq;
    using Newtonsoft.Json;
    using YieldUtil;
    using UniRx;
    using UnityEngine.UI;
    using DrareLin.Screen;
    /// <summary>
    /// The fields hold the state of the current run. A new ADVStart overwrites sceneId and the page
    /// array, while the caches stay filled until UnloadResources empties them.
    /// </summary>
    public class ADVController : SingletonBase<ADVController>
    {
        public const float spd = 0.03f; 
        public const float animeSpd = 0.3f; 

        /// <summary>
        /// ADVで再生したいデータを入れる配列
        /// </summary>
        ADVData[] _advSceneData = null;

        /// <summary>
        /// Set by ADVStart. LoadData looks up the script under "M" plus this number, and
        /// EndAdventure publishes it.
        /// </summary>
        int sceneId = 0;
        bool isPlayADV = false;
        public bool IsPlayADV
        {
            get { return isPlayADV; }
            private set { isPlayADV = value; }
        }

        ADVScreen _advScreen = null;
        /// <summary>
        /// Skip-button subscription. LoadData disposes any earlier one before subscribing again, so
        /// each run keeps a single subscription.
        /// </summary>
        System.IDisposable OnEndDisposer = null;

        [TooltipAttribute("再生したいシナリオIDを入力 !mは無視して数字だけね")]
        public int testPlayId = 1001;

        bool isDebug = false;

        [ButtonAttribute("testPlay", "ScenarioPlay")]
        public int ScenarioPlay = 0;

        /// <summary>
        /// Inspector button action. isDebug makes EndAdventure tear down without publishing the end
        /// event.
        /// </summary>
        public void testPlay()
        {
            isDebug = true;
            ADVStart(testPlayId);
        }


        Subject<Unit> ADVStartSubject = new Subject<Unit>();
        public IObservable<Unit> ADVStartEventAsObservable()
        {
            // Publish().RefCount() lets all observers of one returned stream share a single
            // subscription to the subject. Each call builds a new shared wrapper.
            return ADVStartSubject.AsObservable().Publish().RefCount();
        }

        Subject<int[]> ADVEndSubject = new Subject<int[]>();
        public IObservable<int[]> ADVEndEventAsObservable()
        {
            // Observers get a two-element array holding the scene number and the screen's
            // openQuestId.
            return ADVEndSubject.AsObservable().Publish().RefCount();
        }

        /// <summary>
        /// Distinct character ids that appear with a nonzero face id on some page of the current
        /// scene. LoadImages consults it, and UnloadResources resets it to empty.
        /// </summary>
        int[] loadFaceDiffId;
        /// <summary>
        /// ロード済みの画像を記録しておく
        /// </summary>
        List<int> cachedImageId = new List<int>();

        /// <summary>
        /// キャラクター画像をキャッシュする辞書
        /// Keyは画像に付いている固有ID
        /// </summary>
        Dictionary<string, Sprite> characterImageCache = new Dictionary<string, Sprite>();

        /// <summary>
        /// キャラクター画像をキャッシュする辞書
        /// Keyは画像に付いている固有ID
        /// </summary>
        Dictionary<string, Material> characterMaterialCache = new Dictionary<string, Material>();

        /// <summary>
        /// 主人公の名前
        /// </summary>
        string playerName = "ガーディアン来栖";

        /// <summary>
        /// A miss returns null without logging.
        /// </summary>
        public Sprite GetCharacterSprite(string charFileName)
        {
            if (characterImageCache.ContainsKey(charFileName))
            {
                return characterImageCache[charFileName];
            }
            return null;
        }
        /// <summary>
        /// Materials are cached only for characters whose is_visible_shadow is 1, so a miss logs an
        /// error and returns null.
        /// </summary>
        public Material GetCharacterMaterial(string charFileName)
        {
            if (characterMaterialCache.ContainsKey(charFileName))
            {
                return characterMaterialCache[charFileName];
            }
            CodexUtil.DError($"[Name]{charFileName}のMaterialをキャッシュしていません");
            return null;
        }

        /// <summary>
        /// Order matters. sceneId and playerName are set before StartCoroutine, which runs LoadData
        /// synchronously up to its first yield, and that includes ReplaceMessage. Start-event
        /// subscribers are notified before any loading.
        /// </summary>
        public void ADVStart(int SceneID)
        {
            //ADV中は画面を操作できないようにする
            SingletonBase<ScreenManager>.Instance.CachedCanvasGroup.interactable = false;

            var bgm = DATAPOOL.ROOT.Bgm.findById(9);
            // The music loads asynchronously, and looping playback begins once that finishes,
            // independent of the scene loading below.
            SingletonBase<BGMPlayer>.Instance.LoadLoop(bgm.name, false).ToObservable().StartAsCoroutine(_ =>
            {
                //再生開始
                SingletonBase<BGMPlayer>.Instance.LoopPlayStart();
            });

            sceneId = SceneID;
            ADVStartSubject.OnNext(Unit.Default);
            playerName = DATAPOOL.ROOT.userdata.name;
            StartCoroutine(LoadData());
            IsPlayADV = true;
        }

        IEnumerator LoadData()
        {
            //シナリオのテキストデータを取得
            string advJson = DATAPOOL.ROOT.adventuretalk_js.findById("M" + sceneId);
            try
            {
                // The JSON is an object keyed per page. Only the values are kept, in the
                // dictionary's enumeration order, and SetData treats that as page order.
                _advSceneData = JsonConvert.DeserializeObject<Dictionary<string, ADVData>>(advJson).Values.ToArray();
            }
            catch (System.Exception ex)
            {
                // Rethrows with the scene number and the original message.
                throw new System.Exception($"[sceneId] :{sceneId} , [ex.Message] :{ex.Message}");
            }


            //データの配列埋め
            foreach (var data in _advSceneData)
            {
                // Padding must come first, because ReplaceMessage calls Replace on message and
                // name, which would throw on null.
                NullPadding(data);
                ReplaceMessage(data);
            }

            //シナリオ再生シーケンスの呼び出し
            GameObject screen = null;
            // After the prefab arrives asynchronously, it is added under this object and kept
            // inactive until images are preloaded.
            yield return AssetLoader.loadPrefab("AdventureScreen").StartAsCoroutine(obj => screen = obj);
            _advScreen = gameObject.Add(screen).GetComponent<ADVScreen>();
            _advScreen.gameObject.SetActive(false);

            //表情変化が起きるキャラクターIDをリストにする
            loadFaceDiffId = _advSceneData.Select(sd => {
                List<int> ret = new List<int>();
                for (int i = 0; i < sd.chara_id.Length; i++)
                {
                    if(sd.chara_id[i] != 0 && sd.chara_faceid[i] != 0)
                    {
                        ret.Add(sd.chara_id[i]);
                    }
                }
                return ret;
            }).SelectMany(x => x).Distinct().ToArray();

            //画像のプリロード
            foreach (var data in _advSceneData)
            {
                // Pages preload one after another. A page that stops early does not stop later
                // pages.
                yield return StartCoroutine(LoadImages(data));
            }

            _advScreen.gameObject.SetActive(true);
            if(OnEndDisposer != null)
            {
                OnEndDisposer.Dispose();
                OnEndDisposer = null;
            }
            // A skip stops every coroutine on this component, including SetData and pending loads,
            // then ends the scene. AddTo also disposes the subscription when this object is
            // destroyed.
            OnEndDisposer = _advScreen.OnSkipButtonObservable().Do(_ =>
            {
                StopAllCoroutines();
                StartCoroutine(EndAdventure());
            }).Subscribe().AddTo(gameObject);
            // LoadData completes only when SetData does.
            yield return StartCoroutine(SetData());
        }


        /// <summary>
        /// Preloads the sprite, and for shadowed characters the material, of each nonzero character
        /// slot on one page.
        /// </summary>
        IEnumerator LoadImages(ADVData data)
        {
            for (int i = 0; i < data.chara_id.Length; i++)
            {
                int charaId = data.chara_id[i];

                if (charaId == 0) continue;
                Adv_chara cData = DATAPOOL.ROOT.Adv_chara.findById(charaId);
                if (cData == null) yield break;

                int characterModeID = 0;
                // Both branches give mode_default when the slot's face id is 0 and the face id
                // otherwise. For example, face 0 gives mode_default and face 4 gives mode 4.
                if(data.chara_faceid[i] == 0 && loadFaceDiffId.Contains(charaId))
                {
                    characterModeID = cData.mode_default;
                }
                else
                {
                    characterModeID = data.chara_faceid[i] == 0
                        ? cData.mode_default
                        : data.chara_faceid[i];
                }
                //charaIdとmodeIDが登録されていないときはスキップ
                if (cData == null || !cData.mode.ContainsKey(characterModeID))
                {
                    // An unknown character or mode ends preloading for this whole page, not only
                    // this slot. A null cData ends it before mode_default is read above.
                    yield break;
                }

                //キャッシュするユニークKEYを作る
                string charIndexStr = charaId.ToString() + characterModeID.ToString();

                //既にキャッシュされていたら早期リターン
                if (cachedImageId.Contains(int.Parse(charIndexStr)))
                {
                    // The key joins the digits as text, so character 12 in mode 3 becomes 123. A
                    // key already seen skips loading.
                    continue;
                }
                else
                {
                    // The key is recorded before loading, so a load that fails below is not
                    // retried during this run.
                    cachedImageId.Add(int.Parse(charIndexStr));
                }
                string CharFileName = cData.mode[characterModeID];

                //キャラクター画像のロード
                Sprite charSprite = null;
                // Waits for the sprite. A null result ends preloading for the rest of this page
                // and caches nothing.
                yield return
                    Observable.Start(() => AssetLoader.load<Sprite>("AdvImage/" + CharFileName)).StartAsCoroutine(sprite => charSprite = sprite);

                if (charSprite == null)
                {
                    yield break;
                }
                // Sprites are keyed by file name, so characters that share a file share one entry.
                characterImageCache[CharFileName] = charSprite;

                if (cData.is_visible_shadow == 1)
                {
                    //マテリアルのロード
                    Material characterMat = null;
                    // An attribute like "!x:y" loses its "!" marks and splits at the colon into x
                    // and y, which pick a variant material. This needs at least two parts. Without
                    // "!", the whole attribute picks the default shadow material.
                    if (cData.face_attribute.Contains("!"))
                    {
                        string[] f = cData.face_attribute.Replace("!", "").Split(':');
                        yield return AssetLoader.loadMaterial(string.Format("Codex/Materials/UnityChan_{0}_Shadow_{1}", f[0], f[1])).StartAsCoroutine(mat => characterMat = mat);
                    }
                    else
                    {
                        yield return AssetLoader.loadMaterial(string.Format("Codex/Materials/UnityChan_{0}_Shadow_Default", cData.face_attribute)).StartAsCoroutine(mat => characterMat = mat);
                    }
                    // Stored even when the load returned null.
                    characterMaterialCache[CharFileName] = characterMat;
                }
                
            }
        }

        /// <summary>
        /// Preloads the page's voice only when IsJpApp is true and the voice id is nonzero.
        /// </summary>
        IEnumerator LoadVoices(ADVData data)
        {
            if (ApplicationManager.IsJpApp && data.voice != 0)
            {
                var voice = DATAPOOL.ROOT.Adv_voice.findById(data.voice);
                yield return StartCoroutine(SingletonBase<VoicePlayer>.Instance.PreLoadAdv(voice.name));
            }
        }


        /// <summary>
        /// フェーズに応じてADVシーンを変化させる
        /// </summary>
        IEnumerator SetData()
        {

            // The index lives on the screen and is read back on every pass. Each pass plays the
            // page at that index and then adds one.
            _advScreen.currentIndex = 0;
            while (_advScreen.currentIndex < _advSceneData.Length)
            {
                _advScreen.DebugInfo(string.Empty);

                //選択肢選んだ後のタップ入力を飛ばす
                if (!_advScreen.isSelectNext)
                {
                    //部分的にスキップする時に選択肢を記録する
                    int jumpCheckId = _advScreen.currentIndex - 1 >= 0 ? _advScreen.currentIndex - 1 : 0;
                    // Checks the previous page, or page 0 on the first pass. A nonzero jump is
                    // taken as a 1-based page ID, so jump 5 sets the index to 4.
                    if(_advSceneData[jumpCheckId].jump != 0)
                    {
                        _advScreen.currentIndex = _advSceneData[jumpCheckId].jump - 1;
                    }
                    //先頭ページ以外ならタップ待ち
                    if (_advSceneData[_advScreen.currentIndex].ID != 1)
                    {
                        //セレクトだったらスキップ
                        if (_advSceneData[_advScreen.currentIndex - 1].command.All(x => x != "COMMAND_SELECT"))
                        {
                            _advScreen.isVisibleWindow.Value = false;
                            yield return _advScreen.OnTapEventObservable().FirstOrDefault().StartAsCoroutine();
                            _advScreen.isTap = false;
                        }
                    }
                }

                //シナリオ終了
                if (_advSceneData[_advScreen.currentIndex].command.Any(x => x == "COMMAND_FINISH"))
                {
                    StopAllCoroutines();
                    StartCoroutine(EndAdventure());
                    yield break;
                }


                //IDの順番にテキストを表示させていく

                //ウェイトイベント
                yield return StartCoroutine(WaitEvent(_advSceneData[_advScreen.currentIndex]));
                //フレーム（ウィンドウ）を消し始める
                yield return StartCoroutine(VisibleWindowEvent(_advSceneData[_advScreen.currentIndex]));

                //選択ページなら
                if (_advSceneData[_advScreen.currentIndex].command.Any(x => x == "COMMAND_SELECT"))
                {
                    // Selection pages hand control to the screen's selection routine instead of
                    // PlayPage.
                    yield return StartCoroutine(_advScreen.CreateSelectScreen(_advSceneData[_advScreen.currentIndex]));
                }
                //通常ページなら
                else
                {

                    // The tap flag is reset and isPlayEnd set true, so the next pass starts clean.
                    yield return StartCoroutine(_advScreen.PlayPage(_advSceneData[_advScreen.currentIndex]));
                    _advScreen.isTap = false;
                    _advScreen.isPlayEnd.Value = true;
                }

                //次のページへ
                _advScreen.currentIndex++;
            }
        }

        /// <summary>
        /// command and command_usepicture become two entries, and a single entry is kept as the
        /// first. The character, lighting and face arrays become three zeros, the texts empty, and
        /// the selection arrays four entries. Arrays present with other lengths stay as they are.
        /// </summary>
        void NullPadding(ADVData data)
        {
            #region NullPadding
            if (data.command == null)
            {
                data.command = new string[2] { string.Empty, string.Empty };
            }
            else if (data.command.Length == 1)
            {
                data.command = new string[2] { data.command[0], string.Empty };
            }

            if (data.command_usepicture == null)
            {
                data.command_usepicture = new string[2] { string.Empty, string.Empty };
            }
            else if (data.command_usepicture.Length == 1)
            {
                data.command_usepicture = new string[2] { data.command_usepicture[0], string.Empty };
            }

            if (data.chara_id == null)
            {
                data.chara_id = new int[3];
            }
            if (data.lighting == null)
            {
                data.lighting = new int[3];
            }
            if (data.chara_faceid == null)
            {
                data.chara_faceid = new int[3];
            }
            if (data.message == null)
            {
                data.message = string.Empty;
            }
            if (data.message_eng == null)
            {
                data.message_eng = string.Empty;
            }
            if (data.name == null)
            {
                data.name = string.Empty;
            }
            if (data.name_eng == null)
            {
                data.name_eng = string.Empty;
            }
            if (data.select == null)
            {
                data.select = new string[4] { string.Empty, string.Empty, string.Empty, string.Empty };
            }
            if (data.select_eng == null)
            {
                data.select_eng = new string[4] { string.Empty, string.Empty, string.Empty, string.Empty };
            }
            if (data.selectjump == null)
            {
                data.selectjump = new int[4];
            }
            #endregion
        }

        /// <summary>
        /// Fixed placeholders are replaced first, then $PLAYER$ with the name read in ADVStart.
        /// Only message and name change, and the English fields are left untouched.
        /// </summary>
        void ReplaceMessage(ADVData data)
        {
            //本文中の絶対固定置き換え
            data.message = data.message.Replace("$GUARDIAN$", "りっち");
            data.message = data.message.Replace("$ITEM$", "いいアイテム");

            //主人公の名前置換
            data.message = data.message.Replace("$PLAYER$", playerName);
            data.name = data.name.Replace("$PLAYER$", playerName);
        }

        /// <summary>
        /// Music and input are restored first. Debug runs destroy the screen and clear caches
        /// without publishing. Normal runs publish the scene number and openQuestId before
        /// destroying.
        /// </summary>
        IEnumerator EndAdventure()
        {
            //BGM再生
            var bgmData = DATAPOOL.ROOT.Bgm.findById(6);
            SingletonBase<BGMPlayer>.Instance.PlayInterruptionFadeIn(bgmData.name).StartAsCoroutine();
            //ADV終了後は画面を操作できるようにする
            SingletonBase<ScreenManager>.Instance.CachedCanvasGroup.interactable = true;

            IsPlayADV = false;
            if (isDebug)
            {
                if (_advScreen != null)
                {
                    Destroy(_advScreen.gameObject);
                    _advScreen = null;
                }
                // Waiting one frame lets the deferred Destroy take effect before the caches are
                // cleared.
                yield return null;
                UnloadResources();
                isDebug = false;
                yield break;
            }
            if (_advScreen != null)
            {
                ADVEndSubject.OnNext(new int[] { sceneId, _advScreen.openQuestId });
                Destroy(_advScreen.gameObject);
                _advScreen = null;
                yield return null;

                UnloadResources();
            }
            else
            {
                // Without a screen, nothing is published and the caches are kept.
                CodexUtil.ELog(string.Format("_advScreen is Null"));
            }
        }

        /// <summary>
        /// Resets every per-run cache so the next run loads images again.
        /// </summary>
        void UnloadResources()
        {
            loadFaceDiffId = new int[0];
            cachedImageId.Clear();
            characterImageCache.Clear();
            characterImageCache = new Dictionary<string, Sprite>();
            characterMaterialCache.Clear();
            characterMaterialCache = new Dictionary<string, Material>();
        }

        /// <summary>
        /// データに応じたWAIT
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        IEnumerator WaitEvent(ADVData data)
        {
            // A wait command holds for two seconds with isPlayEnd false, then sets it true.
            if (data.command.Any(x => x == "COMMAND_WAIT"))
            {
                _advScreen.DebugInfo("ウェイト中2秒");
                _advScreen.isPlayEnd.Value = false;
                yield return new WaitForSeconds(2);
                _advScreen.DebugInfo("ウェイト終了");
                _advScreen.isPlayEnd.Value = true;
            }
        }

        IEnumerator VisibleWindowEvent(ADVData data)
        {
            //フレーム（ウィンドウ）を消し始める場合
            if (data.command.Any(x => x == "COMMAND_DEL_MESSAGE"))
            {

                //消す
                _advScreen.isVisibleWindow.Value = true;
                _advScreen.isPlayEnd.Value = false;
                _advScreen.DebugInfo("ウェイト中2秒");
                yield return new WaitForSeconds(2);
                _advScreen.DebugInfo("ウェイト終了");
            }
            else
            {
                _advScreen.isVisibleWindow.Value = false;
                _advScreen.isPlayEnd.Value = true;
            }
        }

    }
}
