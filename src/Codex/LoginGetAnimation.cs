/*
 * Plays two timed UI effects built from LeanTween value tweens and delayed calls. StartAnimation
 * resets the effect images through Initialize and plays a sound. It then schedules overlapping
 * tweens on the background, a white flash, a light circle, three fans, two part images, a mask and
 * four sparkles, and branches at frame 18 on whether a LoginWinningDirector was passed.
 * StartTodayAnimation schedules a white flash that reveals the message panel and starts four
 * sparkle loops that reschedule themselves. Delays and durations are given in 30 fps frames,
 * converted by GetWaitFromFrame, and each tween writes its value back through one of the setter
 * callbacks at the end of the class.
 */
namespace Codex {
    using UnityEngine;
    using UnityEngine.UI;
    /// <summary>
    /// Holds no state of its own beyond the serialized references. Timing lives entirely in
    /// LeanTween's scheduler, so calling StartAnimation again before a run finishes adds a second
    /// set of tweens on the same objects rather than restarting the first.
    /// </summary>
    public class LoginGetAnimation : MonoBehaviour {

        /// <summary>
        /// Its colour is driven by BGColorChange, fading from black at 0.1 alpha to 0.8 alpha over
        /// the first 18 frames of StartAnimation.
        /// </summary>
        [SerializeField]
        private Image bgImage;    //背景

        [SerializeField]
        private Image whiteImage; //ホワイトフェード

        [SerializeField]
        private GameObject gofanEffect1; //扇アニメーション1枚目

        /// <summary>
        /// Only the colour of this Image is faded. Scale and rotation are applied to gofanEffect1's
        /// transform instead, so the two references must point at objects where fading this Image
        /// is visible on the rotating fan.
        /// </summary>
        [SerializeField]
        private Image fanEffect1;

        [SerializeField]
        private GameObject gofanEffect2; //扇アニメーション2枚目

        /// <summary>
        /// Faded by FanColorChange2, while gofanEffect2's transform receives the scale and
        /// rotation.
        /// </summary>
        [SerializeField]
        private Image fanEffect2;

        [SerializeField]
        private GameObject gofanEffect3; //扇アニメーション3枚目

        /// <summary>
        /// Faded by FanColorChange3, while gofanEffect3's transform receives the scale and
        /// rotation.
        /// </summary>
        [SerializeField]
        private Image fanEffect3;

        [SerializeField]
        private Image lightCircleImage; //ライトサークル

        [SerializeField]
        private Image partialImage1;    //パーツ


        [SerializeField]
        private Image partialImage2;　　//パーツ２

        [SerializeField]
        private Image getImage; //of the day

        /// <summary>
        /// Distinct from getImage. This image carries the zoom-in, zoom-out sequence at the start,
        /// and getImage is only switched on in the branch taken when no LoginWinningDirector is
        /// supplied.
        /// </summary>
        [SerializeField]
        private Image getAnimationImage; //of the day Animation

        /// <summary>
        /// Faded in and out by OnMaskImageColor, then deactivated at frame 38 of StartAnimation.
        /// Initialize does not hide it; StartAnimation activates it itself.
        /// </summary>
        [SerializeField]
        private Image maskImage; //ホワイトフェード


        [SerializeField]
        private Image kira1; //きら

        [SerializeField]
        private Image kira2; //きら２

        [SerializeField]
        private Image kira3; //きら３

        [SerializeField]
        private Image kira4; //きら４

        /// <summary>
        /// Activated by StartTodayAnimation at frame 38, at the peak of that method's white flash,
        /// so the flash covers the panel appearing.
        /// </summary>
        [SerializeField]
        private GameObject messegepanel;

        /// <summary>
        /// Sound id passed to SePlayer.Play once at the start of every StartAnimation call.
        /// </summary>
        const int SE_ID = 217;

        /// <summary>
        /// Only deactivates GameObjects. It does not reset colours, scales or rotations; those are
        /// overwritten when each tween applies its start value. maskImage and messegepanel are left
        /// as they are.
        /// </summary>
        public void Initialize()
        {

            //初期化
            bgImage.gameObject.SetActive(false);
            whiteImage.gameObject.SetActive(false);

            // These are the fan GameObjects that get scaled and rotated. The fanEffect Image
            // references are not touched here.
            gofanEffect1.SetActive(false);
            gofanEffect2.SetActive(false);
            gofanEffect3.SetActive(false);

            lightCircleImage.gameObject.SetActive(false);
            partialImage1.gameObject.SetActive(false);
            partialImage2.gameObject.SetActive(false);
            getImage.gameObject.SetActive(false);
            getAnimationImage.gameObject.SetActive(false);

            kira1.gameObject.SetActive(false);
            kira2.gameObject.SetActive(false);
            kira3.gameObject.SetActive(false);
            kira4.gameObject.SetActive(false);

        }

