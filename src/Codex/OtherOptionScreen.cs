/*
 * Runs the settings screen: each slider is loaded from the shared ApplicationManager.optionDatas
 * object, and each change is written back to it. Text speed, turn notification, energy saving,
 * stamina and treasure are saved as soon as they change. SE, voice and BGM update only memory and
 * their percent labels; they are saved when a test-play label button or the default button is
 * pressed. The buttons beside the on/off sliders flip them between 0 and 1, which runs the same
 * change handlers. The graphic slider and the default button share an isAction flag that blocks
 * overlapping resolution switches while a fade and two delayed calls run.
 */
namespace Codex
{
    using Datapool;
    using DG.Tweening.Plugins.Options;
    using SampleClassLibrary;
    using SmartLocalization;
    using System;
    using System.Collections;
    using UniRx;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class OtherOptionScreen : ScreenBase
    {
        [SerializeField]
        private Slider textSpeed;
        [SerializeField]
        private Slider turnNotification;
        [SerializeField]
        private Button turnButton;
        [SerializeField]
        private Slider graphic;
        [SerializeField]
        private GameObject graphicText;
        [SerializeField]
        private Slider energySaving;
        [SerializeField]
        private Button savingButton;
        [SerializeField]
        private Slider sutamina;
        [SerializeField]
        private Button sutaminaButton;
        [SerializeField]
        private Slider treasure;
        [SerializeField]
        private Button treasureButton;
        [SerializeField]
        private Slider SE;
        [SerializeField]
        private Text SEText;
        [SerializeField]
        private Slider voice;
        [SerializeField]
        private Text voiceText;
        [SerializeField]
        private Slider BGM;
        [SerializeField]
        private Text BGMText; [SerializeField]
        private Button defultButton; [SerializeField]
        private GameObject optionVoice;
        // テストプレイ用SEの再生ID
        private const int SE_ID = 192;
        // テストプレイ用Voiceの再生ID
        private const int VOICE_ID = 23;
        private loginbonus_get_t[] loginData = null;

        /// <summary>
        /// Loads the test-play SE before the screen opens. On the Japanese app it also finds the
        /// voice record with VOICE_ID and preloads its file by name; on any other app it hides the
        /// voice row, because there the SE slider drives voice volume as well.
        /// </summary>
        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            yield return SingletonBase<SePlayer>.Instance.LoadAsync(SE_ID, false).StartAsCoroutine();

            if (ApplicationManager.IsJpApp)
            {
                // 音声ファイル読み込み
                Datapool.Staticdata.Adv_voice voice = DATAPOOL.ROOT.Adv_voice.findById(VOICE_ID);
                yield return
                    Observable
                        .FromCoroutine(() => SingletonBase<VoicePlayer>.Instance.PreLoadAdv(voice.name))
                        .StartAsCoroutine();
            }
            else
            {
                optionVoice.SetActive(false);
            }
        }
        /// <summary>
        /// The screen reads only local option data, so there is nothing to request.
        /// </summary>
        public override IEnumerator InitialRequestData()
        {
            yield break;
        }    

