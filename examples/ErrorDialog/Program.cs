using System;
using System.IO;
using Utility;

namespace ErrorDialog
{
    /// <summary>
    /// Example: shows 012 Utility's error dialog for an exception, as a WinForms program would
    /// from its unhandled-exception handler.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            try
            {
                File.ReadAllText("missing-file.txt");
            }
            catch (Exception ex)
            {
                HKMessageHelper.ShowUnhandledException(LogHelper.GetExceptionDesc(ex), ex.Message, "未处理的异常");
            }
        }
    }
}
