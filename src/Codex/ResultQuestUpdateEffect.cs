/*
 * Shows one quest otukai progress update. ProgressExtensions look up the quest and otukai static
 * records by the progress row's qid and oid. SetData then fills the quest number, both titles, the
 * before and after counts, and the goal. OnAnimationCompleteAsObservable emits once when the
 * animation ends and then destroys the effect's game object.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Rpc;
using UnityEngine.UI;
using Unity.Linq;
using Datapool.Staticdata;

namespace Codex
{
	public static class ProgressExtensions
	{
		/// <summary>
		/// These lookups go straight to the static data root; SetData uses the results without null
		/// checks, so both ids must exist.
		/// </summary>
		public static Questlist SdQuest(this quest_otukai_progress_t self){
			return DATAPOOL.ROOT.Questlist.findById(self.qid);
		}
		public static Otukailist SdOtukai(this quest_otukai_progress_t self){
			return DATAPOOL.ROOT.Otukailist.findById(self.oid);
		}
	}

    public class ResultQuestUpdateEffect : Object2D
    {
		[SerializeField]
		private UnityEngine.UI.Text questNumber;
		[SerializeField]
		private UnityEngine.UI.Text questTitle;
		[SerializeField]
		private UnityEngine.UI.Text otukaiTitle;
		[SerializeField]
		private UnityEngine.UI.Text prevCountText;
		[SerializeField]
		private UnityEngine.UI.Text newCountText;
		[SerializeField]
		private UnityEngine.UI.Text maxCountText;
		[SerializeField]
		private UnityAnimationBase animBase; 

    	public void SetData(quest_otukai_progress_t progress_data){
    		var sd = progress_data.SdQuest();
    		questNumber.text = QuestExtensions.QuestNubmer(sd);
    		questTitle.text = sd.name;

    		var otukai = progress_data.SdOtukai();
    		otukaiTitle.text = otukai.name;

    		prevCountText.text = progress_data.bef.ToString();
    		newCountText.text = progress_data.aft.ToString();
    		// For a prog_goal of 10 this text is " /10".
    		maxCountText.text = " /" + otukai.prog_goal;
    	}

    	public IObservable<Unit> OnAnimationCompleteAsObservable(){
    		// FirstOrDefault completes after the first end event, so the destroy runs once.
    		// Nothing, including the destroy, happens until the observable is subscribed.
    		return animBase.onEndAnimation()
    			.AsUnitObservable()
    			.FirstOrDefault()
    			.Do(_ => gameObject.Destroy())
    			;
    	}
    }
}
