/*
 * Shows a rank-up popup that compares the stats of two player ranks and lists the changes as rows.
 * Start waits for sound effect 224 to load, then wires the skill button and a one-shot tap
 * handler, and plays the intro animation and sound. parameter_up_animation_start adds the rows one
 * by one, then bounces in the skill button and sets rankUpInEnd. The first tap after that fades
 * the rows out and plays the fade-out animation. Pressing the skill button cancels the tap
 * handler, emits animationEnd, destroys the popup and pushes screen 70.
 */
using Constant;
using DG.Tweening;
using Datapool.Staticdata;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Codex
{
  public class RankUpEffect : Object2D
  {
    /// <summary>
    /// The defaults 1 and 2 apply only until SetNewRank is called.
    /// </summary>
    private int prevRank = 1;
    private int currRank = 2;
    [SerializeField]
    private Text prevRankText;
    [SerializeField]
    private Text currRankText;
    [SerializeField]
    private Button skillButton;
    [SerializeField]
    private GameObject rankUpParamRes;
    [SerializeField]
    private GameObject rankUpParameterVertical;
    [SerializeField]
    private Animator animator;
    private const int SE_ID = 224;
    private List<RankUpParam> rankUpList = new List<RankUpParam>();
    /// <summary>
    /// Emits one Unit and completes in fadeOutEnd; OnDestroy completes it again.
    /// </summary>
    private Subject<Unit> animationEnd = new Subject<Unit>();
    /// <summary>
    /// Blocks the tap handler and is set only at the end of rankUpParamCreate.
    /// </summary>
    private bool rankUpInEnd;

    public RankUpEffect()
    {
    }

    protected override IEnumerator Start()
    {
      // The click lambda captures this variable, so the tap subscription assigned below is what it
      // disposes.
      IDisposable cd = (IDisposable) null;
      yield return (object) Observable.StartAsCoroutine<Unit>(SingletonBase<SePlayer>.Instance.LoadAsync(224, false), new CancellationToken());
      this.skillButton.OnClickAsObservable().SelectMany<Unit, GameObject>((Func<Unit, IObservable<GameObject>>) (_ =>
      {
        // Disposing the tap subscription stops the fade sequence from starting after the popup is
        // destroyed.
        cd.Dispose();
        this.fadeOutEnd();
        return SingletonBase<ScreenManager>.Instance.PushScreen(70, (Action<GameObject>) null, UnityEngine.ScreenManagement.LoadSceneMode.Single);
      })).Subscribe<GameObject>().AddTo((Component) this);
      ObservableEventTrigger eventTrigger = this.gameObject.SafeAddComponent<ObservableEventTrigger>();
      // Taps are dropped until rankUpInEnd is true, and FirstOrDefault takes only one tap, so
      // anim2 runs at most once.
      cd = eventTrigger.OnPointerDownAsObservable().Where<PointerEventData>((Func<PointerEventData, bool>) (_ => this.rankUpInEnd)).AsUnitObservable<PointerEventData>().FirstOrDefault<Unit>().SelectMany<Unit>(new Func<IEnumerator>(this.anim2)).Subscribe<Unit>().AddTo((Component) this);
      this.animator.Play("RankUpEffect@rankupin");
      SingletonBase<SePlayer>.Instance.Play(224);
    }

    private IEnumerator anim2()
    {
      // Disabling the button keeps the skill screen from opening while the rows fade out.
      this.skillButton.enabled = false;
      using (List<RankUpParam>.Enumerator enumerator = this.rankUpList.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          RankUpParam current = enumerator.Current;
          // Each row waits 0.5 s before fading, so three rows fade at 0.5, 1.0 and 1.5 s, and then
          // the fade-out animation plays.
          yield return (object) new WaitForSeconds(0.5f);
          current.PlayFadeOut();
        }
      }
      this.animator.Play("RankUpEffect@fadeout");
    }

    /// <summary>
    /// Row creation reads these ranks, so call this before parameter_up_animation_start.
    /// </summary>
    public void SetNewRank(int rank, int prev)
    {
      this.currRank = rank;
      this.prevRank = prev;
      this.prevRankText.text = this.prevRank.ToString();
      this.currRankText.text = this.currRank.ToString();
    }

    public void parameter_up_animation_start()
    {
      this.StartCoroutine(this.rankUpParamCreate());
    }

    private IEnumerator rankUpParamCreate()
    {
      RankUpEffect rankUpEffect = this;
      Datapool.Staticdata.Playerrank prev = DATAPOOL.ROOT.Playerrank.findById(rankUpEffect.prevRank);
      Datapool.Staticdata.Playerrank curr = DATAPOOL.ROOT.Playerrank.findById(rankUpEffect.currRank);
      string str = string.Empty;
      // A stamina row is added only when the maximum differs between the two ranks.
      if (prev.stamina_max != curr.stamina_max)
      {
        RankUpParam component = rankUpEffect.rankUpParameterVertical.Add(rankUpEffect.rankUpParamRes, TransformCloneType.KeepOriginal, new bool?(), (string) null).GetComponent<RankUpParam>();
        str = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_RESULT_B_03, (object) curr.stamina_max);
        component.SetText(str, string.Empty, string.Empty);
        rankUpEffect.rankUpList.Add(component);
        yield return (object) new WaitForSeconds(0.5f);
      }
      // This row is added in every case and also passes curr.stamina_max, with a different text
      // id.
      RankUpParam component1 = rankUpEffect.rankUpParameterVertical.Add(rankUpEffect.rankUpParamRes, TransformCloneType.KeepOriginal, new bool?(), (string) null).GetComponent<RankUpParam>();
      component1.SetText(TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_RESULT_B_04, (object) curr.stamina_max), string.Empty, string.Empty);
      rankUpEffect.rankUpList.Add(component1);
      yield return (object) new WaitForSeconds(0.5f);
      if (prev.friend_max != curr.friend_max)
      {
        RankUpParam component2 = rankUpEffect.rankUpParameterVertical.Add(rankUpEffect.rankUpParamRes, TransformCloneType.KeepOriginal, new bool?(), (string) null).GetComponent<RankUpParam>();
        str = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_RESULT_B_08, (object) curr.friend_max);
        component2.SetText(str, string.Empty, string.Empty);
        rankUpEffect.rankUpList.Add(component2);
        yield return (object) new WaitForSeconds(0.5f);
      }
      if (prev.gd_max != curr.gd_max)
      {
        RankUpParam component2 = rankUpEffect.rankUpParameterVertical.Add(rankUpEffect.rankUpParamRes, TransformCloneType.KeepOriginal, new bool?(), (string) null).GetComponent<RankUpParam>();
        str = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_RESULT_B_05, (object) curr.gd_max);
        component2.SetText(str, string.Empty, string.Empty);
        rankUpEffect.rankUpList.Add(component2);
        yield return (object) new WaitForSeconds(0.5f);
      }
      // No wait follows this row, so the ps_point row comes right after it.
      if (prev.formation_max != curr.formation_max)
      {
        RankUpParam component2 = rankUpEffect.rankUpParameterVertical.Add(rankUpEffect.rankUpParamRes, TransformCloneType.KeepOriginal, new bool?(), (string) null).GetComponent<RankUpParam>();
        str = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_RESULT_B_09, (object) curr.formation_max);
        component2.SetText(str, string.Empty, string.Empty);
        rankUpEffect.rankUpList.Add(component2);
      }
      // Sums ps_point over the ranks whose ID is above prev.ID and at most curr.ID. For prev 3 and
      // curr 5, that is ranks 4 and 5. If curr is not above prev, the sum is 0.
      int num = ((IEnumerable<Datapool.Staticdata.Playerrank>) DATAPOOL.ROOT.Playerrank.Values).Where<Datapool.Staticdata.Playerrank>((Func<Datapool.Staticdata.Playerrank, bool>) (ps =>
      {
        if (prev.ID < ps.ID)
          return !(curr.ID < ps.ID);
        return false;
      })).Select<Datapool.Staticdata.Playerrank, int>((Func<Datapool.Staticdata.Playerrank, int>) (ps => ps.ps_point)).Sum();
      RankUpParam component3 = rankUpEffect.rankUpParameterVertical.Add(rankUpEffect.rankUpParamRes, TransformCloneType.KeepOriginal, new bool?(), (string) null).GetComponent<RankUpParam>();
      str = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.BATTLE_RESULT_B_07, (object) num);
      component3.SetText(str, string.Empty, string.Empty);
      rankUpEffect.rankUpList.Add(component3);
      yield return (object) new WaitForSeconds(0.5f);
      rankUpEffect.skillButton.gameObject.SetActive(true);
      Animator skillButtonAnim = rankUpEffect.skillButton.GetComponent<Animator>();
      // The button's Animator stays off while its scale tweens from 0 to 1 over 1 s, and is turned
      // back on when the tween completes.
      skillButtonAnim.enabled = false;
      rankUpEffect.skillButton.image.rectTransform.SetScale(0.0f, 0.0f).DOScale(new Vector2(1f, 1f), 1f).SetEase(Ease.OutBounce).onCompleteAsObservable().Subscribe<Tween>((Action<Tween>) (_ => skillButtonAnim.enabled = true)).AddTo((Component) rankUpEffect);
      // The 1 s wait matches the tween, so taps are accepted only after the button has fully
      // appeared.
      yield return (object) new WaitForSeconds(1f);
      rankUpEffect.rankUpInEnd = true;
    }

    /// <summary>
    /// Subscribers get one Unit and then completion when the skill button is pressed. If the popup
    /// is destroyed another way, they get completion only.
    /// </summary>
    public IObservable<Unit> animationEndAsync()
    {
      return (IObservable<Unit>) this.animationEnd.AsObservable<Unit>();
    }

    private void fadeOutEnd()
    {
      this.animationEnd.OnNext(Unit.Default);
      this.animationEnd.OnCompleted();
      this.gameObject.Destroy(false, false);
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      this.animationEnd.OnCompleted();
    }
  }
}