        /// <summary>
        /// baseicon selects the flow. When non-null, the director is told the reward was received
        /// at frame 18, the background is hidden then, and the whole object is deactivated at frame
        /// 60. When null, getImage is shown at frame 18 and the object stays active. Times below
        /// are frames from the call, at 30 fps.
        /// </summary>
        public void StartAnimation(LoginWinningDirector baseicon =null )
        {
            //初期化
            Initialize();

            //SE
            SingletonBase<SePlayer>.Instance.Play(SE_ID);


            //60f後に消す処理
            LeanTween.delayedCall(GetWaitFromFrame(60), () =>
            {

                // Checked when the delayed call fires, not when it is scheduled. Since baseicon is
                // a captured parameter, the outcome is fixed by the argument passed to
                // StartAnimation.
                if (baseicon != null)
                {
                    //ログイン報酬
                    this.gameObject.SetActive(false);
                }
            });


            //getAnimationImage
            Vector3 from1 = new Vector3(6.0f, 6.0f, 1.0f);
            Vector3 to1 = new Vector3(4.6f, 4.6f, 1.0f);

            LeanTween.value(getAnimationImage.gameObject, OnGetImageScale, from1, to1, GetWaitFromFrame(12)).setEase(LeanTweenType.linear);

            Color fromColor = new Color(1f, 1f, 1f, 0.05f);
            Color toColor = new Color(1f, 1f, 1f, 0.5f);
            LeanTween.value(getAnimationImage.gameObject, OnGetImageColor, fromColor, toColor, GetWaitFromFrame(12)).setEase(LeanTweenType.linear);

            getAnimationImage.gameObject.SetActive(true);
            // Runs at frame 12, when the first phase ends, and chains the second phase so the
            // scale is continuous at 4.6.
            LeanTween.delayedCall(GetWaitFromFrame(12), () =>
            {
                // from1 and to1 are captured locals. Reassigning them here does not change the
                // tweens already created, because Vector3 is a struct and was copied into
                // LeanTween.value.
                from1 = new Vector3(4.6f, 4.6f, 1.0f);
                to1 = new Vector3(1.0f, 1.0f, 1.0f);

                // Second phase, frames 12 to 18: the image accelerates from 4.6 down to its
                // natural size of 1.0 and reaches full opacity.
                LeanTween.value(getAnimationImage.gameObject, OnGetImageScale, from1, to1, GetWaitFromFrame(6)).setEase(LeanTweenType.easeInSine);

                fromColor = new Color(1f, 1f, 1f, 0.5f);
                toColor = new Color(1f, 1f, 1f, 1.0f);
                LeanTween.value(getAnimationImage.gameObject, OnGetImageColor, fromColor, toColor, GetWaitFromFrame(6)).setEase(LeanTweenType.easeInSine);

                // Runs at frame 18 (12 + 6). The image then overshoots outward to scale 5.0 while
                // fading to zero over 20 frames, ending at frame 38.
                LeanTween.delayedCall(GetWaitFromFrame(6), () =>
                {


                    from1 = new Vector3(1.0f, 1.0f, 1.0f);
                    to1 = new Vector3(5.0f, 5.0f, 1.0f);

                    LeanTween.value(getAnimationImage.gameObject, OnGetImageScale, from1, to1, GetWaitFromFrame(20)).setEase(LeanTweenType.easeOutCirc);

                    fromColor = new Color(1f, 1f, 1f, 1.0f);
                    toColor = new Color(1f, 1f, 1f, 0.0f);
                    LeanTween.value(getAnimationImage.gameObject, OnGetImageColor, fromColor, toColor, GetWaitFromFrame(20)).setEase(LeanTweenType.easeOutCirc);

                    // Branch chosen by the argument. In the login reward path, SetReceiptAlready
                    // on the director is called and the dark background is removed at the same
                    // moment the image bursts outward.
                    if (baseicon != null)
                    {
                        //ログイン報酬
                        baseicon.SetReceiptAlready();
                        bgImage.gameObject.SetActive(false);
                    }
                    else {
                        //ガチャ
                        getImage.gameObject.SetActive(true);

                    }

                });

            });

            // Background darkening, frames 0 to 18, alpha 0.1 to 0.8 with an easeOutCirc curve, so
            // most of the darkening happens early.
            Color fromBG = new Color(0f, 0f, 0f, 0.1f);
            Color toBG = new Color(0f, 0f, 0f, 0.8f);
            LeanTween.value(whiteImage.gameObject, BGColorChange, fromBG, toBG, GetWaitFromFrame(18)).setEase(LeanTweenType.easeOutCirc);
            bgImage.gameObject.SetActive(true);


            // Everything below is scheduled relative to frame 12. Nested delays add to it, for
            // example the fans start at 12 + 6 = frame 18.
            LeanTween.delayedCall(GetWaitFromFrame(12), () =>
            {


                // White flash: at frame 16 the overlay goes from transparent to 0.9 alpha in 2
                // frames, then fades back to 0 over 28 frames, ending at frame 46.
                LeanTween.delayedCall(GetWaitFromFrame(4), () =>
                {
                    whiteImage.gameObject.SetActive(true);
                    Color fromWhiteBG = new Color(1f, 1f, 1f, 0f);
                    Color toWhiteBG = new Color(1f, 1f, 1f, 0.9f);
                    LeanTween.value(whiteImage.gameObject, WhiteBGColorChange, fromWhiteBG, toWhiteBG, GetWaitFromFrame(2)).setEase(LeanTweenType.easeInSine);

                    LeanTween.delayedCall(GetWaitFromFrame(2), () =>
                    {
                        fromWhiteBG = new Color(1f, 1f, 1f, 0.9f);
                        toWhiteBG = new Color(1f, 1f, 1f, 0f);
                        LeanTween.value(whiteImage.gameObject, WhiteBGColorChange, fromWhiteBG, toWhiteBG, GetWaitFromFrame(28)).setEase(LeanTweenType.easeOutCirc);

                    });
                });

                // The light circle appears at frame 12. From and to are equal for both size (1.2)
                // and alpha (0.1), so these 4-frame tweens hold it steady until frame 16.
                lightCircleImage.gameObject.SetActive(true);
                Vector3 fromLCSize = new Vector3(1.2f, 1.2f, 1.0f);
                Vector3 toLCSize = new Vector3(1.2f, 1.2f, 1.0f);
                LeanTween.value(lightCircleImage.gameObject, CircleSizeChange, fromLCSize, toLCSize, GetWaitFromFrame(4)).setEase(LeanTweenType.easeOutCirc);

                Color fromLCColor = new Color(1f, 1f, 1f, 0.1f);
                Color toLCColor = new Color(1f, 1f, 1f, 0.1f);
                LeanTween.value(lightCircleImage.gameObject, CircleColorChange, fromLCColor, toLCColor, GetWaitFromFrame(4));


                // Frame 16: in 2 frames the circle contracts from 1.2 to 0.5 and becomes fully
                // opaque. At frame 18 the nested call expands it to 5.0 while fading it out over
                // 28 frames.
                LeanTween.delayedCall(GetWaitFromFrame(4), () =>
                {

                    fromLCColor = new Color(1f, 1f, 1f, 0.1f);
                    toLCColor = new Color(1f, 1f, 1f, 1.0f);
                    LeanTween.value(lightCircleImage.gameObject, CircleColorChange, fromLCColor, toLCColor, GetWaitFromFrame(2)).setEase(LeanTweenType.easeOutCirc);

                    fromLCSize = new Vector3(1.2f, 1.2f, 1.0f);
                    toLCSize = new Vector3(0.5f, 0.5f, 1.0f);
                    LeanTween.value(lightCircleImage.gameObject, CircleSizeChange, fromLCSize, toLCSize, GetWaitFromFrame(2)).setEase(LeanTweenType.easeOutCirc);
                    LeanTween.delayedCall(GetWaitFromFrame(2), () =>
                    {

                        fromLCColor = new Color(1f, 1f, 1f, 1.0f);
                        toLCColor = new Color(1f, 1f, 1f, 0.0f);
                        LeanTween.value(lightCircleImage.gameObject, CircleColorChange, fromLCColor, toLCColor, GetWaitFromFrame(28)).setEase(LeanTweenType.easeOutCirc);

                        fromLCSize = new Vector3(0.5f, 0.5f, 1.0f);
                        toLCSize = new Vector3(5.0f, 5.0f, 1.0f);
                        LeanTween.value(lightCircleImage.gameObject, CircleSizeChange, fromLCSize, toLCSize, GetWaitFromFrame(28)).setEase(LeanTweenType.easeOutCirc);
                    });

                });

                // Fans start together at frame 18 but differ in duration: fan 1 runs 33 frames (to
                // 51), fan 2 runs 28 (to 46), fan 3 runs 40 (to 58). Each fades from full opacity
                // to zero while scaling up and rotating.
                LeanTween.delayedCall(GetWaitFromFrame(6), () =>
                {

                    //扇１

                    gofanEffect1.SetActive(true);
                    Color fromFan = new Color(1f, 1f, 1f, 1.0f);
                    Color toFan = new Color(1f, 1f, 1f, 0f);
                    LeanTween.value(gofanEffect1, FanColorChange, fromFan, toFan, GetWaitFromFrame(33)).setEase(LeanTweenType.easeOutCirc);

                    Vector3 fromFanSize = new Vector3(0.3f, 0.3f, 1.0f);
                    Vector3 toFanSize = new Vector3(3.5f, 2.7f, 1.0f);
                    LeanTween.value(gofanEffect1, FanSizeChange, fromFanSize, toFanSize, GetWaitFromFrame(33)).setEase(LeanTweenType.easeOutCirc);

                    // Rotation is interpolated component-wise on a Vector3 and written to
                    // eulerAngles, so the fan turns through 95 degrees, from 35 to 130, without
                    // wrap-around.
                    Vector3 fromFanAngle = new Vector3(0f, 0f, 35f);
                    Vector3 toFanAngle = new Vector3(0f, 0f, 130f);
                    LeanTween.value(gofanEffect1, FanAngleChange, fromFanAngle, toFanAngle, GetWaitFromFrame(33)).setEase(LeanTweenType.easeOutCirc);

                    //扇２
                    gofanEffect2.SetActive(true);
                    fromFan = new Color(1f, 1f, 1f, 1.0f);
                    toFan = new Color(1f, 1f, 1f, 0f);
                    LeanTween.value(gofanEffect2, FanColorChange2, fromFan, toFan, GetWaitFromFrame(28)).setEase(LeanTweenType.easeOutQuart);
                    fromFanSize = new Vector3(0.5f, 0.5f, 1.0f);
                    toFanSize = new Vector3(3.0f, 3.0f, 1.0f);
                    LeanTween.value(gofanEffect2, FanSizeChange2, fromFanSize, toFanSize, GetWaitFromFrame(28)).setEase(LeanTweenType.easeOutQuart);

                    // Fan 2 turns the opposite way, from 180 down to 45, a 135-degree sweep over
                    // 28 frames.
                    fromFanAngle = new Vector3(0f, 0f, 180f);
                    toFanAngle = new Vector3(0f, 0f, 45f);
                    LeanTween.value(gofanEffect2, FanAngleChange2, fromFanAngle, toFanAngle, GetWaitFromFrame(28)).setEase(LeanTweenType.easeOutQuart);


                    //扇３

                    gofanEffect3.SetActive(true);
                    fromFan = new Color(1f, 1f, 1f, 1.0f);
                    toFan = new Color(1f, 1f, 1f, 0f);
                    LeanTween.value(gofanEffect3, FanColorChange3, fromFan, toFan, GetWaitFromFrame(40)).setEase(LeanTweenType.easeOutCirc);

                    // Fan 3 scales non-uniformly to 3.2 by 3.0 and turns from 150 down to 70.
                    fromFanSize = new Vector3(0.6f, 0.6f, 1.0f);
                    toFanSize = new Vector3(3.2f, 3.0f, 1.0f);
                    LeanTween.value(gofanEffect3, FanSizeChange3, fromFanSize, toFanSize, GetWaitFromFrame(40)).setEase(LeanTweenType.easeOutCirc);

                    fromFanAngle = new Vector3(0f, 0f, 150f);
                    toFanAngle = new Vector3(0f, 0f, 70f);
                    LeanTween.value(gofanEffect3, FanAngleChange3, fromFanAngle, toFanAngle, GetWaitFromFrame(40)).setEase(LeanTweenType.easeOutCirc);


                });


                // Both part images start at frame 18 and run 37 frames, to frame 55. Part 1 grows
                // to 4.0 from full opacity, and part 2 grows only to 1.5 starting at 0.8 alpha.
                LeanTween.delayedCall(GetWaitFromFrame(6), () =>
                {

                    //パーツ１
                    partialImage1.gameObject.SetActive(true);
                    Vector3 fromPartialSize = new Vector3(0.5f, 0.5f, 1.0f);
                    Vector3 toPartialSize = new Vector3(4.0f, 4.0f, 1.0f);
                    LeanTween.value(partialImage1.gameObject, PartialSizeChange1, fromPartialSize, toPartialSize, GetWaitFromFrame(37)).setEase(LeanTweenType.easeOutCirc);

                    Color fromPartialColor = new Color(1f, 1f, 1f, 1.0f);
                    Color toPartialColor = new Color(1f, 1f, 1f, 0.0f);
                    LeanTween.value(partialImage1.gameObject, PartialColorChange1, fromPartialColor, toPartialColor, GetWaitFromFrame(37)).setEase(LeanTweenType.easeOutCirc);


                    //パーツ２
                    partialImage2.gameObject.SetActive(true);
                    fromPartialSize = new Vector3(0.5f, 0.5f, 1.0f);
                    toPartialSize = new Vector3(1.5f, 1.5f, 1.0f);
                    LeanTween.value(partialImage2.gameObject, PartialSizeChange2, fromPartialSize, toPartialSize, GetWaitFromFrame(37)).setEase(LeanTweenType.easeOutCirc);

                    fromPartialColor = new Color(1f, 1f, 1f, 0.8f);
                    toPartialColor = new Color(1f, 1f, 1f, 0.0f);
                    LeanTween.value(partialImage2.gameObject, PartialColorChange2, fromPartialColor, toPartialColor, GetWaitFromFrame(37)).setEase(LeanTweenType.easeOutCirc);

                });


                //マスク
                Color fromMaskImage = new Color(1f, 1f, 1f, 0.0f);
                Color toMaskImage = new Color(1f, 1f, 1f, 0.8f);
                LeanTween.value(maskImage.gameObject, OnMaskImageColor, fromMaskImage, toMaskImage, GetWaitFromFrame(6)).setEase(LeanTweenType.easeInSine);
                maskImage.gameObject.SetActive(true);

                // Frame 20 (12 + 8): the mask restarts its fade from 0.5, not from 0.8, so alpha
                // drops from 0.8 to 0.5 between frames 18 and 20. It then fades to 0 over 18
                // frames.
                LeanTween.delayedCall(GetWaitFromFrame(8), () =>
                {

                    fromMaskImage = new Color(1f, 1f, 1f, 0.5f);
                    toMaskImage = new Color(1f, 1f, 1f, 0.0f);
                    LeanTween.value(maskImage.gameObject, OnMaskImageColor, fromMaskImage, toMaskImage, GetWaitFromFrame(18)).setEase(LeanTweenType.linear);

                    // Frame 38: once the fade has ended, the mask is deactivated so it no longer
                    // sits over the other images.
                    LeanTween.delayedCall(GetWaitFromFrame(18), () =>
                    {
                        maskImage.gameObject.SetActive(false);
                    });
                });

                //きら１
                LeanTween.delayedCall(GetWaitFromFrame(9), () =>
                {

                    Vector3 fromKiraPosition1 = new Vector3(30, 31, 1.0f);
                    Vector3 toKiraPosition1 = new Vector3(34, 35, 1.0f);
                    LeanTween.value(kira1.gameObject, OnKira1Position, fromKiraPosition1, toKiraPosition1, GetWaitFromFrame(10)).setEase(LeanTweenType.linear);
                    Color fromKiraColor1 = new Color(1f, 1f, 1f, 0.6f);
                    Color toKiraColor1 = new Color(1f, 1f, 1f, 0.0f);
                    LeanTween.value(kira1.gameObject, OnKira1Color, fromKiraColor1, toKiraColor1, GetWaitFromFrame(10)).setEase(LeanTweenType.linear);
                    kira1.gameObject.SetActive(true);
                });

                // Sparkle 2 at frame 16 (12 + 4): it drifts outward by (-6, -9) over 12 frames
                // from 0.4 alpha. The four sparkles start in the order 2, 3, 1, 4, not by their
                // numbering.
                LeanTween.delayedCall(GetWaitFromFrame(4), () =>
                {

                    //きら２
                    Vector3 fromKiraPosition2 = new Vector3(-16, -25, 1.0f);
                    Vector3 toKiraPosition2 = new Vector3(-22, -34, 1.0f);
                    LeanTween.value(kira2.gameObject, OnKira2Position, fromKiraPosition2, toKiraPosition2, GetWaitFromFrame(12)).setEase(LeanTweenType.linear);
                    Color fromKiraColor2 = new Color(1f, 1f, 1f, 0.4f);
                    Color toKiraColor2 = new Color(1f, 1f, 1f, 0.0f);
                    LeanTween.value(kira2.gameObject, OnKira2Color, fromKiraColor2, toKiraColor2, GetWaitFromFrame(12)).setEase(LeanTweenType.linear);
                    kira2.gameObject.SetActive(true);
                });

                // Sparkle 3 at frame 18 (12 + 6) drifts by (-4, 5) over 12 frames from 0.7 alpha.
                LeanTween.delayedCall(GetWaitFromFrame(6), () =>
                {

                    //きら３
                    Vector3 fromKiraPosition3 = new Vector3(-16, 9, 1.0f);
                    Vector3 toKiraPosition3 = new Vector3(-20, 14, 1.0f);
                    LeanTween.value(kira3.gameObject, OnKira3Position, fromKiraPosition3, toKiraPosition3, GetWaitFromFrame(12)).setEase(LeanTweenType.linear);
                    Color fromKiraColor3 = new Color(1f, 1f, 1f, 0.7f);
                    Color toKiraColor3 = new Color(1f, 1f, 1f, 0.0f);
                    LeanTween.value(kira3.gameObject, OnKira3Color, fromKiraColor3, toKiraColor3, GetWaitFromFrame(12)).setEase(LeanTweenType.linear);
                    kira3.gameObject.SetActive(true);
                });

                // Sparkle 4 at frame 25 (12 + 13) drifts by (4, -6) over 10 frames from 0.5 alpha.
                LeanTween.delayedCall(GetWaitFromFrame(13), () =>
                {

                    //きら４
                    Vector3 fromKiraPosition4 = new Vector3(24, -20, 1.0f);
                    Vector3 toKiraPosition4 = new Vector3(28, -26, 1.0f);
                    LeanTween.value(kira4.gameObject, OnKira4Position, fromKiraPosition4, toKiraPosition4, GetWaitFromFrame(10)).setEase(LeanTweenType.linear);
                    Color fromKiraColor4 = new Color(1f, 1f, 1f, 0.5f);
                    Color toKiraColor4 = new Color(1f, 1f, 1f, 0.0f);
                    LeanTween.value(kira4.gameObject, OnKira4Color, fromKiraColor4, toKiraColor4, GetWaitFromFrame(10)).setEase(LeanTweenType.linear);
                    kira4.gameObject.SetActive(true);
                });


            });

        }

