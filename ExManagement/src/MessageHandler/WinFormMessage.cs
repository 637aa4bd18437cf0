/*
 * Shows the message in a modal Windows Forms box with an OK button and error icon, titled with the
 * enum member's name.
 */
using System.Windows.Forms;

namespace ExManagement.MessageHandler
{
	/// <summary>
	/// 窗体方式的异常消息提示
	/// </summary>
	public class WinFormMessage : IMessage
	{
		public void ShowMessage(string strMessage, MessageBoxType messageType)
		{
			MessageBox.Show(strMessage, messageType.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
