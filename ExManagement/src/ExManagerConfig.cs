/*
 * Holds the parsed exception configuration: a typed list of ExHandlerConfig entries plus the
 * settings ErrorInfo uses to find error texts. Each entry carries its own
 * LogHandlerConfigCollection, and both collections reject any item whose runtime type is not
 * exactly the expected nested class. ExManager enumerates the entries to build its handlers.
 */
using System;
using System.Collections;

namespace ExManagement
{
	public class ExManagerConfig:CollectionBase
	{
		private string connectionString;
		private string dataTable;
		private ErrorCodeSource errorCodeSource;

		public int Add(ExHandlerConfig value)
		{
			return(List.Add(value));
		}
		public bool Contains(ExHandlerConfig value)
		{
			return(List.Contains(value));
		}
		public int IndexOf(ExHandlerConfig value)
		{
			return(List.IndexOf(value));
		}
		public void Insert(int index, ExHandlerConfig value)
		{
			List.Insert(index,value);
		}
		/// <summary>
		/// CollectionBase calls these hooks on insert, remove, set and validate; each compares the
		/// exact runtime type with the nested class found by name, so even a subclass of
		/// ExHandlerConfig is refused with ExInfo2.
		/// </summary>
		protected override void OnInsert(int index, Object value)
		{
			if (value.GetType() != System.Type.GetType("ExManagement.ExManagerConfig+ExHandlerConfig"))
				throw new ArgumentException(Resource.GetInfo("ExInfo2"), "value");
		}
		protected override void OnRemove(int index, Object value)
		{
			if (value.GetType() != System.Type.GetType("ExManagement.ExManagerConfig+ExHandlerConfig"))
				throw new ArgumentException(Resource.GetInfo("ExInfo2"), "value");
		}
		protected override void OnSet(int index, Object oldValue, Object newValue)
		{
			if (newValue.GetType() != System.Type.GetType("ExManagement.ExManagerConfig+ExHandlerConfig"))
				throw new ArgumentException(Resource.GetInfo("ExInfo2"), "newValue");
		}
		protected override void OnValidate(Object value)
		{
			if (value.GetType() != System.Type.GetType("ExManagement.ExManagerConfig+ExHandlerConfig"))
				throw new ArgumentException(Resource.GetInfo("ExInfo2"));
		}

		public void Remove(ExHandlerConfig value)
		{
			List.Remove(value);
		}
		
		/// <summary>
		/// The as cast yields a real entry for any stored item, since the hooks admit only
		/// ExHandlerConfig.
		/// </summary>
		public ExHandlerConfig this[int index]
		{
			get
			{
				return (List[index] as ExManagerConfig.ExHandlerConfig);
			}
		}

		/// <summary>
		/// Linear search returning the first entry with this Name, or null if none matches.
		/// </summary>
		public ExHandlerConfig this[string strHandlerName]
		{
			get
			{
				foreach(ExHandlerConfig hanlderConfig in this.List)
				{
					if (hanlderConfig.Name == strHandlerName) return hanlderConfig;
				}

				return null;
			}
		}

		/// <summary>
		/// ErrorInfo reads this only in XML mode, loading the error-text XML from it as the
		/// document's location.
		/// </summary>
		public string ConnectionString
		{
			get{return this.connectionString;}
			set{this.connectionString = value;}
		}
		public string DataTable
		{
			get{return this.dataTable;}
			set{this.dataTable = value;}
		}
		/// <summary>
		/// DB makes ErrorInfo read Sys_ErrorInfo through the caller's connection; any other value
		/// uses the XML file.
		/// </summary>
		public ErrorCodeSource ErrorCodeSource 
		{
			get{return errorCodeSource;}
			set{errorCodeSource = value;}
		}

		public class ExHandlerConfig
		{
			private string name;
			private string type;
			private ExReturnMode returnMode;
			private ExAlertType alertType;
			private LogHandlerConfigCollection logHandlerConfigCollection;

			/// <summary>
			/// ExManager shows results through WebMessage or WinFormMessage from this; other values
			/// show nothing.
			/// </summary>
			public ExAlertType AlertType 
			{
				get{return alertType;}
				set{alertType = value;}
			}
						 
			public LogHandlerConfigCollection LogConfigColletion
			{
				get{return this.logHandlerConfigCollection;}
				set{this.logHandlerConfigCollection= value;}
			}
			 
			/// <summary>
			/// Keys ExManager's handler table, so callers' layer names must match it, and is passed
			/// to log handlers as the layer name written to the log.
			/// </summary>
			public string Name
			{
			 	 get{return this.name;}
				 set{this.name = value;}
			}

			/// <summary>
			/// DefaultExHandler switches on this to throw, or to return the message, the error
			/// code, or the message with its stack trace.
			/// </summary>
			public ExReturnMode ReturnMode
			{
			 	 get{return this.returnMode;}
				 set{this.returnMode = value;}
			}
			
			/// <summary>
			/// Type name passed to Type.GetType and Activator.CreateInstance; the created object
			/// must derive from ExHandlerBase.
			/// </summary>
			public string Type
			{
			 	 get{return this.type;}
				 set{this.type = value;}
			}
		}

		/// <summary>
		/// Type names the class LoadLogHandler instantiates; DefaultExHandler later calls that
		/// object as an IExLogHandler.
		/// </summary>
		public class LogHandlerConfig
		{
			private string connectionString;
			private string dataTable;
			private string type;

			public string ConnectionString
			{
				get{return this.connectionString;}
				set{this.connectionString = value;}
			}
			public string DataTable
			{
				get{return this.dataTable;}
				set{this.dataTable = value;}
			}
			public string Type
			{
				get{return this.type;}
				set{this.type = value;}
			}
		}
		
		
		public class LogHandlerConfigCollection:CollectionBase
		{
			public int Add(LogHandlerConfig value)
			{
				return(List.Add(value));
			}
			public bool Contains(LogHandlerConfig value)
			{
				return(List.Contains(value));
			}
			public int IndexOf(LogHandlerConfig value)
			{
				return(List.IndexOf(value));
			}
			public void Insert(int index, LogHandlerConfig value)
			{
				List.Insert(index,value);
			}
			protected override void OnInsert(int index, Object value)
			{
				if (value.GetType() != System.Type.GetType("ExManagement.ExManagerConfig+LogHandlerConfig"))
					throw new ArgumentException(Resource.GetInfo("ExInfo1"), "value");
			}
			protected override void OnRemove(int index, Object value)
			{
				if (value.GetType() != System.Type.GetType("ExManagement.ExManagerConfig+LogHandlerConfig"))
					throw new ArgumentException(Resource.GetInfo("ExInfo1"), "value");
			}
			protected override void OnSet(int index, Object oldValue, Object newValue)
			{
				if (newValue.GetType() != System.Type.GetType("ExManagement.ExManagerConfig+LogHandlerConfig"))
					throw new ArgumentException(Resource.GetInfo("ExInfo1"), "newValue");
			}
			protected override void OnValidate(Object value)
			{
				if (value.GetType() != System.Type.GetType("ExManagement.ExManagerConfig+LogHandlerConfig"))
					throw new ArgumentException(Resource.GetInfo("ExInfo1"));
			}
			public void Remove(LogHandlerConfig value)
			{
				List.Remove(value);
			}
			public LogHandlerConfig this[int index]
			{
				get
				{
					return(List[index] as LogHandlerConfig);
				}
			}
		}
	}
}
