/*
 * Keeps login sessions and client records in the SDI_* tables with parameterized SQL built by
 * GetDBParamString and GetDBParamInt and run by ExecuteQuery or ExecuteNonQuery. A session row
 * moves through three states. CreateSessionKey inserts it as 1 (valid) and sets any earlier valid
 * row of the same APIKey to -2. CheckSessionKey reads the state back, and InvalidateSessionKey
 * sets it to 0. A session key therefore has to come from CreateSessionKey before the other two
 * calls can find it. Every null string argument is stored or matched as "".
 */
using System;
using System.Data;
using DBACCESS;
using FenbeRel;
using ZenleRix.response;

namespace ZenleRix.api
{
    /// <summary>
    /// 会话及客户端登记(登录记录、会话KEY、意见反馈、新版本信息)
    /// </summary>
    public class LgcSDI : LgcBase
    {
        /// <summary>
        /// 会话状态:有效
        /// </summary>
        private const int SessionValid = 1;

        /// <summary>
        /// 会话状态:同一注册码重新登录后作废
        /// </summary>
        private const int SessionReplaced = -2;

        /// <summary>
        /// 会话状态:已注销
        /// </summary>
        private const int SessionInvalid = 0;

        /// <summary>
        /// 检查会话KEY: 1有效; -2当前注册码已重新登录; 其他为过期
        /// </summary>
        public static int CheckSessionKey(string CompanyID, string UserID, string APIKey, string SessionKey)
        {
            // The row must match on all four values, so a key checked with another company, user
            // or API key is not found.
            string sql = "SELECT State FROM SDI_Session WHERE SessionKey=@SessionKey AND CompanyID=@CompanyID AND UserID=@UserID AND APIKey=@APIKey";
            IDbDataParameter[] dbParameters = 
            {
                GetDBParamString("@SessionKey", 50, SessionKey ?? ""),
                GetDBParamString("@CompanyID", 50, CompanyID ?? ""),
                GetDBParamString("@UserID", 50, UserID ?? ""),
                GetDBParamString("@APIKey", 200, APIKey ?? ""),
            };
            DataTable dt = ExecuteQuery(sql, dbParameters);
            if (isNull(dt))
            {
                // This is the same 0 that InvalidateSessionKey stores, so callers can't tell an
                // unknown key from a logged-out one.
                return SessionInvalid;
            }
            // Only the first row is read. Each login stores a fresh GUID key, so normally a single
            // row matches. For example, after logins A and then B on the same APIKey, A's key
            // reads -2 and B's key reads 1.
            return Convert.ToInt32(dt.Rows[0]["State"]);
        }

        /// <summary>
        /// 登录成功后创建会话KEY(Msg中返回),同一注册码之前的会话作废
        /// </summary>
        public static BaseResponse CreateSessionKey(string CompanyID, string UserID, string UserPassword, string APIKey, string IMEI, string ServiceIP, string ClientType, string ClientVersion)
        {
            BaseResponse response = new BaseResponse();
            // The "N" format gives 32 hex digits without hyphens, which fits the 50-wide
            // parameter.
            string sessionKey = Guid.NewGuid().ToString("N");
            // The UPDATE comes before the INSERT so that the new row, which is also State=@Valid,
            // is not immediately marked replaced. The replacement matches on APIKey alone,
            // whatever CompanyID or UserID the older rows carry.
            string sql = @"
UPDATE SDI_Session SET State=@Replaced, ModifyDTM=GETDATE() WHERE APIKey=@APIKey AND State=@Valid;
INSERT INTO SDI_Session(SessionKey, CompanyID, UserID, APIKey, IMEI, ServiceIP, ClientType, ClientVersion, State, CreateDTM, ModifyDTM)
VALUES (@SessionKey, @CompanyID, @UserID, @APIKey, @IMEI, @ServiceIP, @ClientType, @ClientVersion, @Valid, GETDATE(), GETDATE())";
            IDbDataParameter[] dbParameters = 
            {
                GetDBParamString("@SessionKey", 50, sessionKey),
                GetDBParamString("@CompanyID", 50, CompanyID ?? ""),
                GetDBParamString("@UserID", 50, UserID ?? ""),
                GetDBParamString("@APIKey", 200, APIKey ?? ""),
                GetDBParamString("@IMEI", 100, IMEI ?? ""),
                GetDBParamString("@ServiceIP", 100, ServiceIP ?? ""),
                GetDBParamString("@ClientType", 50, ClientType ?? ""),
                GetDBParamString("@ClientVersion", 50, ClientVersion ?? ""),
                GetDBParamInt("@Valid", SessionValid),
                GetDBParamInt("@Replaced", SessionReplaced),
            };
            try
            {
                ExecuteNonQuery(sql, dbParameters);
                // On success IsOK is not set and keeps whatever BaseResponse starts with. On
                // failure Msg holds the exception text instead of a key, so callers must check
                // IsOK before treating Msg as a session key.
                response.Msg = sessionKey;
            }
            catch (Exception ex)
            {
                response.IsOK = false;
                response.Msg = ex.Message;
            }
            return response;
        }