        /// <summary>
        /// Resets only the white overlay and the sparkles that StartTodayAnimation uses. The other
        /// effect images and messegepanel keep whatever state they had.
        /// </summary>
        public void InitializeTodayAnimation()
        {

            whiteImage.gameObject.SetActive(false);

            kira1.gameObject.SetActive(false);
            kira2.gameObject.SetActive(false);
            kira3.gameObject.SetActive(false);
            kira4.gameObject.SetActive(false);

        }

        /// <summary>
        /// Timeline in 30 fps frames: the white overlay appears at frame 36 and rises from 0.3 to
        /// full alpha by frame 38. At frame 38 messegepanel is shown and the overlay fades out over
        /// 8 frames, ending at 46. The sparkle loops then begin at frames 43, 49, 57 and 66.
        /// </summary>
        public void StartTodayAnimation()
        {

            LeanTween.delayedCall(GetWaitFromFrame(36), () =>
            {

                whiteImage.gameObject.SetActive(true);
                Color fromWhiteBG = new Color(1f, 1f, 1f, 0.3f);
                Color toWhiteBG = new Color(1f, 1f, 1f, 1.0f);
                LeanTween.value(whiteImage.gameObject, WhiteBGColorChange, fromWhiteBG, toWhiteBG, GetWaitFromFrame(2)).setEase(LeanTweenType.linear);

                LeanTween.delayedCall(GetWaitFromFrame(2), () =>
                {

                    // Shown at the fully white frame, so the overlay hides the panel popping in.
                    messegepanel.SetActive(true);
                    fromWhiteBG = new Color(1f, 1f, 1f, 1.0f);
                    toWhiteBG = new Color(1f, 1f, 1f, 0.0f);
                    LeanTween.value(whiteImage.gameObject, WhiteBGColorChange, fromWhiteBG, toWhiteBG, GetWaitFromFrame(8)).setEase(LeanTweenType.linear);
                });

            });
            // Start times are staggered per sparkle, for example 43 / 30 ≈ 1.43 s and 66 / 30 =
            // 2.2 s, so the loops run out of phase.
            LeanTween.delayedCall(GetWaitFromFrame(43), () => { StartKira1Animation(); });
            LeanTween.delayedCall(GetWaitFromFrame(57), () => { StartKira2Animation(); });
            LeanTween.delayedCall(GetWaitFromFrame(49), () => { StartKira3Animation(); });
            LeanTween.delayedCall(GetWaitFromFrame(66), () => { StartKira4Animation(); });

        }

