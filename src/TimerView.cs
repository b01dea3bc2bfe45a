/*
 * Binds a TimerLogic on the same object to the display: its ratio drives the fill of the "Limit"
 * child's Image, and its whole seconds become the "Text" child's text.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.UI.ProceduralImage;
using Unity.Linq;

public class TimerView : MonoBehaviour {

	void Awake()
	{
		var LimitImage = gameObject.Child ("Limit").GetComponent<Image>();
		var text = gameObject.Child ("Text").GetComponent<Text>();
		var logic = GetComponent<TimerLogic> ();

		// Imageに反映
		logic.CurrentRatio
			.Subscribe (x => {
			LimitImage.fillAmount = x;
		})
			.AddTo (gameObject);

		logic.CurrentTimerInt
			.SubscribeToText (text)
			.AddTo(gameObject);


	}
	
	// Use this for initialization
	void Start () {
	}	
}
