/*
 * Shows one personality bonus as a selectable row. When the guardian's reborn count is below the
 * bonus's reincarnation requirement, the row is drawn greyed and locked and shows the required
 * count; otherwise it uses the prefab's own look. The first SetData call records that original
 * look so that later calls can restore it. The button is made unclickable while the row is locked,
 * and onClickAsObservable emits the cell itself, so a subscriber can read PBonus.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UniRx;


namespace Codex
{
    /// <summary>
    /// 性格ページ詳細項目の項目
    /// 実際に使われている性格一覧
    /// </summary>
    public class DetailTypeCell : Object2D
    {
        [SerializeField] private TextMeshProUGUI TypeName;
        [SerializeField] private TextMeshProUGUI Shadow;
        [SerializeField] private GameObject Unlock;
        [SerializeField] private Text UnlockLevel;
        [SerializeField] private Text TypeDetail;
        [SerializeField] private Outline DetailOutline;
        [SerializeField] private Button SelectButton;
        [SerializeField] private Sprite DisableSprite;
        [SerializeField] private Material DisableMat;

        /// <summary>
        /// Stays null until SetData runs.
        /// </summary>
        private Datapool.Staticdata.Personalitybonus pBonus = null;
        public Datapool.Staticdata.Personalitybonus PBonus
        {
            get { return pBonus; }
        }
        private PlayerGuardianInfo gInfo = null;
        /// <summary>
        /// Mirrors SelectButton.interactable and is checked by the click stream to drop clicks on a
        /// locked row.
        /// </summary>
        private bool buttonEnable = true;
        /// <summary>
        /// Ensures the original look is captured only once.
        /// </summary>
        private bool defaultsSaved = false;
        private Sprite defaultSprite;
        private Color defaultButtonColor;
        private Material defaultNameMat;
        private Color defaultNameColor;
        private Color defaultDetailColor;
        private Color defaultOutlineColor;

        /// <summary>
        /// Distance the unlock-level text moves right, in anchored-position units, when the app is
        /// not the Japanese build.
        /// </summary>
        private readonly float ENG_TEXT_TRANSLATE = 75f;

        /// <summary>
        /// 性格詳細項目：初期化
        /// </summary>
        public void SetData(Datapool.Staticdata.Personalitybonus pb, PlayerGuardianInfo guardianInfo)
        {
            // The button stays hidden while the row is being refilled and is shown again at the
            // end of SetData.
            SelectButton.gameObject.SetActive(false);

            pBonus = pb;
            gInfo = guardianInfo;
            Unlock.SetActive(false);
            TypeName.text = pBonus.name;
            Shadow.text = pBonus.name;
            TypeDetail.text = pBonus.explain;

            // DetailTypeView calls SetData again on existing cells. If the defaults were captured
            // on every call, a cell that was locked earlier would store the grey look as its
            // default and could never be restored.
            if (!defaultsSaved)
            {
                defaultSprite = image.sprite;
                defaultButtonColor = SelectButton.image.color;
                defaultNameMat = TypeName.fontSharedMaterial;
                defaultNameColor = TypeName.color;
                defaultDetailColor = TypeDetail.color;
                defaultOutlineColor = DetailOutline.effectColor;
                defaultsSaved = true;
            }

            // For example, a reborn count of 2 against a requirement of 3 locks the row and shows
            // "3". A count of 3 or more unlocks it.
            if (gInfo.RebornCountRP.Value < pBonus.reincarnation)
            {
                image.sprite = DisableSprite;
                SelectButton.interactable = buttonEnable = false;
                SelectButton.image.color = new Color32(76, 76, 76, 255);
                Unlock.SetActive(true);
                UnlockLevel.text = pBonus.reincarnation.ToString();
                // The shift is added to the current anchoredPosition, not to a fixed base.
                if (!ApplicationManager.IsJpApp)
                {
                    Vector2 position = UnlockLevel.rectTransform.anchoredPosition;
                    UnlockLevel.rectTransform.anchoredPosition = new Vector2(position.x + ENG_TEXT_TRANSLATE, position.y);
                }
                TypeName.fontSharedMaterial = DisableMat;
                TypeName.color = PrimitiveTypeExtensions.JALRAREN_Grey;
                TypeDetail.color = new Color32(122, 122, 122, 255);

                DetailOutline.effectColor = Color.black;
            }
            else
            {
                // In the unlocked state, the Unlock object stays hidden from the start of SetData,
                // and every value changed by the locked branch except the text position is put
                // back.
                image.sprite = defaultSprite;
                SelectButton.interactable = buttonEnable = true;
                SelectButton.image.color = defaultButtonColor;
                TypeName.fontSharedMaterial = defaultNameMat;
                TypeName.color = defaultNameColor;
                TypeDetail.color = defaultDetailColor;
                DetailOutline.effectColor = defaultOutlineColor;
            }

            SelectButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// 性格変更DialogをObservableで吐く
        /// </summary>
        public IObservable<DetailTypeCell> onClickAsObservable()
        {
            // The stream completes when this cell is destroyed, ignores clicks while the row is
            // locked, and passes the cell on in place of the click value.
            return SelectButton
                .OnClickAsObservable()
                .TakeUntilDestroy(this)
                .Where((_) => buttonEnable == true)
                .Select((_) => this);
        }
    }
}
