/*
 * Counts down from maxLimit to zero in frame time. The remainder is shown as an Image fill ratio
 * and as truncated whole seconds in a child Text. StartView resets the countdown and stores the
 * optional callback. The per-frame subscription in Start ticks only while IsActiveAnim is true,
 * and on reaching zero it clears that flag and invokes the callback.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class LimitTimerController : MonoBehaviour
{
    #region var

    /// <summary>
    /// 現在のリミット値
    /// </summary>
    float currentLimit;

    /// <summary>
    /// 現在のリミット値を表示するやつ
    /// </summary>
    Image limitImage;

    /// <summary>
    /// 現在のリミット値テキスト
    /// </summary>
    Text limitText;

    /// <summary>
    /// リミットタイマーが0になった時に反応する用
    /// </summary>
    Action OnLimitOver;

    /// <summary>
    /// 最大リミット値
    /// </summary>
    float maxLimit = 20f;

    /// <summary>
    /// アニメーションしてるか。
    /// </summary>
    public bool IsActiveAnim { get; set; }

    #endregion

    #region function

    void Awake()
    {
        limitImage = GetComponent<Image>();
        // Requires a direct child named "Text" that carries a Text component.
        limitText = transform.FindChild("Text").GetComponent<Text>();

        limitText.text = ((int) maxLimit).ToString();
    }

    // Use this for initialization
    void Start()
    {
        Observable.EveryUpdate()
            .Where(_ =>
            {
                bool flag = true;
                return IsActiveAnim == flag;
            })
            .Subscribe(x =>
            {
                // Uses scaled frame time, so the countdown slows or halts with Time.timeScale.
                currentLimit -= Time.deltaTime;

                // 表示上マイナスにならないように。
                if (currentLimit < 0)
                {
                    // For example, currentLimit 0.01 with deltaTime 0.016 becomes -0.006 and is
                    // clamped to 0, so the fill shows empty and the text reads "0".
                    currentLimit = 0;
                }

                SetAmount();
                SetText();

                // Clearing IsActiveAnim stops later frames from ticking, so the callback fires
                // once per StartView.
                if (currentLimit <= 0)
                {
                    IsActiveAnim = false;
                    if (OnLimitOver != null)
                    {
                        OnLimitOver();
                    }
                }
            })
        .AddTo(this);
    }

    /// <summary>
    /// 制限時間をスタート
    /// </summary>
    public void StartView(Action onLimitOver = null)
    {
        currentLimit = maxLimit;
        SetAmount();
        SetText();
        IsActiveAnim = true;
        this.OnLimitOver = onLimitOver;
    }

    /// <summary>
    /// 現在のリミットの割合をセット
    /// </summary>
    void SetAmount()
    {
        // Example with maxLimit 20 and currentLimit 7.6: the fill is 0.38 and the text reads "7",
        // because the int cast truncates.
        limitImage.fillAmount = currentLimit / maxLimit;
    }

    /// <summary>
    /// 現在リミットをセット
    /// </summary>
    void SetText()
    {
        limitText.text = ((int)currentLimit).ToString();
    }

    #endregion

    void Update()
    {
    }
}
