/*
 * Collects Unity log messages of type Error or Exception, through a handler with the log
 * callback's parameters, into on-screen Text entries, a combined summary string and a dictionary
 * of stack traces keyed by a running index. InitializeLogText clears all three and destroys the
 * entries, so the index restarts at 1. SendMail joins device info, the summaries and the indexed
 * traces into a mailto URL.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using Unity.Linq;

namespace Codex
{
  public class ErrorLogView : SingletonBase<ErrorLogView>
  {
    [SerializeField] Button closeButton;
    [SerializeField] Button sendMailButton;
    [SerializeField] Button clearAllLogsButton;

    [SerializeField] GameObject textInstance;
    [SerializeField] RectTransform panel;

    [SerializeField] GameObject Container;


    string allErrorLog = string.Empty;

    public BoolReactiveProperty isVisible = new BoolReactiveProperty (true);

    List<Text> LogObjects = new List<Text>();

    /// <summary>
    /// Key is the same number shown as [LogIndex] in the summary, so a trace in the mail can be
    /// matched to its entry.
    /// </summary>
    Dictionary<int, string> stackTraceDic = new Dictionary<int, string>();

    int stackTraceIndexCounter;

    void Awake()
    {
      gameObject.SetActive(false);
    }


    void InitializeLogText()
    {
      stackTraceIndexCounter = 0;
      stackTraceDic.Clear();
      allErrorLog = string.Empty;

      // Only entries created by the handler are destroyed; the textInstance template is left
      // alone.
      LogObjects.ForEach(x => { Destroy(x.gameObject);});

      LogObjects.Clear();
    }


    void SetVisibleErrorLogView (bool visible)
    {
      // With no panel assigned, even the CanvasGroup alpha is left unchanged.
      if (panel == null) {
        return;
      }

      var canvasGroup = GetComponent <CanvasGroup>();
      if (canvasGroup != null) {
        canvasGroup.alpha = visible ? 1 : 0;
      }

      panel.gameObject.SetActive (visible);
    }



    void LogCallbackHandler (string condition, string stackTrace, LogType type)
    {
      // サポートはError,Exceptionのみ
      switch (type)
      {
        case LogType.Error:
        case LogType.Exception:

          var log = string.Empty;

          log += System.DateTime.Now.ToString ("MM/dd/yyyy hh:mm:ss.fff tt ");

          // Pre-increment: the first error after a reset gets index 1, the next 2.
          log += "[LogType]" + type.ToString() + " [LogIndex]" + ++stackTraceIndexCounter + "\n";


          log +=  condition + '\n';

          // Add throws on a duplicate key, so the counter must only be reset together with the
          // dictionary.
          stackTraceDic.Add (stackTraceIndexCounter, stackTrace);

          log += "------------------------------\n";

          allErrorLog  += log;

          var logInst = Container.Add (textInstance).GetComponent <Text>();
          logInst.text = log;

          LogObjects.Add (logInst);

          // The copy is switched on explicitly in case the template is inactive.
          logInst.gameObject.SetActive (true);

          isVisible.Value = true;

          break;
        // ノーマルはなし
        case LogType.Log:
          break;
      }
    }


    void Start()
    {
    }


    void SendMail()
    {
      // see.
      // http://answers.unity3d.com/questions/271223/email-body-linebreak.html

      var subjectTitle = "Codex ErrorLog Info" + System.DateTime.Now.ToString ("MM/dd/yyyy hh:mm:ss.fff tt ");

      var emailBody = "------------------------------\n";

      emailBody += SROptions.GetDeviceInfoStrings() + '\n';

      emailBody += "------------------------------\n";

      emailBody += this.allErrorLog;

      emailBody += "================================\n";
      emailBody += "StackTrace Info\n";
      emailBody += "================================\n";

      if (stackTraceDic.Count > 0)
      {
        var keys = stackTraceDic.Keys;

        foreach (var key in keys)
        {
          var value = stackTraceDic[key];

          emailBody += "\n[LogIndex" + key + "]\n";
          emailBody += value + '\n';
        }
      }

      CodexUtil.DLog(string.Format ("{0}", emailBody));

      // Escaping keeps spaces, line breaks and '&' in the text from breaking the mailto query.
      subjectTitle = Uri.EscapeDataString (subjectTitle);
      emailBody = Uri.EscapeDataString (emailBody);
      Application.OpenURL("mailto:?subject=" + subjectTitle +
                          "&body=" + emailBody);
    }
  }
}
