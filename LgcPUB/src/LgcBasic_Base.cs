using System.Collections.Generic;
using System.Data;

namespace LgcPUB
{
    /// <summary>
    /// 基本业务维护规范的逻辑层基类
    /// </summary>
    public abstract class LgcBasic_Base : LgcBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        protected LgcBasic_Base()
        { }

        /// <summary>
        /// 删除由该业务ID维护的信息
        /// </summary>
        /// <param name="connString">数据库标识串</param>
        /// <param name="infoDataSet">字段数据集合</param>
        /// <param name="sourceDataSet">数据集合</param>
        /// <param name="currentRow">删除数据的行</param>
        /// <param name="SqlList">条件列表</param>
        /// <returns>返回信息（0：成功）</returns>
        public abstract string Delete(string connString, DataSet infoDataSet, DataSet sourceDataSet, DataRow currentRow, IList<string> SqlList);

        /// <summary>
        /// 保存基本业务
        /// </summary>
        /// <param name="connString">数据库标识串</param>
        /// <param name="fieldDataSet">字段数据集合</param>
        /// <param name="sourceDataSet">数据集合</param>
        /// <returns>返回信息（0：成功）</returns>
        public abstract string Save(string connString, DataSet fieldDataSet, DataSet sourceDataSet);

        /// <summary>
        /// 基本业务的查询
        /// </summary>
        /// <param name="connString">数据库标识串</param>
        /// <param name="sysLang">语言</param>
        /// <param name="fieldDataSet">字段数据集合</param>
        /// <param name="SqlList">条件列表</param>
        /// <returns>返回查询结果</returns>
        public abstract DataTable Select(string connString, string sysLang, DataSet fieldDataSet, IList<string> SqlList);

        /// <summary>
        /// 单据数据合法性验证
        /// </summary>
        /// <param name="connString">数据库标识串</param>
        /// <param name="companyID">公司ID</param>
        /// <param name="infoDataSet">字段数据集合</param>
        /// <param name="currentRow">需要校验的数据行</param>
        /// <param name="stateFlag">状态字段名</param>
        /// <param name="flag">状态标识</param>
        /// <returns>0 成功，其他失败</returns>
        public virtual string CheckData(string connString, string companyID, DataSet infoDataSet, DataRow currentRow, string stateFlag, string flag)
        {
            // By default every row passes. "0" is the success code, and per the doc comment any
            // other string means the check failed.
            return "0";
        }

        /// <summary>
        /// 设置单据状态
        /// </summary>
        /// <param name="connString">数据库标识串</param>
        /// <param name="fieldDataSet">字段数据集合</param>
        /// <param name="currentRow">当前行数据</param>
        /// <param name="stateValue">状态值</param>
        /// <returns>返回信息（0：成功）</returns>
        public virtual string SetSingleStatus(string connString, DataSet fieldDataSet, DataRow currentRow, string stateValue)
        {
            // By default nothing is changed and "0" (success) is returned. Subclasses override
            // this to set a status.
            return "0";
        }
    }
}
