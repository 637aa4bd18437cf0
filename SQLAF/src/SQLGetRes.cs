/*
 * Looks up localised text by ID. The static SQLGetRes creates one LgcAFResourceInfo when the type
 * is initialised and forwards every GetInfo call to it, and that object wraps a GetLanguageInfo
 * instance created for "SQLInProject".
 */
using LanguageResource.Common;
using LanguageResource.EntityLibrary;

namespace SQLAF
{
    public static class SQLGetRes
    {
        static LgcAFResourceInfo objResource = new LgcAFResourceInfo();
        public static string GetInfo(string infoID)
        {
            return objResource.GetInfo(infoID);
        }
    }
    /// <summary>
    /// 审核业务逻辑
    /// </summary>
    public class LgcAFResourceInfo
    {
        LanguageResource.EntityLibrary.GetLanguageInfo gli;
        public LgcAFResourceInfo()
        {
            gli = GetLanguageInfo.CreateInstance("SQLInProject");
        }
       
        public string GetInfo(string infoID)
        {
            return gli.GetInfoDesc(infoID);//审核结果
        }
    }
}
