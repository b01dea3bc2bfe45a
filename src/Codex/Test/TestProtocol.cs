/*
 * Inspector-editable parameter holders that DebugCanvas reads from each test button at click time:
 * integer values for the test server calls and string values for the equip call.
 */
using UnityEngine;

namespace Codex.Test {
	namespace Protocol {
		[System.Serializable]
		public class TestProtocolParam : MonoBehaviour {
			[TextArea(4,10)]
			public string protocol;
			public string method;
			/// <summary>
			/// param2 is passed only by the coin and quest buttons, param3 only by the quest
			/// buttons.
			/// </summary>
			public int param1;
			public int param2;
			public int param3;
			#region SERIALIZABLE VARIABLES
			[Button("バトルスタート","ddd")]
			public int doneButton;
			#endregion

			#region PUBLIC VARIABLES
			#endregion

			#region PRIVATE VARIABLES
			#endregion

			#region GETTERS/SETTERS
			#endregion

			#region UNITY CALLBACKS
			#endregion


			#region PUBLIC METHODS
			#endregion

		}

		[System.Serializable]
		public class TestProtocolParam2 : MonoBehaviour {
			[TextArea(4,10)]
			public string protocol;
			public string param1;
			public string param2;

			#region SERIALIZABLE VARIABLES
			#endregion

			#region PUBLIC VARIABLES
			#endregion

			#region PRIVATE VARIABLES
			#endregion

			#region GETTERS/SETTERS
			#endregion

			#region UNITY CALLBACKS
			#endregion


			#region PUBLIC METHODS
			#endregion

		}
	}
}
