/*
 * Opens the unhandled-exception dialog and hands the user's chosen result back to the caller.
 */
using System.Reflection.Emit;
using System.Windows.Forms;
using Utility.Modules;

namespace Utility
{
    /// <summary>
    /// 消息显示帮助方法
    /// </summary>
    public static class HKMessageHelper
    {
        private static Forms.frmMsgInfo frmMsg = new Forms.frmMsgInfo();
        /// <summary>
        /// 前台未捕获异常显示框
        /// </summary>
        /// <param name="detialMsg"></param>
        /// <param name="msg"></param>
        /// <param name="title"></param>
        public static DialogResult ShowUnhandledException(string detialMsg, string msg = "", string title = "")
        {
            // A new form is built for every call and replaces the stored one, so each dialog
            // starts with its default height and texts.
            frmMsg = new Forms.frmMsgInfo();

            frmMsg.ShowMsg(detialMsg, msg, title);
            return frmMsg.DialogResult;
        }

    }
}
