/*
 * Holds process-wide static settings, namely two connection strings and a query database type, and
 * picks which connection string a query should use. Any setter changes the value for every caller.
 * Both strings stay empty until they are set.
 */
using System.Data.SqlClient;

namespace LgcPUB
{
    /// <summary>
    /// 数据库链接帮助类
    /// </summary>
    public static class LgcConnectHelper
    {
        #region 私有变量定义
        /// <summary>
        /// 查询数据库的类型，OLTP、KDK
        /// </summary>
        private static SelectDataTypeEnum selectDataType = SelectDataTypeEnum.KDK;

        /// <summary>
        /// 连接数据的连接字符串
        /// </summary>
        private static string connectionString = string.Empty;
        /// <summary>
        /// While this string is empty, GetSelectConnectionString returns ConnectionString for every
        /// requested type.
        /// </summary>
        private static string oltpConnString = string.Empty;
        #endregion

        #region 公有属性
        /// <summary>
        /// 查询数据库的类型，OLTP、KDK
        /// </summary>
        public static SelectDataTypeEnum SelectDataType
        {
            get { return selectDataType; }
            set { selectDataType = value; }
        }

        /// <summary>
        /// 联机连接字符串
        /// </summary>
        public static string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        /// <summary>
        /// 联机Oltp连接字符串
        /// </summary>
        public static string OltpConnString
        {
            get { return oltpConnString; }
            set { oltpConnString = value; }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 获取用于查询的数据库连接字符串
        /// </summary>
        /// <returns></returns>
        public static string GetSelectConnectionString()
        {
            // The configured type is passed as the requested type. If OltpConnString is set, a
            // configured CXK or CXKNotNeedJustResult therefore yields OltpConnString, and KDK
            // yields ConnectionString.
            return GetSelectConnectionString(SelectDataType);
        }

        /// <summary>
        /// 获取用于查询的数据库连接字符串        
        /// </summary>
        /// <param name="selectDataType">查询数据的版本</param>
        /// <returns>数据库连接字符串</returns>
        public static string GetSelectConnectionString(SelectDataTypeEnum selectDataType)
        {
            string selectSql = string.Empty;

            if (!string.IsNullOrEmpty(OltpConnString))
            {
                // The switch tests the configured static type, while the parameter (which hides
                // the field of the same name) is the requested type. OltpConnString is chosen only
                // when both allow it.
                switch (SelectDataType)
                {
                    case SelectDataTypeEnum.KDK:
                        selectSql = ConnectionString;
                        break;
                    case SelectDataTypeEnum.CXK:
                        // For example, with CXK configured, a request for CXK or
                        // CXKNotNeedJustResult gets OltpConnString, and a request for KDK gets
                        // ConnectionString.
                        if (selectDataType == SelectDataTypeEnum.CXK || selectDataType == SelectDataTypeEnum.CXKNotNeedJustResult)
                        {
                            selectSql = OltpConnString;
                        }
                        else
                        {
                            selectSql = ConnectionString;
                        }
                        break;

                    case SelectDataTypeEnum.CXKNotNeedJustResult:
                        // With CXKNotNeedJustResult configured, only a request of that same type
                        // gets OltpConnString.
                        if (selectDataType == SelectDataTypeEnum.CXKNotNeedJustResult)
                        {
                            selectSql = OltpConnString;
                        }
                        else
                        {
                            selectSql = ConnectionString;
                        }
                        break;

                    default: selectSql = ConnectionString; break;
                }
            }
            else
            {
                selectSql = ConnectionString;
            }

            return selectSql;
        }
        #endregion
    }

}
