/*
 * Contract for logging an exception together with its error code, layer and user, returning an
 * int.
 */
using System;

namespace ExManagement.Interface
{
	/// <summary>
	/// 日志处理接口，负责记录异常
	/// </summary>
	public interface IExLogHandler
	{
		int ExLog(string connString, Exception ex, string strErrorCode, string strLayerName, string strUserId, params string[] strExtention);
	}
}
