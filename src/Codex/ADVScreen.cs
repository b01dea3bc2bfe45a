/*
 * Drives one page of a scripted conversation scene. PlayPage shows the window, sets the name and
 * the three character slots, and runs each of the page's commands in order: fades, CG and
 * attention images, background and no-skip. It can then start a voice clip before handing the text
 * to the TypeWriter base. CreateSelectScreen instead spawns an ADVSelectScreen child, waits for
 * its choice and stores it in currentIndex. Start wires UniRx streams so that isPlayEnd toggles
 * the next icon and skip button, isVisibleWindow toggles the window, and taps set isTap or
 * isAllDisplay; callers watch these through OnTapEventObservable and OnSkipButtonObservable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class ADVScreen : TypeWriter, ISpriteUser
    {
        /// <summary>
        /// Command names that CommandAction matches literally, one entry per step of a page's
        /// command array. COMMAND_WAIT, COMMAND_DEL_MESSAGE, COMMAND_SELECT and COMMAND_FINISH fall
        /// to its default branch and do nothing on this screen.
        /// </summary>
        public const string COMMAND_NONE = "";
        public const string COMMAND_WAIT = "COMMAND_WAIT";
        public const string COMMAND_DEL_MESSAGE = "COMMAND_DEL_MESSAGE";
        public const string COMMAND_FI = "COMMAND_FI";
        public const string COMMAND_FI_R = "COMMAND_FI_R";
        public const string COMMAND_FI_L = "COMMAND_FI_L";
        public const string COMMAND_FI_ALL = "COMMAND_FI_ALL";
        public const string COMMAND_FO = "COMMAND_FO";
        public const string COMMAND_FO_R = "COMMAND_FO_R";
        public const string COMMAND_FO_L = "COMMAND_FO_L";
        public const string COMMAND_FO_ALL = "COMMAND_FO_ALL";
        public const string COMMAND_SELECT = "COMMAND_SELECT";
        public const string COMMAND_IMAGE = "COMMAND_IMAGE";
        public const string COMMAND_PICTURE = "COMMAND_PICTURE";

        public const string COMMAND_BG = "COMMAND_BG";

        public const string COMMAND_NOSKIP = "COMMAND_NOSKIP";

        public const string COMMAND_FINISH = "COMMAND_FINISH";

        /// <summary>
        /// Fixed message box size (970 by 95) that LocalizeSetUp applies in non-Japanese builds,
        /// where the ContentSizeFitter is turned off.
        /// </summary>
        private const float MAX_TEXT_WIDTH = 970;
        private const float MAX_TEXT_HEIGHT = 95;

        [SerializeField]
        UnityEngine.UI.Image _BG;

        [SerializeField]
        ADVChara _Cchara;
        [SerializeField]
        ADVChara _Lchara;
        [SerializeField]
        ADVChara _Rchara;

        [SerializeField]
        Button _skipButton;

        [SerializeField]
        CanvasGroup _skipButtonActivate;

        [SerializeField]
        UnityEngine.UI.Image _Attention;

        [SerializeField]
        UnityEngine.UI.Image _ImageCG;

        [SerializeField]
        GameObject _SelectScreen;

        [SerializeField]
        GameObject Window;

        [SerializeField]
        GameObject NameBar;
        [SerializeField]
        Text Name;

        [SerializeField]
        Text MessageText;

        [SerializeField]
        UnityEngine.UI.Image NextIcon;

        [SerializeField]
        Button TapEvent;

        [SerializeField]
        Text _debugInfo;

        /// <summary>
        /// Set true by a counted tap. OnTapEventObservable reports only the false-to-true change,
        /// so whoever consumes it must set it back to false before the next tap can be seen.
        /// </summary>
        public bool isTap;
        private bool isNoSkip;
        /// <summary>
        /// Sibling index the right slot had in Awake, before any reordering. SetCharcterStatus
        /// places lit characters two above it and the framed one at it.
        /// </summary>
        private int backCharaIndex;
        /// <summary>
        /// Result of CreateSelectScreen: the picked jump value minus 2.
        /// </summary>
        public int currentIndex;
        public bool isSelectNext;
        /// <summary>
        /// Keeps the last nonzero open_quest seen; pages with 0 leave it unchanged.
        /// </summary>
        public int openQuestId = 0;

        /// <summary>
        /// Set by a skip click through OnSkipButtonObservable so that the following tap does not
        /// count as an advancing tap; the tap handler clears it again.
        /// </summary>
        private bool SkipNow;

        public BoolReactiveProperty isPlayEnd = new BoolReactiveProperty(false);

        public BoolReactiveProperty isVisibleWindow = new BoolReactiveProperty(false);

        public ADVData _currentData;

        /// <summary>
        /// Slot order is L, C, R. Index i of a page's chara_id, lighting and chara_faceid arrays
        /// maps to Charas[i], and flame_position is that index plus one.
        /// </summary>
        ADVChara[] Charas;

        // The slots are set in Awake: ADVController plays the first page in the frame that shows
        // this screen, before Start runs.
        void Awake()
        {
            Charas = new ADVChara[] { _Lchara, _Cchara, _Rchara };
            // Read before SetCharcterStatus moves any slot, so it stays the base index for every
            // later page.
            backCharaIndex = _Rchara.transform.GetSiblingIndex();
        }

        IEnumerator Start()
        {
            // Publish().RefCount() shares one per-frame poll of isPlayEnd between the two
            // subscriptions below. When the page text finishes, the next icon appears and skip is
            // enabled unless no-skip mode is on; when a new page starts, both are turned off.
            IObservable<bool> IconPlay = isPlayEnd.ObserveEveryValueChanged(x => x.Value).Publish().RefCount();

            IconPlay.Where(x => x).Subscribe(_ => {
                NextIcon.gameObject.SetActive(true);
                SkipButtonActivate(!isNoSkip);
            }).AddTo(this.gameObject);

            IconPlay.Where(x => !x).Subscribe(_ => {
                NextIcon.gameObject.SetActive(false);
                SkipButtonActivate(false);
            }).AddTo(this.gameObject);

            IObservable<bool> isWindow = isVisibleWindow.ObserveEveryValueChanged(x => x.Value).Publish().RefCount();

            // A true isVisibleWindow hides Window and a false one shows it.
            isWindow.Where(x => x).Subscribe(_ =>
            {
                Window.SetActive(false);
            }).AddTo(this.gameObject);

            isWindow.Where(x => !x).Subscribe(_ =>
            {
                Window.SetActive(true);
            }).AddTo(this.gameObject);

            // A tap while text is still playing sets isAllDisplay for the TypeWriter base. It
            // counts as an advance (isTap) unless a skip click came just before, which uses up
            // exactly one tap: after skip then tap, isTap is unchanged, and a second tap sets it.
            TapEvent.OnClickAsObservable().Subscribe(_ => {
                if (!isPlayEnd.Value) { isAllDisplay = true; }
                if (!SkipNow) { isTap = true; }
                SkipNow = false;
            }).AddTo(this.gameObject);

            LocalizeSetUp();

            yield break;
        }

        private void LocalizeSetUp()
        {
            // MessageText must carry a ContentSizeFitter, otherwise fitter is null below. Japanese
            // builds let the fitter size the text, and the others pin the box to the fixed size.
            ContentSizeFitter fitter = MessageText.gameObject.GetComponent<ContentSizeFitter>();
            if (ApplicationManager.IsJpApp)
            {
                fitter.enabled = true;
            }
            else
            {
                fitter.enabled = false;
                MessageText.rectTransform.sizeDelta = new Vector2(MAX_TEXT_WIDTH, MAX_TEXT_HEIGHT);
            }
        }

        /// <summary>
        /// Turns the skip button's CanvasGroup interaction and raycast blocking on or off together.
        /// </summary>
        void SkipButtonActivate(bool isActive)
        {
            _skipButtonActivate.interactable = isActive;
            _skipButtonActivate.blocksRaycasts = isActive;
        }

        public IObservable<Unit> OnSkipButtonObservable()
        {
            // SkipNow is set only while something subscribes to this stream; without a subscriber,
            // skip clicks do not affect tap handling.
            return _skipButton.OnClickAsObservable().Do(_ => SkipNow = true);
        }

        /// <summary>Emits once a tap has counted as advancing, that is once the TapEvent handler set isTap.</summary>
        public IObservable<Unit> OnTapEventObservable()
        {
            // ObserveEveryValueChanged polls each frame and reports changes only, so two taps with
            // no reset in between give a single emission.
            return this.ObserveEveryValueChanged(x => x.isTap).Where(tap => tap).AsUnitObservable();
        }

        /// <summary>
        /// Prepares a page before its text plays: resets per-page state, applies the character
        /// slots, then runs the commands one at a time. Each command waits for the previous one, so
        /// an image load delays the later commands and the text.
        /// </summary>
        IEnumerator InitPage(ADVData data)
        {
            isSelectNext = false;

            Window.SetActive(true);

            _currentData = data;

            // Setting this false hides the next icon and disables skip through the Start
            // subscriptions until the text finishes.
            isPlayEnd.Value = false;
            Name.text = data.name;

            if(data.open_quest != 0)
            {
                openQuestId = data.open_quest;
            }

            SetCharcterStatus(_currentData);

            for (int i = 0; i < _currentData.command.Length; i++)
            {
                yield return StartCoroutine(CommandAction(i));
            }

            ResetPicture();
        }

        /// <summary>
        /// Hides the CG and the attention image only when the page just run has no command showing
        /// them, so a picture lasts exactly for the pages that name it. For example, page A with
        /// COMMAND_IMAGE shows the CG, and a following page B without it hides it.
        /// </summary>
        private void ResetPicture()
        {
            if(!_currentData.command.Any(com => com == COMMAND_IMAGE))
            {
                _ImageCG.gameObject.SetActive(false);
            }

            if (!_currentData.command.Any(com => com == COMMAND_PICTURE))
            {
                _Attention.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Message points at MessageText before base.PlayPage types into it. In Japanese builds
        /// with a nonzero voice id, the clip is looked up by id, preloaded by name and then played,
        /// so the text starts only after loading finishes.
        /// </summary>
        public override IEnumerator PlayPage(ADVData data)
        {
            yield return StartCoroutine(InitPage(data));

            Message = MessageText;
            if (ApplicationManager.IsJpApp && data.voice != 0)
            {
                var voice = DatapoolFinderEx.findById<Datapool.Staticdata.Adv_voice, int>(DATAPOOL.ROOT.Adv_voice, data.voice);
                yield return StartCoroutine(VoicePlayer.Instance.PreLoadAdv(voice.name));
                VoicePlayer.Instance.PlayAdv(data.voice);
            }

            yield return StartCoroutine(base.PlayPage(data));
        }

        /// <summary>
        /// Runs a choice page. No page commands run here; the name bar is hidden while the spawned
        /// ADVSelectScreen child shows the prompt and buttons, and the coroutine waits until its
        /// selectedIndex turns nonzero.
        /// </summary>
        public IEnumerator CreateSelectScreen(ADVData data)
        {
            _currentData = data;
            SetCharcterStatus(data);
            MessageText.text = string.Empty;

            if (ApplicationManager.IsJpApp && data.voice != 0)
            {
                var voice = DatapoolFinderEx.findById<Datapool.Staticdata.Adv_voice, int>(DATAPOOL.ROOT.Adv_voice, data.voice);
                yield return StartCoroutine(VoicePlayer.Instance.PreLoadAdv(voice.name));
                VoicePlayer.Instance.PlayAdv(data.voice);
            }

            NameBar.SetActive(false);

            var selectScreen = gameObject.Add(_SelectScreen).GetComponent<ADVSelectScreen>();
            selectScreen.CreatScreen(_currentData);

            // A jump value of 0 is never accepted, so the wait ends only on a nonzero choice. The
            // result is stored minus 2: a jump of 5 gives currentIndex 3.
            yield return selectScreen.selectedIndex.ObserveEveryValueChanged(x => x.Value)
                .Where(x => x != 0)
                .FirstOrDefault()
                .StartAsCoroutine(result => currentIndex = result - 2);

            // Destroying the child also disposes its AddTo subscriptions. isSelectNext then tells
            // the caller that a choice is ready.
            Destroy(selectScreen.gameObject);
            selectScreen = null;

            isSelectNext = true;

            NameBar.SetActive(true);
            MessageText.text = string.Empty;

            // Skip stays off after the select panel when no-skip mode is on.
            if (isNoSkip)
            {
                SkipButtonActivate(false);
            }
        }

        /// <summary>
        /// chara_id's length decides how many slots are touched, so lighting and chara_faceid must
        /// be at least that long and chara_id at most three long. A lit slot goes to backCharaIndex
        /// + 2, and a framed slot is moved to backCharaIndex afterwards, so a slot that is both
        /// ends at backCharaIndex. For example, flame_position 2 frames i = 1, the centre slot.
        /// </summary>
        private void SetCharcterStatus(ADVData data)
        {
            for (var i = 0; i < data.chara_id.Length; i++)
            {
                bool isLight = data.lighting[i] == 1 ? true : false;
                bool isFlame = data.flame_position == i + 1 ? true : false;

                if (isLight)
                {
                    Charas[i].transform.SetSiblingIndex(backCharaIndex + 2);
                }
                if (isFlame)
                {
                    Charas[i].transform.SetSiblingIndex(backCharaIndex);
                }

                Charas[i].InitChar(data.chara_id[i], isLight, data.chara_faceid[i], isFlame);
            }
        }

        /// <summary>
        /// Fades start their tweens and return at once, so COMMAND_FI_ALL fades all three slots
        /// together and the next command begins in the same frame. Image and background commands
        /// wait for their load before returning.
        /// </summary>
        IEnumerator CommandAction(int num)
        {
            switch (_currentData.command[num])
            {
                case COMMAND_NONE:
                    yield break;
                case COMMAND_FI:
                    Fade(true, _Cchara.pos);
                    yield break;
                case COMMAND_FI_R:
                    Fade(true, _Rchara.pos);
                    yield break;
                case COMMAND_FI_L:
                    Fade(true, _Lchara.pos);
                    yield break;
                case COMMAND_FI_ALL:
                    Fade(true, _Lchara.pos);
                    Fade(true, _Cchara.pos);
                    Fade(true, _Rchara.pos);
                    yield break;
                case COMMAND_FO:
                    Fade(false, _Cchara.pos);
                    yield break;
                case COMMAND_FO_R:
                    Fade(false, _Rchara.pos);
                    yield break;
                case COMMAND_FO_L:
                    Fade(false, _Lchara.pos);
                    yield break;
                case COMMAND_FO_ALL:
                    Fade(false, _Lchara.pos);
                    Fade(false, _Cchara.pos);
                    Fade(false, _Rchara.pos);
                    yield break;
                case COMMAND_IMAGE:
                    // With no picture name the CG is still shown, keeping whatever sprite it last
                    // had; the attention branch below behaves the same way.
                    if(_currentData.command_usepicture[num] == string.Empty)
                    {
                        DebugInfo("画像指定なし:ID" + _currentData.ID.ToString());
                    }
                    else
                    {
                        Sprite sprite = null;
                        yield return AssetLoader.loadSprite(_currentData.command_usepicture[num])
                            .StartAsCoroutine(sp => sprite = sp);

                        _ImageCG.sprite = sprite;
                    }
                    
                    _ImageCG.gameObject.SetActive(true);
                    yield break;
                case COMMAND_PICTURE:
                        
                    if (_currentData.command_usepicture[num] == string.Empty)
                    {
                        DebugInfo("画像指定なし:ID" + _currentData.ID.ToString());
                    }
                    else
                    {
                        Sprite sprite = null;
                        yield return AssetLoader.loadSprite(_currentData.command_usepicture[num])
                            .StartAsCoroutine(sp => sprite = sp);

                        _Attention.sprite = sprite;
                    }

                    _Attention.gameObject.SetActive(true);
                    yield break;
                // An empty name shows _BG with a null sprite and alpha 0. A named background hides
                // _BG and waits for ScreenManager to load it.
                case COMMAND_BG:
                    if (_currentData.command_usepicture[num] == string.Empty)
                    {
                        _BG.gameObject.SetActive(true);
                        DebugInfo("画像指定なし:ID" + _currentData.ID.ToString());
                        _BG.sprite = null;
                        _BG.color = new Color32(00, 00, 00, 00);
                    }
                    else
                    {
                        _BG.gameObject.SetActive(false);

                        yield return SingletonBase<ScreenManager>.Instance
                            .loadBackgroundAsync(_currentData.command_usepicture[num])
                            .StartAsCoroutine();
                       
                    }
                    yield break;
                // No-skip mode greys out and disables the skip button. The isPlayEnd subscription
                // and CreateSelectScreen both check isNoSkip, so the button stays disabled.
                case COMMAND_NOSKIP:
                    isNoSkip = true;
                    _skipButton.image.color = Color.gray;
                    SkipButtonActivate(false);
                    yield break;
                default:
                    yield break;
            }
        }

        /// <summary>
        /// setFrom forces the start alpha, so fading in a slot that is already visible first snaps
        /// it to 0, and fading out snaps it to 1. Both fades take 0.3 s.
        /// </summary>
        private void Fade(bool InOut, RectTransform target)
        {
            if (InOut)
            {
                LeanTween.alpha(target, 1f, 0.3f)
                    .setFrom(0);
            }
            else
            {
                LeanTween.alpha(target, 0f, 0.3f)
                .setFrom(1);
            }
        }

        /// <summary>
        /// Scales target from zero to full size over 1 s with a sine ease.
        /// </summary>
        private void PopUp(RectTransform target)
        {
            LeanTween.scale(target, Vector3.one, 1.0f)
                .setFrom(Vector3.zero)
                .setEase(LeanTweenType.easeInOutSine);
        }

        /// <summary>
        /// True starts target one width to the right and false one width to the left; both slide it
        /// to the origin in 0.3 s.
        /// </summary>
        private void CutIn(bool RorL, RectTransform target)
        {
            if (RorL)
            {
                LeanTween.move(target, Vector3.zero, 0.3f)
                .setFrom(new Vector3(target.sizeDelta.x, 0, 0));
            }
            else
            {
                LeanTween.move(target, Vector3.zero, 0.3f)
                .setFrom(new Vector3(-target.sizeDelta.x, 0, 0));
            }
        }

        /// <summary>
        /// After a 3 s delay, true slides target to the left by the screen width and false to the
        /// right, over 0.3 s.
        /// </summary>
        private void CutOut(bool RorL, RectTransform target)
        {
            if (RorL)
            {
                LeanTween.move(target, new Vector3(-Screen.width, 0, 0), 0.3f)
                .setDelay(3f);
            }
            else
            {
                LeanTween.move(target, new Vector3(Screen.width, 0, 0), 0.3f)
                .setDelay(3f);
            }
        }


        /// <summary>
        /// Shows a diagnostic string, used when an image or background command has no picture name.
        /// </summary>
        public void DebugInfo(string str)
        {
            _debugInfo.text = str;
        }
    }
}
