namespace ExManagement
{
	/// <summary>
	/// 异常处理后的返回方式
	/// </summary>
	public enum ExReturnMode
	{
		/// <summary>抛出异常</summary>
		Exception,
		/// <summary>返回异常信息</summary>
		ExceptionString,
		/// <summary>返回错误码</summary>
		ErrorCode,
		/// <summary>返回异常信息及异常位置</summary>
		ErrorString
	}

	/// <summary>
	/// 异常提示方式
	/// </summary>
	public enum ExAlertType
	{
		/// <summary>不提示(服务端进程只记录日志)</summary>
		None,
		/// <summary>网页提示</summary>
		WebUI,
		/// <summary>窗体提示</summary>
		WinUI
	}

	/// <summary>
	/// 错误码信息来源
	/// </summary>
	public enum ErrorCodeSource
	{
		/// <summary>数据库表 Sys_ErrorInfo</summary>
		DB,
		/// <summary>Xml文件(ConnectionString 为文件位置)</summary>
		Xml
	}

	/// <summary>
	/// 消息框类型
	/// </summary>
	public enum MessageBoxType
	{
		/// <summary>错误</summary>
		Error
	}

	/// <summary>
	/// 异常处理层，成员名即配置中 ExHandler 的 Name
	/// </summary>
	public enum LayerName
	{
		/// <summary>逻辑层</summary>
		LgcLayer
	}
}
