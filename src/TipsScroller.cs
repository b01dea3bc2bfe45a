/*
 * Builds a horizontal, snapping page strip of tip images. Start loads the sprites of tips whose
 * use_type is 2, UpdateBgImage adds one page per sprite and sets up the snap and arrow buttons,
 * and SetBg clones one page.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using System;
using Codex;

public class TipsScroller : Object2D
{
    [SerializeField]
    private HorizontalLayoutGroup tipsHorizontalLayout;
    [SerializeField]
    private GameObject rightButton;
    [SerializeField]
    private GameObject leftButton;
    [SerializeField]
    private GameObject tipsObject;
    [SerializeField, ReadOnly]
    private List<Sprite> tipsList = new List<Sprite>();
    [SerializeField]
    private ScrollRectSnap scrollSnap;

    private void OnDestroy()
    {
        tipsHorizontalLayout = null;
        rightButton = leftButton = tipsObject = null;
        scrollSnap = null;
        this.tipsList.Clear();
        this.tipsList = null;
    }

    private IEnumerator Start()
    {
        rightButton.GetComponent<QuestScrollArrowAnimation>().StartScrollGuidanceAnimation();
        leftButton.GetComponent<QuestScrollArrowAnimation>().StartScrollGuidanceAnimation();

        // Fetches the tips list synchronously only when no cached list exists.
        if (DATAPOOL.ROOT.Tipslist == null)
        {
              DATAPOOL.ROOT.Tipslist = jsonrpc_client.requestJsonSync<Datapool.Staticdata.Tipslist>("Tipslist");
        }

        // Selects tips with use_type 2 and loads "Tips/" + sprite from resources, turning each
        // texture into a sprite.
        var loadtips = DATAPOOL.ROOT.Tipslist.Where(x => x.Value.use_type == 2)
                                   .Select(x => x.Value)
                                   .Select(
                                       x => AssetLoader.fromRes<Texture2D>("Tips/" + x.sprite)
                                                       .Select(img => img.CreateSprite()));

        // WhenAll waits for every load and keeps the sprites in the same order as the tips list.
        yield return Observable.WhenAll(loadtips)
                               .StartAsCoroutine(result => this.tipsList = result.ToList());

        yield return Observable.FromCoroutine(() => this.UpdateBgImage()).StartAsCoroutine();
        yield break;
    }

    public IEnumerator UpdateBgImage()
    {
        foreach (var img in this.tipsList)
        {
            yield return Observable.FromCoroutine(() => this.SetBg(img)).StartAsCoroutine();
        }

        int pageNum = this.tipsList.Count();

        // The page count is set only after all pages exist.
        this.scrollSnap.InitPageNum(pageNum, 1);
        
        // A single page hides both arrows and turns off snapping; any other count keeps snapping
        // on.
        if(pageNum == 1)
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

    private IEnumerator SetBg(Sprite img)
    {
        // Clones the page template under the layout group and sets the clone's Image sprite.
        var cell = this.tipsHorizontalLayout.gameObject.Add(this.tipsObject, TransformCloneType.KeepOriginal);
        cell.GetComponent<Image>()
            .sprite = img;

        yield break;
    }
}
