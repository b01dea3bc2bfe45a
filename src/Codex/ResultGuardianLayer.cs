/*
 * Binds result guardians to this object's cell children. Chat messages from the Photon chat RPC
 * object are routed to the cell at each message's index. A message with ID 999 has its text
 * replaced by that guardian's rare message from static data.
 */
using System.Linq;
using UnityEngine;
using Unity.Linq;
using UniRx;
using Datapool.Staticdata;

namespace Codex
{
    public class ResultGuardianLayer : Object2D
    {
		ResultGuardianLayerCell[] gCells;

		[SerializeField]
		private GameObject chatWindowRes;


		public void SetGuardians(ResultPlayerGuardianData[] guardians){
			var chatRpcObject = PhotonManager.Instance.GetComponent<ChatRpcObject> ();
			chatRpcObject.ChatAsObservable ().Subscribe (message => {
				CodexUtil.DLog("message = "+message);
				var msg = message;
				if( message.ID == 999 ){
					msg.message = guardians[message.index].sdata.rare_msg;
				}
				gCells[message.index].ChatRPC(msg, chatWindowRes);
			}).AddTo(this);

			// Cells beyond the guardian count are deactivated; for example, with four cells and
			// two guardians, cells 2 and 3 are hidden.
			gCells = this.gameObject.Children().OfComponent<ResultGuardianLayerCell>().ToArray();

			foreach(var c in gCells.Indexed() ){
				if(guardians.Length <= c.Index){
					c.Element.SetActive(false);
				}
				else{
					c.Element.SetGuardian( guardians[c.Index] );
				}
			}
		}
    }
}
