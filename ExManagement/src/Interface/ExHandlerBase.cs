/*
 * Base for exception handlers: LoadLogHandler stores the handler's configuration and instantiates
 * its log handlers, and subclasses implement ProcessExeception using both. LoadLogHandler must run
 * first, since subclasses read exHandlerConfig and lstLogHandler.
 */
using System;
using System.Collections.Generic;

namespace ExManagement.Interface
{
	/// <summary>
	/// 异常处理接口类，负责处理异常
	/// </summary>
	public abstract class ExHandlerBase 
	{
		protected IList<Object> lstLogHandler	= new List<Object>();
		protected ExManagerConfig.ExHandlerConfig exHandlerConfig;
	 
		public void LoadLogHandler(ExManagerConfig.ExHandlerConfig config)
		{
			this.exHandlerConfig = config;
			foreach(ExManagerConfig.LogHandlerConfig hanlderConfig in config.LogConfigColletion)
			{
				// Type.GetType returns null for an unresolvable name, making CreateInstance throw;
				// calling LoadLogHandler twice appends a second set of handlers.
				Object objHanlder = System.Activator.CreateInstance(System.Type.GetType(hanlderConfig.Type));
				this.lstLogHandler.Add(objHanlder);
			}
		}
				
		/// <summary>
		/// 处理异常, webFlag标示处理异常是web方式或者非web方式
		/// </summary>
		/// <param name="connString"></param>
		/// <param name="ex"></param>
		/// <param name="strErrorCode"></param>
		/// <param name="webFlag"></param>
		/// <param name="strExtention"></param>
		/// <returns></returns>
		public abstract string ProcessExeception(string connString, Exception ex, ErrorInfo objErrorInfo, string strUserId, string strErrorCode, bool webFlag,params string[] strExtention);

		public ExManagerConfig.ExHandlerConfig ExHanlderConfig
		{
			get
			{
				return this.exHandlerConfig;
			}
		}
	}
}
