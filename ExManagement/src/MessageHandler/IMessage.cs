/*
 * Contract for showing an exception message to the user in one display style.
 */
namespace ExManagement.MessageHandler
{
	/// <summary>
	/// 异常消息提示接口
	/// </summary>
	public interface IMessage
	{
		void ShowMessage(string strMessage, MessageBoxType messageType);
	}
}