        //きら１
        void StartKira1Animation()
        {

            //角度
            Vector3 fromKiraAngle1 = new Vector3(0f, 0f, 190f);
            // The angle is written to eulerAngles, a world rotation, whereas StartAnimation moves
            // the sparkles through localPosition.
            Vector3 toKiraAngle1 = new Vector3(0f, 0f, 100f);
            LeanTween.value(kira1.gameObject, OnKira1Angle, fromKiraAngle1, toKiraAngle1, GetWaitFromFrame(9)).setEase(LeanTweenType.linear);
            Color fromKiraColor1 = new Color(1f, 1f, 1f, 0.6f);
            Color toKiraColor1 = new Color(1f, 1f, 1f, 0.0f);
            LeanTween.value(kira1.gameObject, OnKira1Color, fromKiraColor1, toKiraColor1, GetWaitFromFrame(9)).setEase(LeanTweenType.linear);
            kira1.gameObject.SetActive(true);
            LeanTween.delayedCall(GetWaitFromFrame(20), () =>
            {
                StartKira1Animation();
            });
        }

        //きら２
        void StartKira2Animation()
        {

            //角度
            Vector3 fromKiraAngle2 = new Vector3(0f, 0f, 210f);
            Vector3 toKiraAngle2 = new Vector3(0f, 0f, 120f);
            LeanTween.value(kira2.gameObject, OnKira2Angle, fromKiraAngle2, toKiraAngle2, GetWaitFromFrame(9)).setEase(LeanTweenType.linear);
            Color fromKiraColor2 = new Color(1f, 1f, 1f, 0.6f);
            Color toKiraColor2 = new Color(1f, 1f, 1f, 0.0f);
            LeanTween.value(kira2.gameObject, OnKira2Color, fromKiraColor2, toKiraColor2, GetWaitFromFrame(9)).setEase(LeanTweenType.linear);
            kira2.gameObject.SetActive(true);
            LeanTween.delayedCall(GetWaitFromFrame(20), () =>
            {
                StartKira2Animation();
            });
        }

