/*
 * Routes each exception to the handler configured for its layer. On first use it loads the
 * embedded configuration and builds one handler per ExHandler entry, keyed by Name; after a
 * handler runs, its result string is shown as a web or WinForms message according to the handler's
 * AlertType, and failures are shown or rethrown. The configuration, handler table and error-text
 * lookup are static, so all ExManager instances share them.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Reflection;

using DBACCESS;
using ExManagement.Interface;
using ExManagement.LogHandler;
using ExManagement.MessageHandler;

namespace ExManagement
{
	/// <summary>
	/// 统一异常处理， ProcessExeception 异常处理入口
	/// </summary>
	public class ExManager
	{
		/// <summary>
		/// Static initializers run in textual order, so ConfigCollection must stay above
		/// objErrorInfo, which is built from it.
		/// </summary>
		private static ExManagerConfig ConfigCollection = GetConfig();
		private static Hashtable htbExHandlers = new Hashtable();
		private static bool IsLoadHanlder = false;
		private static ErrorInfo objErrorInfo = new ErrorInfo(ConfigCollection);

		public ExManager()
		{
			// The static flag makes only the first constructed instance build the handler table.
			if (!IsLoadHanlder) this.GetHandlers();
		}

		private static ExManagerConfig GetConfig()
		{
			//从项目xml中读取
			System.Reflection.Assembly curAssembly =  System.Reflection.Assembly.GetExecutingAssembly();
			XmlDocument xmlDoc = new XmlDocument();
			
			Stream xmlStream = null;
			try
			{
				string [] Sources = curAssembly.GetManifestResourceNames();
				foreach( String source in Sources )
				{
					// The loop does not stop on a match, so if both names exist the later one in
					// the list is loaded.
					switch ( source)
					{
						case "ExManagement.ExManagementConfig.Xml":
						case "ExManagementConfig.Xml":
							xmlStream = curAssembly.GetManifestResourceStream(source);
							break;
					}
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
			
			xmlDoc.Load(xmlStream);
			ExSectionHandler section = new ExSectionHandler();
			XmlNode customNode =xmlDoc.SelectSingleNode("//ExManager");
			return section.Create(null,null,customNode) as ExManagerConfig;
		}

		public static string GetErrorInfoByCode(string connString, string strErrorCode)
		{
           return ExManager.objErrorInfo.GetErrorInfoById(connString, strErrorCode);
		}

		/// <summary>
		/// 加载异常管理配置类
		/// </summary>
		private void GetHandlers()
		{
			ExHandlerBase objHandler;
			foreach( ExManagerConfig.ExHandlerConfig handlerConfig in ConfigCollection)
			{
				// Type.GetType needs an assembly-qualified name for types outside this assembly
				// and mscorlib.
				objHandler = System.Activator.CreateInstance(System.Type.GetType(handlerConfig.Type)) as ExHandlerBase;
				objHandler.LoadLogHandler(handlerConfig);
				// Hashtable.Add throws on a repeated Name, so handler names must be unique.
				htbExHandlers.Add(handlerConfig.Name, objHandler);
			}
			IsLoadHanlder = true;
		}

		/// <summary>
		/// 远程调用是异常处理
		/// </summary>
		/// <param name="connString"></param>
		/// <param name="ex"></param>
		/// <param name="errorCode"></param>
		/// <param name="layerName"></param>
		/// <param name="userCode"></param>
		/// <param name="strExtention"></param>
		/// <returns></returns>
        public string ProcessExeception(string connString, System.Exception ex, string errorCode, string layerName, string userCode, bool webFlag, params string[] strExtention)
		{
			return this.ProcessExeception(connString, ex, errorCode, layerName, userCode, webFlag, MessageBoxType.Error, strExtention);
		}

		/// <summary>
		/// 处理异常
		/// </summary>
		/// <param name="ex"></param>
		/// <param name="errorCode"></param>
		/// <param name="layerName"></param>
		/// <param name="userCode"></param>
		/// <returns></returns>
		protected string ProcessExeception(string connString, System.Exception ex, string errorCode, string layerName, string userCode, bool webFlag, MessageBoxType MessageType, params string[] strExtention)
		{
			string handlerReturn = string.Empty;
			// An unknown layer name gives a null handler: nothing is logged or shown and an empty
			// string is returned.
			ExHandlerBase handler = (ExHandlerBase)htbExHandlers[layerName];
			try
			{
				if (handler != null)
				{
					handlerReturn = handler.ProcessExeception(connString, ex, objErrorInfo, userCode, errorCode, webFlag, strExtention);

					//消息处理
					IMessage message = null;
					switch (handler.ExHanlderConfig.AlertType)
					{
						case ExAlertType.WebUI:
							message = new WebMessage();
							break;
						case ExAlertType.WinUI:
							message = new WinFormMessage();
							break;
					}

					if (message!=null)
						message.ShowMessage(handlerReturn, MessageType);
				}
			}
			catch(Exception ee)
			{
				IMessage message = null;
				// handler is non-null here because the try body does nothing without one; a CommEx
				// thrown in Exception return mode arrives here and is shown under WinUI, otherwise
				// rewrapped.
				switch (handler.ExHanlderConfig.AlertType)
				{
					case ExAlertType.WebUI:
						throw new Exception(ee.Message, ee);
					case ExAlertType.WinUI:
						message = new WinFormMessage();
						message.ShowMessage(ee.Message, MessageType);
						break;
					default:
						throw new Exception(ee.Message, ee);
				}
			}

			return handlerReturn;
		}
	}
}
