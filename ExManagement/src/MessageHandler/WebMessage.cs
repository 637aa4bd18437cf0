/*
 * Shows a message as a browser alert by writing a script into the current response.
 * JavaScriptStringEncode keeps quotes inside the alert's string, and nothing happens outside an
 * HTTP request.
 */
using System.Web;

namespace ExManagement.MessageHandler
{
	/// <summary>
	/// 网页方式的异常消息提示，向当前页面输出提示脚本
	/// </summary>
	public class WebMessage : IMessage
	{
		public void ShowMessage(string strMessage, MessageBoxType messageType)
		{
			if (HttpContext.Current == null) return;
			HttpContext.Current.Response.Write("<script>alert('" + HttpUtility.JavaScriptStringEncode(strMessage) + "');</script>");
		}
	}
}
