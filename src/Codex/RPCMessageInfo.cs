/*
 * Holds a message owner string and a message id, in public fields.
 */
namespace Codex{
	public class RPCMessageInfo
	{
		public string mOwner;
		public int mMessageId;

		public RPCMessageInfo ()
		{
		}
	}
}
