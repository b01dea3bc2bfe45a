/*
 * Sets a UI Text component's content from the Screen_text table. On Start, a non-Japanese build
 * squashes the text to 0.8 vertical scale and shifts it 2 units depending on its pivot. Start then
 * parses _screenTextIdName into the enum, looks up the record and assigns jp_text or en_text. The
 * static CreateText overloads come in two groups: string overloads use their argument directly as
 * the format string, and enum overloads first get localized text through GetLocalizeText and then
 * apply string.Format.
 */
using Datapool.Messages;
using Datapool.Staticdata;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
  /// <summary>
  /// Screen_textを参照してテキストをローカライズするUI
  /// </summary>
  public class TextLocalize : MonoBehaviour
  {
    /// <summary>
    /// ローカライズするテキスト
    /// </summary>
    public Text _localizeText;
    /// <summary>
    /// indexキー 
    /// </summary>
    public string _uniqueId;

    /// <summary>
    /// Screen_textのID名
    /// </summary>
    public string _screenTextIdName;
    /// <summary>
    /// _screenTextIdNameを変換するとこの変数がキーになる
    /// </summary>
		private CONSTPARAM.Screen_text.ENUM_ID _screenTextId;

    /// <summary>
    /// Vertical scale applied to text in non-Japanese builds.
    /// </summary>
    public static readonly Vector3 ENG_TEXT_SCALE = new Vector3(1, 0.8f, 1);
    /// <summary>
    /// Vertical offset that balances the 0.8 squash, so top- or bottom-pivoted text stays near its
    /// edge.
    /// </summary>
    private float ENG_TEXT_TRANSLATE = 2f;

    // Use this for initialization
    void Start()
    {
      if(_localizeText == null)
      {
        return;
      }

      if (ApplicationManager.IsJpApp == false)
      {
        // The scale check also guards the position shift, so a text already at 0.8 is not moved
        // again.
        if (_localizeText.transform.localScale.y != 0.8f)
        {
          _localizeText.transform.localScale = ENG_TEXT_SCALE;
          var anchoredPosition = _localizeText.rectTransform.anchoredPosition;
          var pivot = _localizeText.rectTransform.pivot;
          // A top pivot moves the text down and a bottom pivot moves it up; for example, pivot.y 1
          // and y 10 give y 8, and a middle pivot keeps its position.
          if (pivot.y > 0.6f)
          {
            _localizeText.rectTransform.anchoredPosition = new Vector2(anchoredPosition.x, anchoredPosition.y - ENG_TEXT_TRANSLATE);
          }
          else if(_localizeText.rectTransform.pivot.y < 0.4f)
          {
            _localizeText.rectTransform.anchoredPosition = new Vector2(anchoredPosition.x, anchoredPosition.y + ENG_TEXT_TRANSLATE);
          }
          else
          {
            _localizeText.rectTransform.anchoredPosition = new Vector2(anchoredPosition.x, anchoredPosition.y);
          }
        }
      }

      if (_screenTextIdName == null || _screenTextIdName == string.Empty)
      {
        return;
      }

      // Enum.Parse is case-sensitive, so after upper-casing only upper-case enum member names can
      // match.
      var key = _screenTextIdName.ToUpper();
				object screenTextId = null;
				try
				{
					// An unknown name throws ArgumentException, which is logged, and the text is
					// left as authored.
					screenTextId = System.Enum.Parse(typeof(CONSTPARAM.Screen_text.ENUM_ID), key);
				}
				catch (System.ArgumentException e)
				{
					CodexUtil.ELog(e);
					return;
				}

				if (screenTextId == null) { return; }
				_screenTextId = (CONSTPARAM.Screen_text.ENUM_ID)screenTextId;
				// When the ID has no record, the text keeps its authored content.
				var screenText = DATAPOOL.ROOT.Screen_text.findById((int)_screenTextId);
				if (screenText == null)
				{
					return;
				}
				else
				{
					if (ApplicationManager.IsJpApp)
					{
						_localizeText.text = screenText.jp_text;
					}
					else
					{
						_localizeText.text = screenText.en_text;
					}
				}

    }

    // Update is called once per frame
    void Update()
    {

    }

    #region Static Util

    #region CreateText

    /// <summary>
    /// These string overloads treat their first argument as the format string itself, with no table
    /// lookup.
    /// </summary>
    public static string CreateText(string screenText)
    {
      return screenText;
    }

    public static string CreateText(string screenText, object arg0)
    {
      return string.Format(screenText, arg0);
    }

    public static string CreateText(string screenText, object arg0, object arg1)
    {
      return string.Format(screenText, arg0, arg1);
    }

    public static string CreateText(string screenText, object arg0, object arg1, object arg2)
    {
      return string.Format(screenText, arg0, arg1, arg2);
    }

    /// <summary>
    /// Puts arg0 before args in one array; a null args gives just [arg0]. For example,
    /// ("{0}{1}{2}{3}", 1, 2, 3, 4) formats with [1, 2, 3, 4].
    /// </summary>
    public static string CreateText(string screenText, object arg0, params object[] args)
    {
      if (args == null) args = new object[0];
      var allArgs = new object[args.Length + 1];
      allArgs[0] = arg0;
      args.CopyTo(allArgs, 1);
      return string.Format(screenText, allArgs);
    }



    public static string CreateText(CONSTPARAM.Screen_text.ENUM_ID screenTextId)
    {
      var screenText = GetLocalizeText(screenTextId);

      return screenText;

    }

    public static string CreateText(CONSTPARAM.Screen_text.ENUM_ID screenTextId, object arg0)
    {
      var screenText = GetLocalizeText(screenTextId);
      return string.Format(screenText, arg0);
    }

    public static string CreateText(CONSTPARAM.Screen_text.ENUM_ID screenTextId, object arg0, object arg1)
    {
      var screenText = GetLocalizeText(screenTextId);
      return string.Format(screenText, arg0, arg1);
    }

    public static string CreateText(CONSTPARAM.Screen_text.ENUM_ID screenTextId, object arg0, object arg1, object arg2)
    {
      var screenText = GetLocalizeText(screenTextId);
      return string.Format(screenText, arg0, arg1, arg2);
    }

    /// <summary>
    /// Called with no extra arguments, CreateText(id) picks the one-parameter overload instead of
    /// this one.
    /// </summary>
    public static string CreateText(CONSTPARAM.Screen_text.ENUM_ID screenTextId, params object[] args)
    {
      var screenText = GetLocalizeText(screenTextId);
      return string.Format(screenText, args);
    }

    /// <summary>
    /// Returns an empty string when the table isn't loaded or the ID has no record, so the enum
    /// overloads then format an empty string and return empty.
    /// </summary>
    public static string GetLocalizeText(CONSTPARAM.Screen_text.ENUM_ID screenTextId)
    {
      if (DATAPOOL.ROOT.Screen_text == null)
      {
        return string.Empty;
      }

      var screenText = DATAPOOL.ROOT.Screen_text.findById((int)screenTextId);
      if (screenText == null)
      {
        return string.Empty;
      }

      if (ApplicationManager.IsJpApp)
      {
        return screenText.jp_text;
      }
      else
      {
        return screenText.en_text;
      }

    }

    #endregion

    #endregion

  }

}
