using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UniRx.Operators;
using Codex;

public class FromEventButtonTest : MonoBehaviour {

	[SerializeField]
	private ChatWindow GoodWindow;

	// Use this for initialization
	void Start () {
		 // Opens GoodWindow on click only if it is not already active.
		 IObservable<Unit> obj = gameObject.GetComponent<Button> ().OnClickAsObservable ();
		obj.Subscribe (x => {

			if (!GoodWindow.gameObject.GetActive()) {
				GoodWindow.SetActive (true);
			}
		});
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
