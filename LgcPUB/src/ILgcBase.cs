using System.Collections.Generic;
using System.Data;

namespace LgcPUB
{
    ///<summary> 内部公共类接口基类
    /// </summary>
    public interface ILgcBase
    {
        /// <summary>
        /// 保存修改的日志内容
        /// </summary>
        /// <param name="connString"></param>
        /// <param name="moduleCode"></param>
        /// <param name="fieldDataSet"></param>
        /// <param name="sourceDataSet"></param>
        void WriteLog(string connString, string moduleCode, DataSet fieldDataSet, DataSet sourceDataSet);

        /// <summary>
        /// 获取用户数据的当前语言
        /// </summary>
        /// <returns></returns>
        DataTable GetUserDataLanInfo();
        /// <summary>
        /// 判断是否已经设置了用户数据的语言环境
        /// </summary>
        /// <param name="tableNameLists">需要查询的表名集合</param>
        /// <returns></returns>
        bool IsHaveSetUserDataLan(IList<string> tableNameLists);
        /// <summary>
        /// 获取多语言字段
        /// </summary>
        /// <param name="fieldDataSet"></param>
        /// <returns></returns>
        DataTable GetLanField(DataSet fieldDataSet);
        /// <summary>
        /// 获取多语言字段
        /// </summary>
        /// <param name="fieldDataSet"></param>
        /// <returns></returns>
        DataTable GetLanField(DataSet fieldDataSet, int tableInfoIndex);
        /// <summary>
        /// 获取多语言字段
        /// </summary>
        /// <param name="infoTable">AppTableInfo信息表</param>
        /// <param name="fieldTable">AppField字段表</param>
        /// <returns></returns>
        DataTable GetLanField(DataTable infoTable, DataTable fieldTable);
        /// <summary>
        /// 获取多语言字段
        /// </summary>
        /// <param name="fieldTable"></param>
        /// <returns></returns>
        DataTable GetLanField(DataTable fieldTable);

        /// <summary>
        /// 获取多语言字段
        /// 扩展方法，传入需要取多语言的表，直接返回
        /// </summary>
        /// <param name="tableNameLists">需要获取多语言的表名</param>
        /// <returns></returns>
        DataTable GetLanField(IList<string> tableNameLists);

        /// <summary>
        /// 根据模板标识获取模板内容
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="moduleCode"></param>
        /// <param name="templateID"></param>
        /// <returns></returns>
        DataRow GetTemplateContent(string companyID, string moduleCode, string templateID);
        /// <summary>
        /// 获取模块的打印参数
        /// </summary>
        /// <param name="moduleCode"></param>
        /// <returns></returns>
        DataTable GetPrintParam(string moduleCode);

        /// <summary>
        /// 获取打印扩展数据集
        /// </summary>
        /// <param name="dtPrintParam">已经根据模块编码取到的打印参数表</param>
        /// <param name="fieldValueDic">日志扩展显示出来的字段名字典</param>
        /// <returns></returns>
        DataSet GetExtendDS(DataTable dtPrintParam, Dictionary<string, object> fieldValueDic);

        /// <summary>
        /// 获取自定义网格
        /// </summary>
        /// <param name="moduleCode"></param>
        /// <param name="companyID"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        DataTable GetCustomSetGrid(string moduleCode, string companyID, string userID);
        /// <summary>
        /// 调用动态库的方法。用于A开发其他模块调用到到B模块的情况
        /// </summary>
        /// <param name="methodName">动态库的方法名</param>
        /// <param name="methodParams">动态库方法的输入参数</param>
        /// <typeparam name="T">动态库方法的返回类型</typeparam>
        /// <returns></returns>
        T GetMethod<T>(string methodName, params object[] methodParams);
        /// <summary>
        /// 调用动态库的方法。用于A开发其他模块调用到到B模块的情况
        /// </summary>
        /// <param name="methodName">动态库的方法名</param>
        /// <param name="methodParams">动态库方法的输入参数</param>
        /// <returns></returns>
        void GetMethod(string methodName, params object[] methodParams);
    }
}