        //きら３
        void StartKira3Animation()
        {

            //角度
            Vector3 fromKiraAngle3 = new Vector3(0f, 0f, 180f);
            Vector3 toKiraAngle3 = new Vector3(0f, 0f, 90f);
            LeanTween.value(kira3.gameObject, OnKira3Angle, fromKiraAngle3, toKiraAngle3, GetWaitFromFrame(11)).setEase(LeanTweenType.linear);
            Color fromKiraColor3 = new Color(1f, 1f, 1f, 0.5f);
            Color toKiraColor3 = new Color(1f, 1f, 1f, 0.0f);
            LeanTween.value(kira3.gameObject, OnKira3Color, fromKiraColor3, toKiraColor3, GetWaitFromFrame(11)).setEase(LeanTweenType.linear);
            kira3.gameObject.SetActive(true);
            LeanTween.delayedCall(GetWaitFromFrame(24), () =>
            {
                StartKira3Animation();
            });
        }

        //きら４
        void StartKira4Animation()
        {

            //角度
            Vector3 fromKiraAngle4 = new Vector3(0f, 0f, 250f);
            Vector3 toKiraAngle4 = new Vector3(0f, 0f, 160f);
            LeanTween.value(kira4.gameObject, OnKira4Angle, fromKiraAngle4, toKiraAngle4, GetWaitFromFrame(14)).setEase(LeanTweenType.linear);
            Color fromKiraColor4 = new Color(1f, 1f, 1f, 0.5f);
            Color toKiraColor4 = new Color(1f, 1f, 1f, 0.0f);
            LeanTween.value(kira4.gameObject, OnKira4Color, fromKiraColor4, toKiraColor4, GetWaitFromFrame(14)).setEase(LeanTweenType.linear);
            kira4.gameObject.SetActive(true);
            LeanTween.delayedCall(GetWaitFromFrame(19), () =>
            {
                StartKira4Animation();
            });
        }

