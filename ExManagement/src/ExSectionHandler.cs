/*
 * Parses the ExManager XML element into an ExManagerConfig: root attributes set the error-text
 * source, then each ExHandler child becomes a handler entry holding its LogHandler children. Any
 * attribute or element name it does not recognise aborts parsing with a ConfigurationException, so
 * the config XML must match this layout exactly. ExManager.GetConfig calls Create directly with
 * null parent and context.
 */
using System;
using System.Configuration;
using System.Xml;

namespace ExManagement
{
	/// <summary>
	/// Represents a config section within a configuration file.
	/// </summary>
	public class ExSectionHandler : IConfigurationSectionHandler
	{
		public object Create(object parent, object configContext, XmlNode section)
		{
			ExManagerConfig config = new ExManagerConfig();
			
			// parse the attributes
			foreach(XmlAttribute attrib in section.Attributes)
			{
				switch ( attrib.Name )
				{
					case "ErrorCodeSource": // 错误码来源
						// Enum.Parse is case-sensitive here and throws ArgumentException for a
						// value that names no member.
						config.ErrorCodeSource = 
							(ErrorCodeSource)Enum.Parse(typeof(ErrorCodeSource), attrib.Value);
						break;
					case "ConnectionString": // 默认连接字符串
						config.ConnectionString = attrib.Value;
						break;
					case "DataTable":
						config.DataTable = attrib.Value;
						break;
					default:
						throw new ConfigurationException(Resource.GetInfo("ExInfo5"), attrib);
				}
			}

			foreach (XmlNode childNode in section.ChildNodes)
			{
				ExManagerConfig.ExHandlerConfig handlerConfig  = new ExManagerConfig.ExHandlerConfig();
				// Every child node is checked, so an XML comment (node name #comment) inside the
				// section also fails this test.
				if (childNode.Name != "ExHandler")
					throw new ConfigurationException(Resource.GetInfo("ExInfo6"), childNode);

				// Attributes left out keep defaults: null strings and the enums' zero value.
				foreach(XmlAttribute attrib in childNode.Attributes)
				{
					switch(attrib.Name)
					{
						case "Name":
							handlerConfig.Name = attrib.Value;
							break;	
						case "ReturnMode":
							handlerConfig.ReturnMode =
								(ExReturnMode)Enum.Parse(typeof(ExReturnMode), attrib.Value);
							break;
						case "AlertType":
							handlerConfig.AlertType = 
								(ExAlertType)Enum.Parse(typeof(ExAlertType), attrib.Value);
							break;
						case "Type":
							handlerConfig.Type = attrib.Value;
							break;
						default:
							throw new ConfigurationException(Resource.GetInfo("ExInfo5"), attrib);
					}
				}
				// A collection is always created, even with no LogHandler children, so
				// LoadLogHandler can enumerate it without a null check.
				handlerConfig.LogConfigColletion = new ExManagerConfig.LogHandlerConfigCollection();
				foreach(XmlNode logNode in childNode.ChildNodes)
				{
					if (logNode.Name != "LogHandler")
						throw new ConfigurationException(Resource.GetInfo("ExInfo6"), logNode);
					ExManagerConfig.LogHandlerConfig logConfig = new ExManagerConfig.LogHandlerConfig();
					foreach(XmlAttribute attrib in logNode.Attributes)
					{
						switch (attrib.Name)
						{
							case "Type":
								logConfig.Type = attrib.Value;
								break;
							case "ConnectionString":
								logConfig.ConnectionString = attrib.Value;
								break;
							case "DataTable":
								logConfig.DataTable = attrib.Value;
								break;
							default:
								throw new ConfigurationException(Resource.GetInfo("ExInfo5"), attrib);
						}
					}
					handlerConfig.LogConfigColletion.Add(logConfig);
				}
				config.Add(handlerConfig);
			}
			return config;
		}
	}
}
