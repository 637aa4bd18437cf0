/*
 * Result holder for an operation: IsOK and IsAsk flag the outcome, and Msg and MsgList carry one
 * message or several.
 */
using System.Collections.Generic;

namespace ZalbeRen.Model
{
    public class BaseModel
    {
        public bool IsOK = true;
        /// <summary>
        /// 逻辑正确处理完毕但需要询问（比如：调用存储过程后返回0表示没有删除数据可以询问用户）
        /// 此条件对上一条件不起作用：例如：if !IsOK then 只有在程序起错误时为true
        /// </summary>
        public bool IsAsk = false;
        public string Msg = "";
        public List<string> MsgList = new List<string>();
    }
}