        /// <summary>
        /// 注销会话KEY
        /// </summary>
        public static void InvalidateSessionKey(string SessionKey, string CompanyID, string UserID)
        {
            // This sets 0 whatever the current state is, so a replaced (-2) row also becomes 0. If
            // no row matches, nothing changes and no error is raised. Exceptions are not caught
            // here.
            string sql = "UPDATE SDI_Session SET State=@Invalid, ModifyDTM=GETDATE() WHERE SessionKey=@SessionKey AND CompanyID=@CompanyID AND UserID=@UserID";
            IDbDataParameter[] dbParameters = 
            {
                GetDBParamInt("@Invalid", SessionInvalid),
                GetDBParamString("@SessionKey", 50, SessionKey ?? ""),
                GetDBParamString("@CompanyID", 50, CompanyID ?? ""),
                GetDBParamString("@UserID", 50, UserID ?? ""),
            };
            ExecuteNonQuery(sql, dbParameters);
        }

        /// <summary>
        /// 记录客户端登录动作,成功返回"1",否则返回错误信息
        /// </summary>
        public static string InsertLoginAction(string CompanyID, string flag, string UserPassword, string APIKey, string IMEI, string ServiceIP, string ClientType, string ClientVersion)
        {
            string sql = @"
INSERT INTO SDI_LoginAction(LogID, CompanyID, Flag, APIKey, IMEI, ServiceIP, ClientType, ClientVersion, ModifyDTM)
VALUES (@LogID, @CompanyID, @Flag, @APIKey, @IMEI, @ServiceIP, @ClientType, @ClientVersion, GETDATE())";
            IDbDataParameter[] dbParameters = 
            {
                GetDBParamString("@LogID", 50, Guid.NewGuid().ToString("N")),
                GetDBParamString("@CompanyID", 50, CompanyID ?? ""),
                GetDBParamString("@Flag", 50, flag ?? ""),
                GetDBParamString("@APIKey", 200, APIKey ?? ""),
                GetDBParamString("@IMEI", 100, IMEI ?? ""),
                GetDBParamString("@ServiceIP", 100, ServiceIP ?? ""),
                GetDBParamString("@ClientType", 50, ClientType ?? ""),
                GetDBParamString("@ClientVersion", 50, ClientVersion ?? ""),
            };
            try
            {
                ExecuteNonQuery(sql, dbParameters);
                // Callers compare the result with ErrorCodeMenu.Success, because any failure
                // returns the exception message in its place.
                return ErrorCodeMenu.Success;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// 提交意见反馈
        /// </summary>
        public static bool AdviceSubmit(string CompanyID, string UserID, string APIKey, string SessionKey, string IMEI, string ServiceIP, string ClientType, string ClientVersion, string AdviceContent)
        {
            string sql = @"
INSERT INTO SDI_AdviceSubmit(AdviceID, CompanyID, UserID, APIKey, IMEI, ServiceIP, ClientType, ClientVersion, AdviceContent, ModifyDTM)
VALUES (@AdviceID, @CompanyID, @UserID, @APIKey, @IMEI, @ServiceIP, @ClientType, @ClientVersion, @AdviceContent, GETDATE())";
            IDbDataParameter[] dbParameters = 
            {
                GetDBParamString("@AdviceID", 50, Guid.NewGuid().ToString("N")),
                GetDBParamString("@CompanyID", 50, CompanyID ?? ""),
                GetDBParamString("@UserID", 50, UserID ?? ""),
                GetDBParamString("@APIKey", 200, APIKey ?? ""),
                GetDBParamString("@IMEI", 100, IMEI ?? ""),
                GetDBParamString("@ServiceIP", 100, ServiceIP ?? ""),
                GetDBParamString("@ClientType", 50, ClientType ?? ""),
                GetDBParamString("@ClientVersion", 50, ClientVersion ?? ""),
                GetDBParamString("@AdviceContent", 2000, AdviceContent ?? ""),
            };
            // True when the insert affected at least one row. Unlike InsertLoginAction, exceptions
            // propagate to the caller.
            return ExecuteNonQuery(sql, dbParameters) > 0;
        }

        /// <summary>
        /// 获取客户端类型的最新版本信息
        /// </summary>
        public static DataTable GetNewVersionInfo(string ClientType)
        {
            // Picks the newest row by ModifyDTM. When two rows share the newest ModifyDTM, TOP 1
            // may return either one.
            string sql = "SELECT TOP 1 ClientType, ClientVersion, DownloadUrl, UpdateInfo, ModifyDTM FROM SDI_ClientVersion WHERE ClientType=@ClientType ORDER BY ModifyDTM DESC";
            IDbDataParameter[] dbParameters = 
            {
                GetDBParamString("@ClientType", 50, ClientType ?? ""),
            };
            return ExecuteQuery(sql, dbParameters);
        }
    }
}
