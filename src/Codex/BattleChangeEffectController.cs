/*
 * Plays a timed area-transition overlay. On Start every image is hidden, the area number sprite is
 * loaded, and a set of LeanTween fades and slides, staggered by delays, runs in parallel. At the
 * same time the 3D controller plays a camera move whose completion calls OnCompleteEffect. The
 * object destroys itself when the main effect image finishes its second fade. AreaNumber must be
 * set before Start runs, because the sprite is chosen only there.
 */
using Codex;
using UnityEngine;
using UnityEngine.UI;

namespace Codex {
public class BattleChangeEffectController : TweenEffectBase {

	[SerializeField]
	Image BattleChangeEffect;
	[SerializeField]
	Image Background;
	[SerializeField]
	Image DataTransfer;
	[SerializeField]
	Image Target;
	[SerializeField]
	RectTransform NextAreaNumber;
	[SerializeField]
	Image Number;

	/// <summary>
	/// Defaults to area 1. It is read only once in Start, so changing it afterwards does not change
	/// the number shown.
	/// </summary>
	int areaNumber = 1;
	public int AreaNumber { get { return this.areaNumber; } set { this.areaNumber = value; } }

	void Start () {

		BattleChangeEffect.SetAlpha(0);
		Background.SetAlpha(0);
		DataTransfer.SetAlpha(0);
		Target.SetAlpha(0);

		// The sprite name is the prefix plus the number, e.g. area 3 loads "area_title_moji3".
		Number.sprite = SpriteLoader.loadSprite("area_title_moji" + this.areaNumber);
		// Resizes the image to match the sprite that was just loaded.
		Number.SetNativeSize();
		NextAreaNumber.SetAnchoredPosX(-800);
		Target.rectTransform.SetAnchoredPosX(20);

		BattlePlayer.Instance.Controller3D.PlayWakingCamera(0.35f, 5, () => OnCompleteEffect(), 0.1f);

		// Fades to 0.6 over 1 s, holds 0.7 s, then fades out over 1 s. It ends at 2.7 s, when the
		// whole object is destroyed.
		LeanTween.alpha(BattleChangeEffect.rectTransform, 0.6f, 1f).setOnComplete(_ => {
			LeanTween.alpha(BattleChangeEffect.rectTransform, 0f, 1f).setDelay(0.7f).setOnComplete(x =>
			{
				// Unparenting removes the object from its parent's hierarchy at once, because
				// Destroy only takes effect at the end of the frame.
				transform.SetParent(null);
				Destroy(gameObject);
			});
		});
		LeanTween.alpha(Background.rectTransform, 1f, 0.5f);
		LeanTween.alpha(DataTransfer.rectTransform, 1f, 0.5f).setDelay(0.5f).setOnComplete(x => {
			LeanTween.alpha(DataTransfer.rectTransform, 0f, 1f).setDelay(1f);
		});
		LeanTween.moveLocalX(NextAreaNumber.gameObject, 0, 0.5f).setEase(LeanTweenType.easeOutCubic).setOnComplete(_ => {
			LeanTween.moveLocalX(NextAreaNumber.gameObject, 800, 0.5f).setDelay(1.4f).setEase(LeanTweenType.easeOutCubic);
		});
		LeanTween.alpha(Target.rectTransform, 1f, 0.5f).setDelay(0.8f);
		LeanTween.move(Target.rectTransform, new Vector2(120f, Target.rectTransform.anchoredPosition.y), 0.5f).setDelay(0.8f);

		var canvasGroup = GetComponent<CanvasGroup>();
		LeanTween.value(this.gameObject, 1.0f, 0.0f, 1.0f)
			.setOnUpdate((float value) => { canvasGroup.alpha = value; })
			.setDelay(1.7f);
	}
}
}
