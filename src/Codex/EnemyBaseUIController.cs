/*
 * Abstract base for an enemy's battle UI: it shows the element icon, a remaining-turn countdown
 * built from digit sprites, buff/debuff text popups and icons, and a quest target mark, and fades
 * the whole view through the inherited canvasGroup. Assigning GuardianInfo is the entry point: it
 * stores the guardian, renames and activates the object, then calls the SetGuardian hook.
 * Subclasses supply the HP display and the enemy name. The quest mark is moved out to this
 * object's parent so it draws above sibling UI, and is moved back under rect before fading out or
 * being destroyed.
 */
using Datapool.Staticdata;

using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.EventSystems;

namespace Codex
{
    public abstract class EnemyBaseUIController : Object2D
    {
        [ReadOnly]
        [SerializeField]
        EnemyGuardian_Net enemyguardian;

        public EnemyGuardian_Net GuardianInfo
        {
            get
            {
                return enemyguardian;
            }
            set
            {
                enemyguardian = value;
                // name属性を上書き
                gameObject.name = enemyguardian.index + "UI";

                element.sprite = CodexUtil.ElementSprite(enemyguardian.element);
                
                // The object is activated before SetGuardian runs, so the subclass hook works on
                // an active object.
                gameObject.SetActive(true);

                /// selfをさらにパラメータを設定する処理
                SetGuardian(enemyguardian);
            }
        }

        /// <summary>
        /// バフアイコン制御部分
        /// </summary>
        [SerializeField]
        protected BuffIconController buffIconController;

        /// <summary>
        /// quest対象になった時に付与するパーツ。カーソルマークと,ふわふわアニメーションとかを持つ親
        /// </summary>
        [SerializeField]
        protected GameObject questMarkParent;

        [SerializeField]
        protected GameObject questMarkRes;
        [SerializeField]
        GameObject buffTextRes;

        //属性アイコン
        [SerializeField]
        Image element;

        [SerializeField]
        HorizontalLayoutGroup remainBase;
        [SerializeField]
        Image remainTurn;
        [SerializeField]
        Image[] remainTurnNum;

        /// <summary>
        /// Last value passed to Next. Zero means the countdown has faded out or has not been shown
        /// yet, so the next call to Next fades the digits back in.
        /// </summary>
        [SerializeField]
        int currentNext;

        /// <summary>
        /// 死亡などで消滅扱いか
        /// </summary>
        [SerializeField]
        bool isDeadView;
        /// <summary>
        /// 死亡などで消滅扱いか
        /// </summary>
        public bool IsDeadView
        {
            get { return isDeadView; }
        }

        /// <summary>The boss portrait that EnemyLayerController placed on this UI when the boss spawned or resumed.</summary>
        public GameObject DeadUI;

        /// <summary>
        /// HP display hooks. Each subclass decides how to animate the change from before to after.
        /// </summary>
        public abstract void HpUp(int before, int after);
        public abstract void HpDown(int before, int after,int damage);

        public abstract void SetHp(int after,int part);

        protected override void Awake()
        {
            base.Awake();
            if (!ApplicationManager.IsJpApp)
            {
                //Sibilingにappendした際に,最後になるはずなので表示優先度合わせの為にターンアイコンを先に配置
                var siblingIndex = remainTurnNum[0].rectTransform.parent.GetComponent<RectTransform>().GetSiblingIndex();
                remainTurn.rectTransform.SetSiblingIndex(siblingIndex);

                // Outside the JP app the icon and digits sit side by side with a fixed left
                // padding. The JP layout instead uses negative spacing, so the items overlap.
                remainBase.spacing = 0;
                remainBase.padding.left = 45;
            }
            else
            {
                remainBase.spacing = -33.47f;
                
            }
            // The countdown stays hidden, with the turn icon fully transparent, until Next is
            // first called.
            remainBase.SetActive(false);
            remainTurn.color = new Color(1, 1, 1,0);
        }

