/*
 * Static entry point that forwards exceptions to one shared ExManager, created with the class, and
 * discards the handler's result string.
 */
using System;

namespace ExManagement
{
	/// <summary>
	/// 异常处理静态入口
	/// </summary>
	public static class EM
	{
		private static ExManager objExManager = new ExManager();
		private static string userID = "";

		public static void ProcessExeception(string connString, Exception ex, string errorCode, string layerName, string userCode, bool webFlag, params string[] strExtention)
		{
			objExManager.ProcessExeception(connString, ex, errorCode, layerName, userCode, webFlag, strExtention);
		}

		/// <summary>
		/// 非web方式处理异常，用户为 UserID
		/// </summary>
		public static void ProcessExeception(string connString, Exception ex, string errorCode, string layerName)
		{
			// Non-web path whose user is the class-level userID.
			objExManager.ProcessExeception(connString, ex, errorCode, layerName, userID, false);
		}

		public static void ProcessExeception(string connString, Exception ex, string errorCode, LayerName enumLayer, string userCode, bool webFlag, params string[] strExtention)
		{
			// The enum member's name must equal a configured ExHandler Name for any handler to
			// run.
			objExManager.ProcessExeception(connString, ex, errorCode, Enum.GetName(typeof(LayerName), enumLayer), userCode, webFlag, strExtention);
		}

		public static void SwitchExeception(string message)
		{
			// The thrown exception is exactly a CommEx, so non-web processing will not log it
			// again.
			throw new CommEx(string.Format("{0}", message), new Exception(message));
		}

		public static string UserID
		{
			get
			{
				return userID;
			}
		}
	}
}
