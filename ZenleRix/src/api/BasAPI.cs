/*
 * Provides shared plumbing for service classes, which must derive from it because its constructor
 * is protected. The plumbing covers request checks, DataTable-to-string-array conversion and a WCF
 * behavior that installs a common error handler. A check method records an error code and message
 * in private fields and returns false. The caller then calls GetBasResponse4Error to turn that
 * pair into a failed BaseResponse. Because the service is PerCall, each request gets a fresh
 * instance, so the recorded error never carries over between requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Configuration;
using System.Data;
using System.ServiceModel.Activation;
using DBACCESS;
using ZenleRix.response;
using ZenleRix.request;
using ZenleRix.apibase;
using Newtonsoft.Json;
using System.Web;
using NLog;
using System.ServiceModel.Description;
using System.Collections.ObjectModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace ZenleRix.api
{
    /// <summary>
    /// 基础方法
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class BasAPI : IServiceBehavior
    {
        /// <summary>
        /// Holds the last failure recorded by BasRequestCheck or CheckListParam; both fields stay
        /// null until a check fails.
        /// </summary>
        private string ErrorCode;
        private string ErrorMsg;

        protected BasAPI()
        {

        }

        /// <summary>
        /// Builds a failed response from the last recorded error, so call it only after a check has
        /// returned false. Otherwise ErrCode and Msg are null while IsOK is false.
        /// </summary>
        protected BaseResponse GetBasResponse4Error()
        {
            return new BaseResponse(ErrorCode, ErrorMsg);
        }
        

        /// <summary>
        /// 登录后其他端口调用检查KEY
        /// </summary>
        protected bool BasRequestCheck(BaseRequest request)
        {
            if (request == null)
            {
                ErrorCode = "1001";
                ErrorMsg = "参数解析失败";

                return false;
            }
            // Blank counts as missing, because isNull treats whitespace-only strings like null. A
            // SessionKey of " " therefore fails here with code 1001.
            if (isNull(request.CompanyID) || isNull(request.UserID) || isNull(request.APIKey) || isNull(request.SessionKey))
            {
                ErrorCode = "1001";
                ErrorMsg = "公共参数不能为空";
                return false;
            }

            // The session check returns a status number: 1 or more passes, and anything below 1
            // fails with code 5010.
            int IfOk = LgcSDI.CheckSessionKey(request.CompanyID, request.UserID, request.APIKey, request.SessionKey);
            if (IfOk < 1)
            {
                ErrorCode = "5010";
                ErrorMsg = "会话已过期,请重新登录!";
                // A status of -2 keeps code 5010 but replaces the message with one saying the
                // registration code has logged in again.
                if (IfOk == -2)
                {
                    ErrorMsg = "当前注册码已经重新登录,回话过期!";
                }
                return false;
            }

            return true;
        }
        /// <summary>
        /// 验证list参数个数
        /// </summary>
        protected bool CheckListParam(List<string> list, int length)
        {
            // A null or empty list is reported apart from a short one. A list longer than length
            // passes: 4 items with length 3 returns true.
            if (list == null || !(list.Count > 0))
            {
                ErrorCode = "1001";
                ErrorMsg = "参数为空!";
                return false;
            }
            else if (list.Count < length)
            {
                ErrorCode = "1001";
                // For 2 items and length 3, the message reports 2 received and 3 expected.
                ErrorMsg = "缺少参数,传入长度为:" + list.Count + ", 应该为:" + length;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null when the key is not present in appSettings.
        /// </summary>
        public static string GetAppSetting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
        /// <summary>
        /// 小数位数
        /// </summary>
        private static int decimalPlaces = -1;
        /// <summary>
        /// Sets the rounding precision for decimal cells in FormatDBdata. It is read from the
        /// DecimalPlaces app setting on first use and then cached in decimalPlaces.
        /// </summary>
        public static int DecimalPlaces
        {
            get
            {
                // The value -1 marks "not loaded yet"; a negative configured value is read again
                // on every access.
                if (decimalPlaces < 0)
                {
                    decimalPlaces = Util.ToInt(ConfigurationManager.AppSettings["DecimalPlaces"]);
                }
                return decimalPlaces;

            }
        }

        /// <summary>
        /// Whitespace-only strings count as null: "  " returns true.
        /// </summary>
        public static bool isNull(string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }
        public static bool isNull(string[] arr)
        {
            if (arr == null || arr.Length == 0)
            {
                return true;
            }
            return false;
        }
        public static bool isNull(DataTable dt)
        {
            if (dt == null || !(dt.Rows.Count > 0))
            {
                return true;
            }
            return false;
        }
        public static bool isNull(DataSet ds)
        {
            // Only the first table decides: a DataSet whose first table has no rows counts as null
            // even if later tables have rows.
            if (ds == null || ds.Tables.Count <= 0 || isNull(ds.Tables[0]))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// add 新增 在DataTable的最前面添加一行 代表最上方的title栏
        /// </summary>
        public static List<string[]> Convert2List(DataTable dt)
        {
            // Returns a list whose first array holds the column names, followed by one array per
            // data row, all as strings. For example, a table with columns A and B and 2 rows
            // yields 3 arrays of length 2.
            if (dt == null || dt.Columns == null)
            {
                return null;
            }
            List<string[]> list = new List<string[]>();
            string[] titles = new string[dt.Columns.Count];
            int i = 0;
            foreach (DataColumn dc in dt.Columns)
            {
                titles[i] = dc.ColumnName;
                i++;
            }
            list.Add(titles);

            foreach (DataRow row in dt.Rows)
            {
                string[] rowStrs = new string[dt.Columns.Count];
                int j = 0;
                // ItemArray has one entry per column, so j stays within the bounds of rowStrs.
                foreach (object item in row.ItemArray)
                {
                    rowStrs[j] = FormatDBdata(item);
                    j++;
                }
                list.Add(rowStrs);
            }

            return list;
        }

        /// <summary>
        /// 格式化datetime 或者保留几位小数
        /// </summary>
        public static string FormatDBdata(object item)
        {
            // Chooses the format by the runtime type of the cell. Types other than DateTime and
            // decimal fall through to Convert.ToString, which turns DBNull into an empty string.
            Type type = item.GetType();
            string result;
            if (type == typeof(DateTime))
            {
                // Uses the 24-hour clock with seconds, so 2:05 PM prints as 14:05:00 after the
                // date.
                result = string.Format("{0:yyyy-MM-dd HH:mm:ss}", item);
                return result;
            }
            if (type == typeof(decimal))
            {
                // Math.Round on decimal uses banker's rounding. With DecimalPlaces 2, 2.345
                // becomes 2.34 and 2.355 becomes 2.36. No padding is added, so 3.1 stays "3.1".
                result = Math.Round((decimal)item, DecimalPlaces).ToString();
                return result;
            }
            return Convert.ToString(item);
        }

        #region IServiceBehavior 成员

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            int aa = 1;
            aa++;
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
            int aa = 1;
            aa++;
        }
        /// <summary>
        /// 统一处理异常后的操作
        /// </summary>
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            // One handler instance is added to every channel dispatcher of the host, so any state
            // it keeps is shared across all endpoints.
            IErrorHandler errorHandle = new ZenleRix.apibase.ErrorHandler();

            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(errorHandle);
            }

        }
        #endregion
    }
}
