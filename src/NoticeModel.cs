/*
 * PrefData is the per-notice record NoticeManager saves in PlayerPrefs, and it holds the category
 * enum. NoticeExtension maps infoCategoryId to a category and to a label sprite, and ids outside
 * the listed cases fall back to NOTICE and the info label.
 */
using UnityEngine;

public class PrefData
{
		public enum noticeType{
		NOTICE = 0,
		EVENT,
		MAINTENANCE,
		UPDATE,
		/// <summary>
		/// ALL is only a filter value for showing every cell, and GetNoticeType never returns it.
		/// </summary>
		ALL
		}
	public int ID;
	public bool isNew;
		public int key; //unityから見る用
		public bool check; //チェックマーク用

	public PrefData()
	{
		
	}
}
public static class NoticeExtension
{
	public static PrefData.noticeType GetNoticeType(this info_entry_t self)
	{
		switch (self.infoCategoryId) {
			case 1:
			case 5: //仕様変更
			case 7: //延期
			case 9:
			case 10:
				return PrefData.noticeType.NOTICE;
			case 3: //メンテ開始
			case 4: //メンテ終了
				return PrefData.noticeType.MAINTENANCE;
			case 6: //イベント
			case 8:
				return PrefData.noticeType.EVENT;
			case 2: //アップデート情報
				return PrefData.noticeType.UPDATE;
		}
		return PrefData.noticeType.NOTICE;

	}

	public static string GetCategoryIcon(this info_entry_t self)
	{
		switch (self.infoCategoryId) {
		case 1:
		case 5: //仕様変更
		case 7: //延期
		case 9:
		case 10:
			return ("h_label_info");
		case 3: //メンテ開始
		case 4: //メンテ終了
			return ("h_label_maintenance");
		case 6: //イベント
		case 8:
			return ("h_label_friend");
		case 2: //アップデート情報
			return ("h_label_update");
		}
		return ("h_label_info");

	}
}
