namespace ExManagement
{
	/// <summary>
	/// 异常管理的提示信息，从嵌入资源 ExResource 中读取
	/// </summary>
	internal static class Resource
	{
		public static string GetInfo(string infoID)
		{
			return ExResource.ResourceManager.GetString(infoID, ExResource.Culture);
		}
	}
}
