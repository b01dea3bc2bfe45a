/*
 * Defines an exception hierarchy in which ExceptionBase carries an integer code alongside the
 * usual message, inner exception or serialization data. Each subclass passes a fixed code to the
 * base: 700 for a failed room join and 701 for a dissolved room.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using ExitGames.Client.Photon;
namespace Codex {
	/// <summary>
	/// すべてのExceptionの規定クラス
	/// すべてのExceptionは、このクラスを継承する。
	/// </summary>
	[Serializable]
	public class ExceptionBase : Exception {
		protected int code;

		public ExceptionBase(int code) : base() {
			this.code = code;
		}
		public ExceptionBase(string message, int code) : base (message) {
			this.code = code;
		}
		public ExceptionBase(string message, Exception innerException, int code) : base (message, innerException) {
			this.code = code;
		}
		public ExceptionBase(SerializationInfo info, StreamingContext context, int code) : base (info, context) {
			this.code = code;
		}
	}

	/// <summary>
	/// ルーム参加に関するException
	/// </summary>
	[Serializable]
	public class RoomJoinException : ExceptionBase {
		public string reason;
		/// <summary>
		/// The same string built from codeAndMessage serves as both the exception message and
		/// reason.
		/// </summary>
		public RoomJoinException(object[] codeAndMessage) : base(codeAndMessage.toString(),700) {
			this.reason = codeAndMessage.toString();
		}
	}

	/// <summary>
	/// ルームが解散した場合のException
	/// </summary>
	[Serializable]
	public class RoomDissolveException : ExceptionBase {
		/// <summary>
		/// Carries only a caller-supplied message under fixed code 701.
		/// </summary>
		public RoomDissolveException(string message) : base(message,701) {
		}
	}
}
