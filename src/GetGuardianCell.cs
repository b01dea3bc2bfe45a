/*
 * A result cell for one drawn guardian. It fills the thumbnail and material, element, rarity, orb
 * background and new badge. SetDetailButton then enables a long press that opens the detail dialog
 * for the owned guardian with the same ID. GetItemCell reuses the thumbnail, orb box and OrbCreate
 * for other rewards.
 */
using Codex;
using Datapool.Staticdata;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GetGuardianCell : Object2D
{
    [SerializeField] protected Image Thumnail;
    [SerializeField] private Image Element;
    [SerializeField] private Image Rare;
    [SerializeField] private Image newIcon;

    [SerializeField] protected Image itemBox;
    [SerializeField] private Button detailButton;
    [SerializeField] private GameObject detailDialog;
    [SerializeField] private ObservableLongPointerDownTrigger longDown;
    /// <summary>
    /// Set by CreateGuardian and read by the long-press handler, so CreateGuardian has to run
    /// before a long press.
    /// </summary>
    private Player_guardian guardian;


    /// <summary>
    /// 排出された英霊のサムネや属性の準備
    /// </summary>
    /// <param name="guardian">Guardian.</param>
    /// <param name="isNew">True if is new.</param>
    public IObservable<Unit> CreateGuardianAsObservable(Player_guardian guardian,bool isNew)
    {
        return Observable.FromCoroutine(() => CreateGuardian(guardian, isNew));
    }

    /// <summary>
    /// Does all its work without yielding, so the wrapping observable finishes without waiting a
    /// frame.
    /// </summary>
    protected IEnumerator CreateGuardian(Player_guardian guardian,bool isNew)
    {
        this.guardian = guardian;
        Thumnail.sprite = guardian.boxThumbnail();
        Thumnail.material = guardian.BoxMaterial();
        Element.sprite = guardian.elementSprite();
        Rare.sprite = guardian.raritySprite();
        itemBox.sprite = OrbCreate(guardian.rarity);
        newIcon.enabled = isNew;
        yield break;
    }
        /// <summary>
        /// Maps rarity to an orb sprite name: below 3 is black, 3 silver, 4 gold, and 5 or more
        /// rainbow. For example, 2 gives black and 6 gives rainbow; every integer lands in one
        /// branch.
        /// </summary>
        protected Sprite OrbCreate(int rarity)
        {
            var orbName = string.Empty;
            if (rarity < 3)
            {
                orbName = "ga_ball_black";
            }
            else if (rarity == 3)
            {
                orbName = "ga_ball_silver";
            }
            else if (rarity == 4)
            {
                orbName = "ga_ball_gold";
            }
            else if (rarity >= 5)
            {
                orbName = "ga_ball_rainbow";
            }

            return orbName.loadSprite();
        }
    /// <summary>
    /// Only the long press is subscribed here; both subscriptions end with this object.
    /// </summary>
    public void SetDetailButton()
    {
        detailButton.enabled = true;
        longDown.enabled = true;
         
        longDown.OnLongPointerDownAsObservable().Subscribe(_ =>
        {
            //詳細画面
            var info = DATAPOOL.ROOT.HaveGuardians().Find(g => g.ID == guardian.ID);
            var setting = new GuardianDetailScreen.GuardianDetailSetting(info);
            SingletonBase<ScreenManager>.Instance.ShowDialog(detailDialog,setting).Subscribe().AddTo(this);
        }).AddTo(this);
    }

}
