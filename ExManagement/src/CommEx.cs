/*
 * Exception that DefaultExHandler wraps errors in; when processing is not web-based, a CommEx
 * itself skips lookup and logging.
 */
using System;
using System.Runtime.Serialization;

namespace ExManagement
{
	/// <summary>
	/// 通讯异常
	/// </summary>
	[Serializable]
	public class CommEx : System.Exception
	{
		public CommEx(string message) : base(message) {}
		protected CommEx(SerializationInfo info, StreamingContext context) : base(info, context) {}
		public CommEx(string message, Exception e) : base (message, e) {}
	}
}
