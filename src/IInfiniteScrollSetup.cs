/*
 * Callbacks for filling one scroll item GameObject and for finishing item setup.
 */
using UnityEngine;


public interface IInfiniteScrollSetup {
	void OnUpdateItem (int itemCount, GameObject obj );
	void OnPostSetupItems ();
}
