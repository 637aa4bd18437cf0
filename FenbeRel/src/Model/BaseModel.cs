using System;
using System.Collections.Generic;

namespace FenbeRel.Model
{
    /// <summary>
    /// 返回结果基类
    /// </summary>
    public class BaseModel
    {
        /// <summary>
        /// false代表失败，true代表成功
        /// </summary>
        public bool IsOK = true;

        public bool IsAsk = false;

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Msg = "";

        /// <summary>
        /// 错误信息
        /// </summary>
        public List<String> MsgList = new List<string>();
    }
}