        protected override void managedAwake()
        {
            base.managedAwake();
            // Toggles the slider: 0 becomes 1, and any other value becomes 0. Setting value fires
            // the slider's change handler further down, and that handler saves.
            turnButton.OnClickAsObservable().Subscribe(_ =>
            {
                if (turnNotification.value == 0)
                {
                    turnNotification.value = 1;
                }
                else
                {
                    turnNotification.value = 0;
                }
            }).AddTo(this);
            // Same 0/1 toggle for energy saving, which also reaches the frame-rate handler below.
            savingButton.OnClickAsObservable().Subscribe(_ =>
            {
                if (energySaving.value == 0)
                {
                    energySaving.value = 1;
                }
                else
                {
                    energySaving.value = 0;
                }
            }).AddTo(this);
            // Same 0/1 toggle for the stamina slider.
            sutaminaButton.OnClickAsObservable().Subscribe(_ =>
            {
                if(sutamina.value == 0)
                {
                    sutamina.value = 1;
                }
                else
                {
                    sutamina.value = 0;
                }
            }).AddTo(this);
            // Same 0/1 toggle for the treasure slider.
            treasureButton.OnClickAsObservable().Subscribe(_ =>
            {
                if (treasure.value == 0)
                {
                    treasure.value = 1;
                }
                else
                {
                    treasure.value = 0;
                }
            }).AddTo(this);
            // This local points at the object current at awake; the default button reassigns it,
            // so the delayed graphic callbacks write key on the fresh defaults object.
            var option = ApplicationManager.optionDatas;
            // Each slider is set from saved data before it is subscribed. UniRx's
            // OnValueChangedAsObservable also emits the current value on subscribe; that value
            // matches the stored one, so no save happens at startup.
            textSpeed.value = option.TextSpeed;
            textSpeed.OnValueChangedAsObservable().Subscribe(_ =>
            {
                // The inequality check avoids a save when the slider is set to the value already
                // stored, as happens on subscribe and after a reset.
                if (ApplicationManager.optionDatas.TextSpeed != textSpeed.value)
                {
                    ApplicationManager.optionDatas.TextSpeed = textSpeed.value;
                    ApplicationManager.Instance.SaveOptionDatas();
                }
            }).AddTo(this);
            turnNotification.value = option.Turn;
            turnNotification.OnValueChangedAsObservable().Subscribe(_ =>
            {
                if (ApplicationManager.optionDatas.Turn != turnNotification.value)
                {
                    ApplicationManager.optionDatas.Turn = turnNotification.value;
                    ApplicationManager.Instance.SaveOptionDatas();
                }
            }).AddTo(this);
            energySaving.value = option.EnergySaving;
            energySaving.OnValueChangedAsObservable().Subscribe(_ =>
            {
                if (ApplicationManager.optionDatas.EnergySaving != energySaving.value)
                {
                    ApplicationManager.optionDatas.EnergySaving = energySaving.value;
                    // The frame rate is reapplied after the energy-saving value is stored and
                    // before the save.
                    ApplicationManager.SetTargetFrameRate(ApplicationManager.FrameRateState.Normal);
                    ApplicationManager.Instance.SaveOptionDatas();
                }
            }).AddTo(this);
            sutamina.value = option.Stamina;
            sutamina.OnValueChangedAsObservable().Subscribe(_ =>
            {
                if (ApplicationManager.optionDatas.Stamina != sutamina.value)
                {
                    ApplicationManager.optionDatas.Stamina = sutamina.value;
                    ApplicationManager.Instance.SaveOptionDatas();
                }
                // Logs on every emission, including the first one on subscribe, even when nothing
                // was stored.
                CodexUtil.DLog("設定変更");
            }).AddTo(this);
            treasure.value = option.Treasure;
            treasure.OnValueChangedAsObservable().Subscribe(_ =>
            {
                if(ApplicationManager.optionDatas.Treasure != treasure.value)
                {
                    ApplicationManager.optionDatas.Treasure = treasure.value;
                    ApplicationManager.Instance.SaveOptionDatas();
                }

            }).AddTo(this);
            SE.value = option.SE;
            SE.OnValueChangedAsObservable().Subscribe(_ =>
            {
                if (ApplicationManager.optionDatas.SE != SE.value)
                {
                    ApplicationManager.optionDatas.SE = SE.value;
                    // Outside the Japanese app the voice row is hidden, so the SE value is copied
                    // into Voice as well.
                    if (!ApplicationManager.IsJpApp)
                    {
                        ApplicationManager.optionDatas.Voice = SE.value;
                    }
                }
                // The 0.01 offset keeps float error from dropping a point when truncating: a value
                // stored as 0.28999999 gives 28.999999, which would truncate to 28, but the offset
                // lifts it to 29.009 and the label reads 29.
                SEText.text = (int)(SE.value * 100+0.01f) + "";
            }).AddTo(this);
            voice.value = option.Voice;
            voice.OnValueChangedAsObservable().Subscribe(_ =>
            {
                if (ApplicationManager.optionDatas.Voice != voice.value)
                {
                    ApplicationManager.optionDatas.Voice = voice.value;
                }
                // Voice label, same percent rounding as SE; the value is not saved here.
                voiceText.text = (int)(voice.value * 100 + 0.01f) + "";
            }).AddTo(this);
            BGM.value = option.BGM;
            BGM.OnValueChangedAsObservable().Subscribe(value =>
            {
                if (ApplicationManager.optionDatas.BGM != value)
                {
                    ApplicationManager.optionDatas.BGM = value;
                }
                // The new volume is applied at once by reading it back through GetBgmVolume and
                // passing it to SetVolume.
                SingletonBase<BGMPlayer>.Instance.SetVolume(SingletonBase<BGMPlayer>.Instance.GetBgmVolume());
                BGMText.text = (int)(BGM.value*100 + 0.01f) + "";
            }).AddTo(this);
            // Both closures below capture these locals, so the default button and the graphic
            // slider share one guard and one remembered value for the length of a resolution
            // switch.
            var isAction = false;
            var graphicvalue = 0f;
            defultButton.OnClickAsObservable().Subscribe(_ =>
            {
                // A reset is ignored while a resolution switch from either path is still running.
                if (isAction)
                {
                    return;
                }
                // Replaces the whole option object with new defaults, then points the local option
                // at it.
                ApplicationManager.optionDatas = new ApplicationManager.NotificationOptionData();
                option= ApplicationManager.optionDatas;
                textSpeed.value = option.TextSpeed;
                turnNotification.value = option.Turn;
                // Whether a resolution switch is needed has to be decided before graphic.value is
                // overwritten; after that the difference can no longer be seen.
                if (graphic.value != option.Graphic)
                {
                    isAction =true;
                }
                // optionDatas already holds the defaults, so each slider's change handler finds
                // its value equal and skips its own save; one save runs at the end instead.
                graphic.value = option.Graphic;
                energySaving.value = option.EnergySaving;
                sutamina.value = option.Stamina;
                treasure.value=option.Treasure;
                SE.value = option.SE;
                voice.value = option.Voice;
                BGM.value = option.BGM;
                // The labels are written directly from the defaults with the same percent
                // rounding.
                SEText.text = (int)(option.SE * 100+0.01f) + "";
                voiceText.text = (int)(option.Voice * 100+0.01f) + "";
                BGMText.text = (int)(option.BGM * 100+0.01f) + "";
                if (isAction)
                {
                    // The slider stays disabled through the switch: the fade gets 0.3 and 0.3
                    // seconds, the resolution changes 0.3 seconds in, and the slider is re-enabled
                    // 0.7 seconds after that, about 1 second in total.
                    graphic.enabled = false;
                    var color = new Color(0f, 0f, 0f, 1f);
                    SingletonBase<ScreenManager>.Instance.FadeAction(0.3f, 0.3f);
                    LeanTween.delayedCall(0.3f, () =>
                    {
                        if (ApplicationManager.optionDatas.Graphic != graphic.value)

                        {
                            ApplicationManager.optionDatas.Graphic = graphic.value;
                        }
                        // Maps slider positions 0, 1 and 2 to SD_480, HD_720 and Default; any
                        // other position leaves option.key as it was.
                        switch ((int)graphic.value)
                        {
                            case 0:
                                option.key = ScreenHeightType.SD_480;
                                break;
                            case 1:
                                option.key = ScreenHeightType.HD_720;
                                break;
                            case 2:
                                option.key = ScreenHeightType.Default;
                                break;
                        }
                        PlayerPrefsData.ScreenHeightTypeSet = option.key;
                        // Stores the chosen height type, then applies whatever
                        // GetCurrentScreenHeightType returns.
                        ScreenResolutionSetting.ChangeScreenResolution(ScreenResolutionSetting.GetCurrentScreenHeightType());
                        LeanTween.delayedCall(0.7f, () =>
                        {
                            isAction = false;
                            graphic.enabled = true;
                        });
                    });

                }
                // This save runs at once, before the delayed resolution callback.
                ApplicationManager.Instance.SaveOptionDatas();
            }).AddTo(this);

            // テストプレイ
            SEText.GetComponentInParent<Button>().OnClickAsObservable().Subscribe(_ =>
            {
                // テストプレイすることで設定が保存されるわけではない
                // ので，セーブを呼び出そう！
                SingletonBase<SePlayer>.Instance.Play(SE_ID);
                ApplicationManager.Instance.SaveOptionDatas();
            }).AddTo(this);
            voiceText.GetComponentInParent<Button>().OnClickAsObservable().Subscribe(_ =>
            {
                // Plays the preloaded voice clip; pressing it also saves the current option data.
                SingletonBase<VoicePlayer>.Instance.PlayAdv(VOICE_ID);
                ApplicationManager.Instance.SaveOptionDatas();
            }).AddTo(this);
            BGMText.GetComponentInParent<Button>().OnClickAsObservable().Subscribe(_ =>
            {
                // The BGM label button only saves, because BGM volume is already applied live in
                // the slider handler.
                ApplicationManager.Instance.SaveOptionDatas();
            }).AddTo(this);

            // Set before subscribing, so the value emitted on subscribe equals the stored one and
            // starts no switch.
            graphic.value = option.Graphic;
            graphic.OnValueChangedAsObservable().Subscribe(_ =>
            {
                // No switch is needed when the slider already matches the stored graphic value.
                if (graphic.value == ApplicationManager.optionDatas.Graphic)
                {
                    return;
                }
                // During a running switch, any further move snaps the slider back to the value
                // being applied.
                if (isAction)
                {
                    graphic.value = graphicvalue;
                    return;
                }
                isAction = true;
                graphic.enabled = false;
                // Remembers the value being applied so the block above can snap the slider back to
                // it.
                graphicvalue = graphic.value;
                var color = new Color(0f, 0f, 0f, 1f);
                SingletonBase<ScreenManager>.Instance.FadeAction(0.3f, 0.3f);
                // Unlike the reset path, this path saves inside the delayed call, only if the
                // stored graphic value differs.
                LeanTween.delayedCall(0.3f, () =>
                {
                    if (ApplicationManager.optionDatas.Graphic != graphic.value)

                    {
                        ApplicationManager.optionDatas.Graphic = graphic.value;
                        ApplicationManager.Instance.SaveOptionDatas();
                    }
                    switch ((int)graphic.value)
                    {
                        case 0:
                            option.key = ScreenHeightType.SD_480;
                            break;
                        case 1:
                            option.key = ScreenHeightType.HD_720;
                            break;
                        case 2:
                            option.key = ScreenHeightType.Default;
                            break;
                    }
                    PlayerPrefsData.ScreenHeightTypeSet = option.key;
                    ScreenResolutionSetting.ChangeScreenResolution(ScreenResolutionSetting.GetCurrentScreenHeightType());
                    // The guard is cleared and the slider re-enabled 0.7 seconds after the
                    // resolution change.
                    LeanTween.delayedCall(0.7f, () =>
                    {
                        isAction = false;                    
                        graphic.enabled = true;
                    });
                });
            }).AddTo(this);

        }
    }
}
