/*
 * Shows static-data loading progress as a percentage. StartLoadingCount subscribes to the loader's
 * progress on the main thread, and the subscription ends with this GameObject.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using System;

namespace Codex
{
	public class LoadingStaticDataView : MonoBehaviour 
	{
		[SerializeField]
		private	Text		        loadingCount;

		private void Start() 
		{
		    loadingCount.enabled = false;
		}

		public void StartLoadingCount()
		{
		    loadingCount.enabled = true;
            loadingCount.text = string.Empty;
		    StaticDataLoader instance = StaticDataLoader.Instance();
		    Observable.ObserveOnMainThread (instance.OnLoadProgressObservable ()).Subscribe (x =>
            {
                // For example, totalNum 200 and remainNum 50 give 0.75, shown as "75%" by P0; a
                // totalNum of 0 gives NaN.
                float per = (float)(x.totalNum - x.remainNum) / (float)x.totalNum;
                loadingCount.text = per.ToString("P0");
            }).AddTo (this.gameObject);
		}
		
        public void EndLoadingCount()
		{
		    loadingCount.enabled = false;
		}

	}
}
