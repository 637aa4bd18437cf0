/*
 * Turns one exception into what its handler configuration asks for: for non-web calls on anything
 * but a CommEx it fetches the error code's text and feeds every loaded log handler, then it throws
 * or returns a string per ReturnMode.
 */
using ExManagement.Interface;

namespace ExManagement
{
	/// <summary>
	/// 默认异常处理程序
	/// </summary>
	public class DefaultExHandler : ExHandlerBase
	{
		private string locInfoExpression = Resource.GetInfo("LocationInformation");

		/// <summary>
		/// Only the first log handler's number is returned.
		/// </summary>
		private int LogEx(string connString, System.Exception ex, string strUserId, string strErrorCode, params string[] strExtention)
		{
			int i = 0;
			int[] intExInfo = new int[lstLogHandler.Count];

			foreach(IExLogHandler expHanlder in lstLogHandler)
			{
				intExInfo[i] = expHanlder.ExLog(connString, ex, strErrorCode, this.exHandlerConfig.Name, strUserId, strExtention);
				i = i + 1;
			}

			return intExInfo[0];
		}

        public override string ProcessExeception(string connString, System.Exception ex, ErrorInfo objErrorInfo, string strUserCode, string strErrorCode, bool webFlag, params string[] strExtention)
		{
			// A subclass of CommEx still sets winFlag, since the type test is exact.
			bool winFlag;
			if (webFlag) 
				winFlag = false;
			else
				winFlag = (ex.GetType() != typeof(CommEx));
			
			string strErrorInfo = "";
			if (strErrorCode.Trim() != "")
			{
				if (winFlag) strErrorInfo = objErrorInfo.GetErrorInfoById(connString, strErrorCode);
			}
			else
			{
				// Without an error code, the text between the first and last '~' is used: "ab~Disk
				// full~x" gives indexes 2 and 12 and Substring(3, 9), "Disk full"; with fewer than
				// two '~' the whole message is kept.
				int firstIndex = ex.Message.IndexOf('~');
				int lastIndex = ex.Message.LastIndexOf('~');
				if (firstIndex != lastIndex)
					strErrorInfo = ex.Message.Substring(firstIndex+1,lastIndex-1 - firstIndex);
				else
					strErrorInfo = ex.Message;
			}

			//log
			if (winFlag) LogEx(connString, ex, strUserCode, strErrorCode, strExtention);

			switch (this.exHandlerConfig.ReturnMode)
			{
				case ExReturnMode.Exception:
					if (winFlag)
						throw new CommEx(string.Format("{0}", strErrorInfo), ex);
					else
						throw ex;
				case ExReturnMode.ExceptionString:
					return ex.Message;
				case ExReturnMode.ErrorCode:
					return strErrorCode;
				case ExReturnMode.ErrorString:
					return ex.Message +"\r\n"+locInfoExpression+ ex.StackTrace;
				default:
					return null;
			}
		}
	}
}
