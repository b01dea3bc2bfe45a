/*
 * One guardian cell. It shows the player name and guardian thumbnail with its material. On each
 * chat RPC it adds a copy of the chat window prefab under chatObject and sets it to show the
 * message text.
 */
using UnityEngine;
using UnityEngine.UI;

using Unity.Linq;
using Datapool.Staticdata;

namespace Codex
{
    public class ResultGuardianLayerCell : Object2D
    {
		[SerializeField]
		Image guardianImage;
		[SerializeField]
		Text playerName;

		[SerializeField]
		GameObject chatObject;

		public void SetGuardian(ResultPlayerGuardianData g){
			playerName.text = g.name;
			guardianImage.sprite = g.thumbnail();
			guardianImage.material = g.sdata.Material();
		}

		public void ChatRPC(Rpcmessage message, GameObject chatWindowRes){
			// A new window is added per message, and this code does not remove earlier ones.
			var rpc = chatObject.Add(chatWindowRes,TransformCloneType.KeepOriginal).GetComponent<ChatWindow>();
			rpc.Message = message.message;
			rpc.SetActive(true);
		}
    }
}
