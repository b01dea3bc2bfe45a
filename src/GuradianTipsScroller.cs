/*
 * A horizontal carousel of guardian tips. Start launches the arrow guidance animations and an
 * automatic scroll coroutine. UpdateBgImage adds one tip cell per entry in
 * TemporarilySaved.tipsModels, pairing each entry with the render texture at the same index. It
 * then sets the snap scroller's page count. With exactly one page, it hides both arrows and
 * disables snapping.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Frontier;
using System;
using UniRx;
using CONSTPARAM;
using Elephant;
using System.Collections.Generic;
using DG.Tweening;
using Codex;
using CONSTVALUE;
using Unity.Linq;

public class GuradianTipsScroller : Codex.Object2D
{
    private const int AUTO_SCROLL_TIME = 3;

    [SerializeField]
    HorizontalLayoutGroup tipsHorizontalLayout;

    [SerializeField]
    GameObject rightButton;

    [SerializeField]
    GameObject leftButton;

    [SerializeField]
    GameObject tipsObject;

    [SerializeField]
    ScrollRectSnap scrollSnap;

    protected override IEnumerator Start()
    {
        rightButton.GetComponent<QuestScrollArrowAnimation>().StartScrollGuidanceAnimation();
        leftButton.GetComponent<QuestScrollArrowAnimation>().StartScrollGuidanceAnimation();

        Observable.FromCoroutine(() => scrollSnap.AutoScroll(AUTO_SCROLL_TIME)).Subscribe().AddTo(this.gameObject);
        yield break;
    }

    public IEnumerator UpdateBgImage(RenderTexture[] texArray)
    {
        var guardians = TemporarilySaved.tipsModels;
        for (int i = 0; i < guardians.Count; i++)
        {
            if(guardians[i].prefab == "serenade_banshee")
            {
                // This prefab gets no cell, but its texture index is still skipped. texArray must
                // therefore line up with tipsModels by index and cover every index that does get a
                // cell.
                continue;
            }
            var cell = tipsHorizontalLayout.gameObject.Add(tipsObject).GetComponent<TipsGuardianController>();
            cell.SetData(guardians[i], texArray[i]);
        }
        int pageNum = guardians.Count;
        scrollSnap.InitPageNum(pageNum, 1);

        // A single page has nowhere to scroll, so the arrows and snapping are turned off. Any
        // other count, including zero, leaves snapping enabled.
        if (pageNum == 1)
        {
            rightButton.SetActive(false);
            leftButton.SetActive(false);
            scrollSnap.enabled = false;
        }
        else 
        {
            scrollSnap.enabled = true;
        }
        yield break;
    }

}
