using System;
using System.Data;
using System.Collections.Generic;

namespace LgcsFAI.Model
{
    /// <summary>
    /// 基础Model类
    /// </summary>
    public class BaseModel
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsOK = true;
        /// <summary>
        /// 是否处理过（如单据异常“重新载入”提示 IsOK==false && IsAsk==true）
        /// </summary>
        public bool IsAsk = false;
        /// <summary>
        /// 异常信息
        /// </summary>
        public String Msg = "";

        /// <summary>
        /// Holds extra messages alongside Msg. Nothing here fills it.
        /// </summary>
        public List<String> MsgList = new List<String>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public BaseModel()
        {
        }
    }
    /// <summary>
    /// 表格数据Model
    /// </summary>
    public class TableModel : BaseModel
    {
        #region 属性
        /// <summary>
        /// 表格数据
        /// </summary>
        public DataTable table;
        /// <summary>
        /// 表格数据
        /// </summary>
        public DataSet ds;
        /// <summary>
        /// 是否分页
        /// </summary>
        public bool IsCut;
        /// <summary>
        /// 总行数（一般用于分页总数计算）
        /// </summary>
        public int TotalCount = 0;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public TableModel()
        {
        }
    }
}
