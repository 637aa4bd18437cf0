using System.Web;

namespace BrivoVio
{
	/// <summary>
	/// Resource 的摘要说明。
	/// </summary>
	public static class Resource
	{
		private  static Service_ResourceInfo objResource = new Service_ResourceInfo();

		/// <summary>
		/// This is a shared mutable default. Changing it affects every later GetInfo call that does
		/// not pass a language.
		/// </summary>
		public static string SystemLanguage = "CN";
		
		/// <summary>
		/// 获取请求的信息内容 系统语言
		/// </summary>
		/// <param name="infoID">信息标识</param>
		/// <returns>相对应的信息内容</returns>
		public static string GetInfo(string infoID)
		{
			return GetInfo(SystemLanguage,infoID);
		}

		/// <summary>
		/// 获取请求的信息内容 指定语言
		/// </summary>
		/// <param name="language">语言：CN,TW,EN</param>
		/// <param name="infoID">信息标识</param>
		/// <returns>相对应的信息内容</returns>
		public static string GetInfo(string language,string infoID)
		{
			// The language is switched on a global, and the lookup reads it. The global is then
			// set back to "CN", not to its previous value. Calls made at the same time can see
			// each other's language.
			LanguageResource.Common.Global.SystemLanguage = language;
			string resultString = objResource.GetInfo(infoID);
			LanguageResource.Common.Global.SystemLanguage = "CN";
			return resultString;
		}
	}

	/// <summary>
	/// 资源信息访问类
	/// </summary>
	public class Service_ResourceInfo
	{
		private LanguageResource.EntityLibrary.GetLanguageInfo gli;

		public Service_ResourceInfo()
		{
			gli =LanguageResource.EntityLibrary.GetLanguageInfo.CreateInstance("Service_DataInterface");
		}

		/// <summary>
		/// 获取信息内容
		/// </summary>
		/// <param name="infoID">信息标识</param>
		/// <returns>信息内容</returns>
		public string GetInfo(string infoID)
		{
			string rInfo = gli.GetInfoDesc(infoID);
			// A missing entry gives an empty string, never null. Callers can concatenate the
			// result without a check.
			if(string.IsNullOrEmpty(rInfo)) rInfo = "";
			return rInfo;
		}
	}
}