        /// <summary>
        /// Converts a frame count at 30 fps to seconds for LeanTween, for example 60 → 2.0 and 12 →
        /// 0.4. Float division keeps fractional results such as 2 → about 0.067.
        /// </summary>
        private float GetWaitFromFrame(int flashframenum)
        {

            //30fpsのフレームに合わせる
            return (flashframenum) / 30f;
        }

        /// <summary>
        /// Tween callbacks from here on apply each interpolated value straight to one image or
        /// transform. They are kept separate so every LeanTween.value call can name the exact
        /// target it drives.
        /// </summary>
        void OnGetImageScale(Vector3 size)
        {
            getAnimationImage.transform.localScale = size;
        }

        void OnGetImageColor(Color col)
        {
            getAnimationImage.color = col;
        }

        void OnMaskImageColor(Color col)
        {
            maskImage.color = col;
        }

        void OnKira1Position(Vector3 kposition)
        {
            kira1.transform.localPosition = kposition;
        }

        /// <summary>
        /// Sets world Euler angles, so any rotation on parent objects is overridden rather than
        /// added to.
        /// </summary>
        void OnKira1Angle(Vector3 kangle)
        {
            kira1.transform.eulerAngles = kangle;
        }

        void OnKira1Color(Color col)
        {
            kira1.color = col;
        }
        void OnKira2Position(Vector3 kposition)
        {
            kira2.transform.localPosition = kposition;
        }

