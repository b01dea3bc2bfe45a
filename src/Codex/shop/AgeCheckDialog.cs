/*
 * Lets the user pick a birth year and month from two dropdowns and opens the confirm dialog with a
 * YearMonthParam. The year list runs from 1900 up to the current local year, newest first, and the
 * month list runs from 1 to 12. OnSelectYear and OnSelectMonth, the dropdown callbacks, keep
 * yearStr and monthStr in step with the selection, and the month is zero-padded to two digits.
 * Register checks both strings before building "YYYY-MM". The register and close handlers live as
 * long as the current screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Datapool;
using Datapool.Staticdata;
using System.Text.RegularExpressions;

namespace Codex.shop
{
    public class AgeCheckDialog : ScreenBase
    {
        private const int YEAR_UNDER_LIMIT = 1900;
        private const int MONTH_UNDER_LIMIT = 1;
        private const int MONTH_TOP_LIMIT = 12;
        [SerializeField]
        private Text Message;
        [SerializeField]
        private Dropdown yearSelect;
        [SerializeField]
        private Dropdown monthSelect;
        [SerializeField]
        private Button registerButton;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private GameObject ageCheckRegisterConfirmDialog;

        /// <summary>
        /// Hold the selected year as four digits and the month as two digits. Both start as the
        /// first dropdown entries.
        /// </summary>
        private string yearStr;
        private string monthStr;

        private List<string> yearList = new List<string>();
        private List<string> monthList = new List<string>();

        /// <summary>
        /// Replaced by the current local year in BeforeInitializeScreen before the lists are built.
        /// </summary>
        private int YEAR_TOP_LIMIT = 2015;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            DateTime nowDay = TimeUtils.GetLocalDate();
            // Must be set before SetUpPullDownList runs, because its year loop stops at this
            // value.
            YEAR_TOP_LIMIT = nowDay.Year;

            registerButton.OnClickAsObservable().Subscribe(_ =>
            {
                if(CheckYearText(yearStr) && CheckMonthText(monthStr))
                {
                    // For example, 1990 and "07" give "1990-07", with Year 1990 and Month 7.
                    string yearMonth = yearStr + "-" + monthStr;
                    AgeCheckRegisterConfirmDialog.YearMonthParam param = new AgeCheckRegisterConfirmDialog.YearMonthParam() { YearMonthStr = yearMonth , Year = int.Parse(yearStr), Month = int.Parse(monthStr)};
                    ScreenManager.Instance.ShowDialog(ageCheckRegisterConfirmDialog, param).Subscribe().AddTo(ScreenManager.Instance.CurrentScreen);
                }
                else
                {
                    CodexUtil.ELog("Invalid input. YYYY="+ yearStr + " MM" + monthStr);
                }
            }).AddTo(ScreenManager.Instance.CurrentScreen);

            closeButton.OnClickAsObservable().Subscribe(_ =>
            {
                ScreenManager.Instance.CloseDialog();
            }).AddTo(ScreenManager.Instance.CurrentScreen);

            SetUpPullDownList();
            yield break;
        }

        private Boolean CheckYearText(string year)
        {
            // Passes when the string is non-empty, contains digits and is exactly 4 characters
            // long. Every entry from yearList meets this.
            if (!String.IsNullOrEmpty(year) && Regex.IsMatch(year, @"\d+") && year.Length == 4)
            {
                return true;
            }
            CodexUtil.WLog("YearCheckError " + year);
            return false;
        }

        private Boolean CheckMonthText(string month)
        {
            // The length must be exactly 2, which the D2 formatting guarantees. An unpadded "7"
            // would fail.
            if (!String.IsNullOrEmpty(month) && Regex.IsMatch(month, @"\d+") && month.Length == 2)
            {
                return true;
            }
            CodexUtil.WLog("MonthCheckError " + month);
            return false;
        }

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }

        private void SetUpPullDownList()
        {
            // Includes YEAR_TOP_LIMIT. If the current year is 2024, this adds 125 entries, from
            // 1900 to 2024.
            for(int year = YEAR_UNDER_LIMIT; year < YEAR_TOP_LIMIT + 1; year++)
            {
                yearList.Add(year + "");
            }
            for(int month = 1; month < 13; month++)
            {
                monthList.Add(month + "");
            }
            // Reversing puts the current year at index 0. The dropdown options are built from this
            // same reversed list, so a selected index maps straight back through OnSelectYear.
            yearList.Reverse();
            
            yearSelect.ClearOptions();
            monthSelect.ClearOptions();
            yearSelect.AddOptions(yearList);
            monthSelect.AddOptions(monthList);
            yearStr = yearList.First();
            // The default month is "01", matching the first dropdown option.
            monthStr = String.Format("{0:D2}",(int.Parse(monthList.First()))); ;
        }

        public void OnSelectYear(int index)
        {
            yearStr = yearList.ElementAt(index);
        }

        public void OnSelectMonth(int index)
        {
            // For example, index 6 gives "7", which is formatted as "07".
            monthStr = String.Format("{0:D2}", int.Parse(monthList.ElementAt(index)));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Collapses any open dropdown list when the dialog is destroyed.
            yearSelect.Hide();
            monthSelect.Hide();
        }

    }
}
