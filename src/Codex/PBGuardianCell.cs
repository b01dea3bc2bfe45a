/*
 * Drives one guardian entry in the picture-book list. MakeCellAsync wraps the MakeCellView
 * coroutine in an observable. That coroutine stores a PlayerGuardianInfo and fills the sprites,
 * material and texts from it. onClickCellAsObservable later reports whichever info was stored last
 * when the button is clicked.
 */
using System.Collections;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class PBGuardianCell : MonoBehaviour
    {
        //選択(ボタンはCell全域で最下位に置いておく)
        [SerializeField] Button selfButton;
        //属性
        [SerializeField] Image element;
        //サムネイル
        [SerializeField] Image thumbnail;
        //狩猟クリアマーク
        [SerializeField] Image huntClearMark;
        //狩猟マーク
        [SerializeField] Image huntMark;
        //図鑑ID
        [SerializeField] private Text bookId;
        //図鑑名称
        [SerializeField] Text guardianName;
        //狩猟回数
        [SerializeField] Text hunNum;
        //--------------------------
        //所持済みセル(左)
        [SerializeField] GameObject haveCellLeft;
        //所持済みセル(右)
        [SerializeField] GameObject haveCellRight;
        //未所持セル(左)
        [SerializeField] GameObject nohaveCellLeft;
        //未所持セル(右)
        [SerializeField] GameObject nohaveCellRight;
        //守護獣のステータス情報
        private PlayerGuardianInfo sdGuardian;

        //GuardianCell作成
        public IObservable<Unit> MakeCellAsync(PlayerGuardianInfo sd)
        {
            // FromCoroutine defers the work, so nothing is filled until the returned observable is
            // subscribed.
            return Observable.FromCoroutine(() => MakeCellView(sd));
        }

        //セル作成
        private IEnumerator MakeCellView(PlayerGuardianInfo sd)
        {
            sdGuardian = sd;

            //守護獣情報
            //属性
            element.sprite = sdGuardian.elementSprite();
            //サムネイル
            thumbnail.sprite = sdGuardian.thumbnail();
            thumbnail.material = sdGuardian.sd.Material();
            //図鑑番号
            bookId.text = sd.bookIdString;
            //図鑑名称
            guardianName.text = sd.sd.Name();

            //所持フラグ
            var isHave = sd.isGet;
            //狩りマーク
            huntMark.enabled = isHave;
            //所持又は遭遇した
            isHave |= sd.isMeet;
            //セルの有り無し
            nohaveCellLeft.SetActive(!isHave);
            // From here isHave also counts guardians that were only met. An owned or met guardian
            // shows the have cells and gets a clickable button, while the hunt mark set above
            // appears only when the guardian is owned.
            nohaveCellRight.SetActive(!isHave);
            haveCellLeft.SetActive(isHave);
            haveCellRight.SetActive(isHave);

            //Intract使用可能？
            selfButton.interactable = isHave;

            //狩猟回数.狩猟度1は表示を変える(仕様上の理由)
            if (sd.huntNumCap)
                hunNum.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_PICTUREBOOK_B_04, sd.huntNum);
            else
                hunNum.text = TextLocalize.CreateText(CONSTPARAM.Screen_text.ENUM_ID.GUARDIAN_PICTUREBOOK_B_01, sd.huntNum);
            //狩猟度
            var huntMarkText = sd.rewardLevelText;
            // A null rewardLevelText hides the clear mark. Otherwise the text goes to the mark's
            // child named NoticeText, so the cell object must contain that child.
            if (huntMarkText != null)
                huntClearMark.gameObject.Child("NoticeText").GetComponent<Text>().text = huntMarkText;
            huntClearMark.gameObject.SetActive(huntMarkText != null);

            yield break;
        }

        //選択決定
        //ボタンOnイベント
        public IObservable<PlayerGuardianInfo> onClickCellAsObservable()
        {
            // sdGuardian is read at click time, so a reused cell reports its latest data, and a
            // click before MakeCellView has run emits null.
            return selfButton.OnClickAsObservable().Select(_ => sdGuardian);
        }
    }
}//end of namespace
