/*
 * Builds SQL text for the Sys_ExLogInfo log table: one helper computes the next Sequence value,
 * the other inserts a row with it, and DefaultLogHandler calls them in that order.
 */
using System;
using System.Data;

using DBACCESS;

namespace ExManagement
{
	/// <summary>
	/// 日志统一execption
	/// </summary>
	public class ExLogInfoFacade
	{
		public static string GetLogInfoSequence(string connString)
		{
			string logInfoID = "0";
			string strSql = "Select isnull(cast(max(Sequence) as int),0)+1 maxNo From Sys_ExLogInfo ";
			DataTable excLogTable = DataAccess.ExecDataTableQuery(connString, strSql); 
			if (excLogTable.Rows.Count > 0)
			{
				// A max of 41 gives 42; adding 10000000000 makes 10000000042 and dropping the
				// first digit leaves the ten-digit 0000000042, while an empty table yields
				// 0000000001.
				logInfoID = (int.Parse(excLogTable.Rows[0][0].ToString().Trim())+10000000000).ToString().Substring(1);
			}

			return logInfoID;
		}

		private static string EscapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		public static void InsertLogInfo(string connString, string serial_id, string strLayerName, string excType, string excMsg,
			string excPosition, string userID, params string[] strExtension)
		{
			try
			{				
				// Single quotes in these three values become double quotes; the other values have
				// quotes doubled by EscapeSql.
				string excInfo = excType.Replace('\'', '"');
				string excMessage = excMsg.Replace('\'', '"');
				string excPostion = excPosition.Replace('\'', '"');
				
				string sql_InertLogInfo = @"Insert Into Sys_ExLogInfo (Sequence,LayerName,ExType,ExMessage,ExPosition,UserId) " + 
					"Values ('{0}','{1}','{2}','{3}','{4}','{5}')";
				DataAccess.ExecuteNonQuery(connString,String.Format(sql_InertLogInfo, 
					EscapeSql(serial_id), EscapeSql(strLayerName), excInfo, excMessage, excPostion, EscapeSql(userID)));

			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}
