/*
 * A debug picker for a server name. Initialize fills a dropdown from the given labels, selects
 * initindex and wires the start button, which copies the caption of the chosen option. CheckStart
 * waits for that copy, and GetSelectedServer returns it. Initialize must run before CheckStart is
 * awaited, or nothing can ever end the wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class DebugSelectServer : MonoBehaviour
{
    [SerializeField]
    Dropdown dropdown;

    [SerializeField]
    Button startbutton;

    string selectedserver = string.Empty;

    public void Initialize(string[] pulldownmessage, int initindex)
    {
        var pulldownothlist = new List<Dropdown.OptionData>();
        for (int i = 0; i < pulldownmessage.Length; i++)
        {
            Dropdown.OptionData mDropOp = new Dropdown.OptionData();
            mDropOp.text = pulldownmessage[i];

            pulldownothlist.Add(mDropOp);
        }
        dropdown.options = pulldownothlist;
        dropdown.value = initindex;
        startbutton.OnClickAsObservable().Subscribe(_ =>
        {
            selectedserver = dropdown.captionText.text;
        })
        .AddTo(this.gameObject);
    }

    public IEnumerator CheckStart()
    {
        // An empty string marks "nothing chosen", so an option whose label is empty keeps this
        // loop running after start is pressed.
        while (selectedserver == string.Empty)
        {
            yield return null;
        }
    }

    public string GetSelectedServer()
    {
        return selectedserver;
    }
}