        public BuffIconController BuffController()
        {
            return buffIconController;
        }
      
        /// <summary>
        /// バフデバフの表示
        /// </summary>
        /// <param name="abi"></param>
        public void BuffDebuff(Ability abi)
        {//abi:バフデバフ

            // A null ability adds no popup and no icon.
            if (abi == null)
            {
                return;
            }

            if (abi.IsBuffDebuff())
            {
                //リソースからアイコンを生成して追加
                GameObject tex = gameObject.Add(buffTextRes);
                Image icon = tex.GetComponent<Image>();
                icon.sprite = abi.BuffTextSprite();
            }

            // One ability can produce two popups: a buff/debuff text and, when proc is non-zero,
            // an abnormality text. The icon is added in either case.
            if (abi.proc != 0)
            {
                //リソースからアイコンを生成して追加
                GameObject tex = gameObject.Add(buffTextRes);
                Image icon = tex.GetComponent<Image>();
                icon.sprite = abi.AbnormalityTextSprite();
            }

            buffIconController.AddIcon(abi,false);
        }

        public void AbilityResistedEffect(int param_id)
        {
            //抵抗されたという表示
            GameObject resistEffect = gameObject.Add(buffTextRes);

            // The popup is moved to this object's parent, keeping its world position, and set as
            // last sibling so it draws over the sibling enemy UI.
            var parent = gameObject.Parent();
            resistEffect.transform.SetParent(parent.transform, true);
            resistEffect.transform.SetAsLastSibling();

            Image bufficon = resistEffect.GetComponent<Image>();

            // For 0 or -1 the popup keeps the prefab's own sprite.
            if (param_id != 0 && param_id != -1)
            {
                // 状態異常のエフェクト
                bufficon.sprite = SpriteLoader.loadSprite("battle_state_moji" + param_id);
            }
        }

        protected virtual void SetGuardian(EnemyGuardian_Net guardian)
        {

        }
        [Button("method", "viewName")]
        public int viewName;

        public int a;
        /// <summary>
        /// Inspector button target: replays Next with the value in a.
        /// </summary>
        public void method()
        {
            Next(a);
        }
        public void Next(int next)
        {

            remainBase.SetActive(true);
            remainTurnNum[0].color = Color.white;
            remainTurn.color = Color.white;
            // Two digits are shown. For 23: ones = 3, tens = 2, and "2","3" are drawn. For 123:
            // tens = 12, tensDigit = 2, so "23" is shown and the hundreds are dropped.
            if (next >= 10)
            {
                int ones = next % 10;
                int tens = next / 10;
                int tensDigit = tens % 10;
                remainTurnNum[0].sprite = CodexUtil.TurnSprite(tensDigit);
                remainTurnNum[0].SetNativeSize();
                remainTurnNum[1].enabled = true;
                remainTurnNum[1].sprite = CodexUtil.TurnSprite(ones);
                remainTurnNum[1].SetNativeSize();
            }
            else
            {
                remainTurnNum[0].sprite = CodexUtil.TurnSprite(next);
                remainTurnNum[0].SetNativeSize();
                remainTurnNum[1].enabled = false;
                // With 0 or 1 turns left, the digit and the turn icon turn red (255, 97, 97).
                if (next < 2)
                {
                    remainTurnNum[0].color = new Color32(255, 97, 97, 255);
                    remainTurn.color = new Color32(255, 97, 97, 255);
                }
                else
                {
                    remainTurnNum[0].color = Color.white;
                    remainTurn.color = Color.white;
                }
            }
            // When the countdown reaches 0, everything fades out over 0.5 s after a 0.5 s delay.
            if (next == 0)
            {
                Sequence seq = DOTween.Sequence();
                seq.SetDelay(0.5f);
                seq.Append(remainTurn.DOFade(0f, 0.5f));
                seq.Join(remainTurnNum[0].DOFade(0f, 0.5f));
                seq.Join(remainTurnNum[1].DOFade(0f, 0.5f));
            }
            // Coming back from 0, including the first call, everything fades back in over 0.5 s.
            if (currentNext == 0)
            {
                Sequence seq = DOTween.Sequence();
                seq.Append(remainTurn.DOFade(1f, 0.5f));
                seq.Join(remainTurnNum[0].DOFade(1f, 0.5f));
                seq.Join(remainTurnNum[1].DOFade(1f, 0.5f));
            }

           
            currentNext = next;
        }
        /// <summary>
        /// The base only sets the dead flag. Any visual removal is left to overrides.
        /// </summary>
        public virtual void FadeAndDestroyUI()
        {
            isDeadView = true;
        }


