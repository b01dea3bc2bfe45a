/*
 * Fills one helper cell from a helper_list_t entry: the guardian's portrait, element and up to two
 * passive icons, its stats and bonus texts, the player's name, friend marker, helper points and a
 * crown count. SetParamd does the work as a coroutine, and CreateGuardianAsObservable wraps it for
 * callers that compose observables. On a call without isUpdate a long press on the cell is wired
 * to open the guardian detail screen; calls with isUpdate only refresh the display.
 * onClickAsObservable emits this cell when its Button is clicked.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Linq;

namespace Codex
{
    public class HelperItemSet : MonoBehaviour
    {
        [SerializeField]
        Image guardianImage;

        [SerializeField]
        Image guardianElementImage;

        [SerializeField]
        Image PassiveIconImage1;

        [SerializeField]
        Image PassiveIconImage2;

        [SerializeField]
        Text playerNameText;

        [SerializeField]
        Text friendPointNumText;

        [SerializeField]
        Image FriendImage;

        [SerializeField]
        Text crownNumText;

        [SerializeField]
        Text guardianLV;

        [SerializeField]
        Text guardianHp;

        [SerializeField]
        Text guardianAttack;

        [SerializeField]
        Text guardianMagicAttack;

        [SerializeField]
        Text guardianDef;

        [SerializeField]
        Text guardianMagicDef;

        [SerializeField]
        Text guardianType;

        [SerializeField]
        Text guardianHpAdd;

        [SerializeField]
        Text guardianAttackAdd;

        [SerializeField]
        Text guardianMagicAttackAdd;

        [SerializeField]
        Text guardianDefAdd;

        [SerializeField]
        Text guardianMagicDefAdd;

        [SerializeField]
        ObservableLongPointerDownTrigger longDown;

        double m_hp = 1;
        double m_atk = 1;
        double m_def = 1;
        double m_mgkatk = 1;
        double m_mgkdef = 1;
        int m_luck = 0;
        string type = string.Empty;
        int typeNum = 0;

        public PlayerGuardianInfo guardianInfo { get; private set; }

        public helper_list_t helperUser { get; private set; }

        void OnDestroy()
        {
            this.guardianImage = this.guardianElementImage = this.PassiveIconImage1 = this.PassiveIconImage2 = this.FriendImage = null;
        }

        public IEnumerator SetParamd(helper_list_t helperData, int count,bool isUpdate = false)
        {
            helperUser = helperData;
            guardianInfo = new PlayerGuardianInfo(helperData.gd);

            guardianElementImage.sprite = guardianInfo.elementSprite();
            PassiveIconImage1.enabled = false;
            PassiveIconImage2.enabled = false;
            // Both passive slots start hidden; the first passive ability fills slot 1 and each
            // later one overwrites slot 2, so with passives A, C and D slot 1 shows A and slot 2
            // shows D. Null and non-passive entries are skipped.
            foreach(Datapool.Staticdata.Ability abi in guardianInfo.PsvAbility()){
                if(null != abi){
                    if (abi.is_passive > 0 && PassiveIconImage1.enabled == false)
                    {
                        PassiveIconImage1.enabled = true;
                        PassiveIconImage1.sprite = abi.BuffIconSprite();
                    }
                    else if (abi.is_passive > 0)
                    {
                        PassiveIconImage2.enabled = true;
                        PassiveIconImage2.sprite = abi.BuffIconSprite();
                    }
                }
            }

            // type holds the personality bonus name for the guardian's PersonalId and is shown in
            // guardianType.
            type = DatapoolFinderEx.findById<Datapool.Staticdata.Personalitybonus, int>(DATAPOOL.ROOT.Personalitybonus, guardianInfo.PersonalId).name;
            typeNum = guardianInfo.PersonalId;
            guardianImage.enabled = false;
            guardianImage.sprite = guardianInfo.thumbnail();
            guardianImage.material = guardianInfo.sd.Material();
            guardianImage.enabled = true;

            guardianInfo.LevelStr(this.guardianLV);

            guardianHp.text = guardianInfo.MaxHp.ToString();
            guardianAttack.text = guardianInfo.MaxAtk.ToString();
            guardianMagicAttack.text = guardianInfo.MaxMagAtk.ToString();
            guardianDef.text = guardianInfo.MaxDef.ToString();
            guardianMagicDef.text = guardianInfo.MaxMagdef.ToString();
            guardianType.text = type;

            // Bonus texts follow the guardian's reactive properties; each subscription lives as
            // long as this component.
            guardianInfo.AddHpRP.Select(v => AddParamText(v)).SubscribeToText(guardianHpAdd).AddTo(this);
            guardianInfo.AddAtkRP.Select(v => AddParamText(v)).SubscribeToText(guardianAttackAdd).AddTo(this);
            guardianInfo.AddMagAtkRP.Select(v => AddParamText(v)).SubscribeToText(guardianMagicAttackAdd).AddTo(this);
            guardianInfo.AddDefRP.Select(v => AddParamText(v)).SubscribeToText(guardianDefAdd).AddTo(this);
            guardianInfo.AddMagDefRP.Select(v => AddParamText(v)).SubscribeToText(guardianMagicDefAdd).AddTo(this);
           
            playerNameText.text = helperData.name;
            // Non-friends also get white point text; the friend case leaves the text colour
            // unchanged.
            if (helperData.is_friend == 1)
            {
                FriendImage.gameObject.SetActive(true);
            }
            else
            {
                FriendImage.gameObject.SetActive(false);
                friendPointNumText.color = Color.white;
            }

            friendPointNumText.text = helperData.HelperPoint().ToString();

            crownNumText.transform.parent.gameObject.SetActive(false);


            // The crown count from counter.trp.stg is capped at 99 and its badge shown only when
            // positive, e.g. 150 shows 99 and 0 keeps the badge hidden.
            int ucrown = helperData.counter.trp.stg;
            if (ucrown > 99)
            {
                ucrown = 99;
            }

            if (ucrown > 0)
            {
                crownNumText.text = ucrown.ToString();
                crownNumText.transform.parent.gameObject.SetActive(true);
            }

            // Updates stop here, so the long-press subscription below is added only on calls
            // without isUpdate.
            if (isUpdate)
            {
                yield break;
            }

            // Pushes screen 25 with the guardian's info and false; SelectMany subscribes to the
            // push, and the subscription is tied to this GameObject.
            this.onLongDownAsObservable()
            .SelectMany(cell => SingletonBase<ScreenManager>.Instance.PushScreen(25, new GuardianDetailScreen.GuardianDetailSetting(guardianInfo, false),UnityEngine.ScreenManagement.LoadSceneMode.Single))
            .Subscribe()
            .AddTo(gameObject);
            
            yield break;
        }

        string AddParamText(int param)
        {
            // Positive bonuses show in brackets, e.g. 15 gives "(15)"; zero or negative give an
            // empty string.
            string value = param > 0 ? "(" + param + ")" : string.Empty;
            return value;
        }
        public IObservable<PlayerGuardianInfo> onLongDownAsObservable()
        {
            // Emits the guardianInfo current at the moment of the press, not at subscription time.
            return longDown.OnLongPointerDownAsObservable().Select(_ => guardianInfo);
        }

        public IObservable<Unit> CreateGuardianAsObservable(helper_list_t guardianInfo, int count, bool isUpdate = false)
        {
            // FromCoroutine runs SetParamd when subscribed and emits once it finishes.
            return Observable.FromCoroutine(() => this.SetParamd(guardianInfo, count, isUpdate));
        }

        public IObservable<HelperItemSet> onClickAsObservable()
        {
            // Requires a Button component on the same GameObject.
            return gameObject.GetComponent<Button>()
                             .OnClickAsObservable()
                             .Select(_ => this);
        }
    }
}