        void OnKira2Angle(Vector3 kangle)
        {
            kira2.transform.eulerAngles = kangle;
        }

        void OnKira2Color(Color col)
        {
            kira2.color = col;
        }
        void OnKira3Position(Vector3 kposition)
        {
            kira3.transform.localPosition = kposition;
        }

        void OnKira3Angle(Vector3 kangle)
        {
            kira3.transform.eulerAngles = kangle;
        }

        void OnKira3Color(Color col)
        {
            kira3.color = col;
        }
        void OnKira4Position(Vector3 kposition)
        {
            kira4.transform.localPosition = kposition;
        }

        void OnKira4Angle(Vector3 kangle)
        {
            kira4.transform.eulerAngles = kangle;
        }

        void OnKira4Color(Color col)
        {
            kira4.color = col;
        }

        /// <summary>
        /// Although StartAnimation attaches this tween to whiteImage's GameObject, the colour
        /// written here is bgImage's.
        /// </summary>
        void BGColorChange(Color col)
        {
            bgImage.color = col;
        }

        void WhiteBGColorChange(Color col)
        {
            whiteImage.color = col;
        }

        /// <summary>
        /// Writes to the GameObject's transform, while FanColorChange writes to the separate
        /// fanEffect1 Image.
        /// </summary>
        void FanSizeChange(Vector3 size)
        {
            gofanEffect1.transform.localScale = size;
        }

