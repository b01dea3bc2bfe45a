namespace Datapool.Staticdata {
	/// <summary>
	/// 定型文
	/// </summary>
    public class Rpcmessage {
        /// <summary>
        /// Sender index, filled in on receipt and not part of the static data.
        /// </summary>
        public int index {
            get;
            set;
        }
        /// <summary>
        /// 行id
        /// </summary>
        /// <value>The I.</value>
        public int ID {
            get;
            set;
        }
        /// <summary>
        /// 対戦用
        /// </summary>
        /// <value>The battlemessage.</value>
        public int battlemessage {
            get;
            set;
        }
        /// <summary>
        /// 定型文
        /// </summary>
        /// <value>The message.</value>
        public string message {
            get;
            set;
        }
        public string message_eng {
            get;
            set;
        }
        /// <summary>
        /// Page of the chat window the message is shown on.
        /// </summary>
        public int page {
            get;
            set;
        }

        public override string ToString() {
            return string.Format("[Rpcmessage: ID={0}, message={1}]", ID, message);
        }
	}
}