        public virtual void CreateEnemyName()
        {
        }
        public virtual void ShowEnemyName()
        {
        }
        public virtual void HideEnemyName()
        {
        }

        /// <summary>
        /// Rebuilds the icon list from scratch by looking up each id in the Ability table. An empty
        /// array leaves no icons.
        /// </summary>
        public void ResetIcon(int[] buffs)
        {
            buffIconController.RemoveAll();
            foreach (int id in buffs)
            {
                buffIconController.AddIcon(DatapoolFinderEx.findById<Ability, int>(DATAPOOL.ROOT.Ability, id),false);
            }
        }

        public void DelayShotAnimation()
        {
            // Pulses the turn icon to 1.2 scale over 0.1 s, then resets it 0.5 s after the tween
            // completes. AddTo ends the subscription when this object is destroyed.
            LTDescr descr = LeanTween.scale(remainTurn.rectTransform, new Vector2(1.2f, 1.2f), 0.1f);
            descr.OnCompleteAsync().Delay(TimeSpan.FromSeconds(0.5)).Subscribe(x =>
            {
                remainTurn.rectTransform.localScale = new Vector2(1, 1);
            }).AddTo(gameObject);
        }
        public void FadeOut()
        {
            // Unity's overloaded null check: skips the fade if this component has already been
            // destroyed.
            if (this == null)
            {
                return;
            }
            // The mark is put back under this object's rect before alpha is tweened from 1 to 0
            // over 0.1 s.
            questMarkParent.transform.SetParent(rect, true);
            LTDescr descr = LeanTween.value(gameObject, 1, 0, 0.1f).setEase(LeanTweenType.easeInQuad);
            descr.setOnUpdate((float value) =>
            {
                canvasGroup.alpha = value;
            });
        }

        public void FadeIn()
        {
            // Mirror of FadeOut: the mark is lifted to the parent as its last child, then alpha is
            // tweened from 0 to 1.
            questMarkParent.GetComponent<RectTransform>().SetParent(gameObject.Parent().GetComponent<RectTransform>(), true);
            gameObject.Parent().MoveToLast(questMarkParent);


            LTDescr descr = LeanTween.value(gameObject, 0, 1, 0.1f).setEase(LeanTweenType.easeInQuad);
            descr.setOnUpdate((float value) =>
            {
                canvasGroup.alpha = value;
            });
        }

        public void AddQuestTargetMark()
        {
            CodexUtil.WLog("addquestTargetMark!!!!!");
            // A copy of questMarkRes is added as a child of questMarkParent. The holder is then
            // moved to the parent and placed last, so it draws on top.
            questMarkParent.Add(questMarkRes);
  
            questMarkParent.GetComponent<RectTransform>().SetParent(gameObject.Parent().GetComponent<RectTransform>(), true);
            gameObject.Parent().MoveToLast(questMarkParent);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // While shown, the mark lives under the parent, so destroying this object alone would
            // not remove it. It is pulled back under rect and destroyed explicitly.
            questMarkParent.transform.SetParent(rect, true);
            questMarkParent.Destroy(false, false);
        }
    }
}
