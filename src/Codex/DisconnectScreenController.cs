using UnityEngine;
using UnityEngine.UI;
using UniRx;


using Unity.Linq;

namespace Codex {
	[ExecuteInEditMode]
	public class DisconnectScreenController : MonoBehaviour {

		// Use this for initialization
		void Start () {
			var text = this.gameObject.Child("Text");
			var rt = text.GetComponent<Text>();
			// Runs in edit mode too, pulsing the text alpha between 1 and 0.1 every second.
			LeanTween.textAlpha(rt.rectTransform, 0.1f, 1f).setFrom(1f).setLoopPingPong();
		}

		// Update is called once per frame
		void Update () {}
	}
}
