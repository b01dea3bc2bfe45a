/*
 * Button cell that emits its sort key on each click. The editor context menu can set the key, and
 * sortNone changes it to -1.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using System;
using UniRx.Triggers;
namespace Codex
{
    public class GuardianOrbSortCell : MonoBehaviour
    {
        [SerializeField, ContextMenuItem("sortRarity", "sortRarity"), ContextMenuItem("sortDictionary", "sortDictionary"),ContextMenuItem("sortNone", "sortNone")]
        int sortkey = 1;

        // Use this for initialization
        void Start()
        {

        }

        public IObservable<int> onClick()
        {
            // sortkey is read at click time, so a later change to it applies to the clicks that
            // follow.
            return this.GetComponent<Button>().OnClickAsObservable().Select(_=>sortkey);
        }

        private void sortDictionary()
        {
        }

        private void sortRarity()
        {
        }

        private void sortNone()
        {
            sortkey = -1;
        }
    }
}
