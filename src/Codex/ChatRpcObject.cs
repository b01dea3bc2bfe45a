/*
 * Relays a fixed chat phrase to every client in the room through a Photon RPC that carries only
 * the phrase ID and the sender index. Each receiver looks the ID up in static data and pushes the
 * result to subscribers of ChatAsObservable until the object is destroyed.
 */
using System;

using Photon;
using UniRx;
using Datapool.Staticdata;

namespace Codex {

	/// <summary>
	/// 定型文の照合用
	/// </summary>
	public class ChatRpcObject 
	    : PunBehaviour {

		Subject<Rpcmessage> chatSubject = new Subject<Rpcmessage> ();

		public void SendRpcMessage (Rpcmessage message, int senderIndex) {
			photonView.RPC ("AcceptRpcMessage", PhotonTargets.All, message.ID, senderIndex);
		}

		[PunRPC]
		void AcceptRpcMessage (int id, int index) {
			CodexUtil.DLog ("acceptRPCmessage = " + id + ", index = " + index);
			// 不正な定型文が送られていたら、ID 999の空の定型文を返す
			Rpcmessage response = DatapoolFinderEx.findById<Rpcmessage, int> (DATAPOOL.ROOT.Rpcmessage, id);
			if (response == null) {
				response = new Rpcmessage ();
				response.ID = 999;
			}

			response.index = index;
			chatSubject.OnNext (response);
		}

		public IObservable<Rpcmessage> ChatAsObservable () {
			// OnDestroy completes and clears the subject, so a fresh one is created here when that
			// has already happened.
			chatSubject = chatSubject ?? (chatSubject = new Subject<Rpcmessage> ());
			return chatSubject.AsObservable ();
		}

		void OnDestroy () {
			if(chatSubject != null) {
				chatSubject.OnCompleted ();
				chatSubject = null;
			}
		}

    }
}