        void FanColorChange(Color col)
        {
            fanEffect1.color = col;
        }

        /// <summary>
        /// Like the sparkle angles, this writes world Euler angles.
        /// </summary>
        void FanAngleChange(Vector3 angle)
        {
            gofanEffect1.transform.eulerAngles = angle;
        }

        void FanSizeChange2(Vector3 size)
        {
            gofanEffect2.transform.localScale = size;
        }

        void FanColorChange2(Color col)
        {
            fanEffect2.color = col;
        }

        void FanAngleChange2(Vector3 angle)
        {
            gofanEffect2.transform.eulerAngles = angle;
        }

        void FanSizeChange3(Vector3 size)
        {
            gofanEffect3.transform.localScale = size;
        }

        void FanColorChange3(Color col)
        {
            fanEffect3.color = col;
        }

        void FanAngleChange3(Vector3 angle)
        {
            gofanEffect3.transform.eulerAngles = angle;
        }

        /// <summary>
        /// Drives the size steps in StartAnimation: held at 1.2, shrunk to 0.5, then expanded to
        /// 5.0.
        /// </summary>
        void CircleSizeChange(Vector3 size)
        {
            lightCircleImage.transform.localScale = size;
        }

        void CircleColorChange(Color col)
        {
            lightCircleImage.color = col;
        }

        /// <summary>
        /// Drives the part 1 growth from 0.5 to 4.0. PartialSizeChange2 below drives part 2 only up
        /// to 1.5.
        /// </summary>
        void PartialSizeChange1(Vector3 size)
        {
            partialImage1.transform.localScale = size;
        }

        void PartialColorChange1(Color col)
        {
            partialImage1.color = col;
        }
        void PartialSizeChange2(Vector3 size)
        {
            partialImage2.transform.localScale = size;
        }

        void PartialColorChange2(Color col)
        {
            partialImage2.color = col;
        }

    }


}
