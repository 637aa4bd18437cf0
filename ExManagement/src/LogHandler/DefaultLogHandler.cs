/*
 * Writes one exception to the log table: it gathers type name, message and a location string,
 * takes the next sequence number, inserts the row and returns that number as an int. Location
 * comes from the caller's extension strings when any are given, else from stack-trace lines that
 * contain "line"; an empty or null trace gives an empty location.
 */
using System;

using ExManagement.Interface;

namespace ExManagement.LogHandler
{
	/// <summary>
	/// 默认的日志处理程序
	/// </summary>
	public class DefaultLogHandler : IExLogHandler
	{
		public int ExLog(string connString, System.Exception ex, string strErrorCode, string strLayerName, string strUserId, params string[] strExtention)
		{
			string excType = ex.GetType().FullName;
			string excMsg = ex.Message;

			string excPosition;
			if (strExtention == null || strExtention.Length == 0)
			{
				try
				{
					excPosition = GetExceptionLocation(ex);
				}
				catch(Exception ee)
				{
					throw ee;
				}
			}
			else
			{
				excPosition = "";
				// Extension strings are trimmed and joined with no separator: {" A ", "B"} gives
				// "AB".
				for(int i = 0;i<strExtention.Length; i++)
				{
					excPosition += strExtention[i].Trim();
				}
			}

			string logInfoID = "";
			
			logInfoID = ExLogInfoFacade.GetLogInfoSequence(connString);

			try
			{
				ExLogInfoFacade.InsertLogInfo(connString, logInfoID, strLayerName, excType, excMsg, excPosition, strUserId, strExtention);
			}
			catch (Exception ee)
			{
				throw ee;
			}

			return Convert.ToInt32(logInfoID);
		}

		/// <summary>
		/// 取得异常产生的位置
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		private string  GetExceptionLocation(Exception e)
		{
			string strLocation="";
			String traceInfo = e.StackTrace;
			if(traceInfo != string.Empty && traceInfo != null)
			{
				int  len = traceInfo.Length;
				int  pos = traceInfo.IndexOf("\r\n",0, len);
				while(pos > 0  && traceInfo.Length > 1)
				{
					String IsStr = traceInfo.Substring(0, pos);
					if( IsStr.IndexOf("line", 0 ,IsStr.Length) > 0 )
						strLocation = strLocation +IsStr + Environment.NewLine;
					traceInfo = traceInfo.Substring(pos +4, len -pos -4);
					len = traceInfo.Length;
					pos = traceInfo.IndexOf("\r\n",0,len);
				}
				if( traceInfo.IndexOf("line",0,traceInfo.Length) > 0 )
					strLocation = strLocation + traceInfo + Environment.NewLine;
			}

			return strLocation.Trim();
		}
	}
}
