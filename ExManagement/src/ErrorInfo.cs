/*
 * Resolves an error code to display text from the Sys_ErrorInfo table or an XML file, as
 * ErrorCodeSource selects; the table is read once and cached, while the XML is reparsed on every
 * call.
 */
using System;
using System.Xml;
using System.Data;

using DBACCESS;

namespace ExManagement
{
	/// <summary>
	/// 错误信息类，此类用于获取数据库和Xml中解析出来的异常信息String
	/// </summary>
	public class ErrorInfo
	{
		private DataTable errorInfoTable;
		private string DEFAULT_MESSAGE = Resource.GetInfo("ExInfo4");
		private ExManagerConfig exManagerConfig;

		public ErrorInfo(ExManagerConfig config){ this.exManagerConfig = config;}

		/// <summary>
		/// 根据错误码取得Xml中的相应信息
		/// </summary>
		/// <param name="strErrorCode"></param>
		/// <returns></returns>
		private string GetErorrInfoFromXml(string strErrorCode)
		{
			XmlDocument xmlDoc = new XmlDocument();
			// Setting XmlResolver to null stops the loader from fetching external resources such
			// as DTDs.
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(this.exManagerConfig.ConnectionString);

			XmlNodeList errorInfoNodes = xmlDoc.SelectNodes("//ErrorInfo");
			foreach(XmlNode errNode in errorInfoNodes)
			{
				// The first node whose Code equals the code exactly wins; a blank String falls
				// back to ExInfo9, no match at all to ExInfo4.
				if(errNode.Attributes["Code"].Value == strErrorCode.ToString())
				{
					if(errNode.Attributes["String"].Value.Trim() == "") 
						return Resource.GetInfo("ExInfo9");

					return errNode.Attributes["String"].Value;
				}
			}

			return DEFAULT_MESSAGE;
		}

		/// <summary>
		/// 根据错误异常ID 取得相应得错误信息
		/// </summary>
		/// <param name="connString"></param>
		/// <param name="strErrorCode"></param>
		/// <returns></returns>
		public string GetErrorInfoById(string connString, string strErrorCode)
		{
			if (this.exManagerConfig.ErrorCodeSource == ErrorCodeSource.DB)
			{
				// Only the first call's connString fills the cache; later calls with another
				// connection still read this same table.
				if (errorInfoTable == null)
				{
					string strSql = "Select * From Sys_ErrorInfo ";
					errorInfoTable = DataAccess.ExecDataTableQuery(connString, strSql);
				}
				return GetErrorInfoFormDatabase(strErrorCode);
			}
			else
			{
				return GetErorrInfoFromXml(strErrorCode);
			}
		}

		private string GetErrorInfoFormDatabase(string strErrorCode)
		{
			if (errorInfoTable == null) return string.Empty;

			// Quotes in the code are doubled for the filter, so O'1 becomes ExCode = 'O''1'.
			DataView dataView = new DataView(errorInfoTable, "ExCode = '" + strErrorCode.Trim().Replace("'", "''") + "'", "ExCode", DataViewRowState.CurrentRows);
			if (dataView.Count > 0)
			{
				return dataView[0]["ExString"].ToString().Trim();
			}
			else
			{
				return Resource.GetInfo("ExInfo9");
			}
		}
	}
}
