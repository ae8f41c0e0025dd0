using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Services.Protocols;
using System.IO;
using System.Configuration;
using System.Xml;

namespace PRIVITIA.Welfare.Common.Web.Services.Diagnostics
{
	public class Logger : SoapExtension
	{
		#region Fields
		private Stream m_SavedInputStream;
		private Stream m_NewStream;
		private Stream m_OldStream;
		private string m_WebMethodName;
		private string m_WebServiceUrl;
		private const string LOG_FOLDER_PATH_CONFIGURATION_KEY = "WebServiceLogFolderPath";
		private static readonly object s_FileNameLock = new object();
		#endregion Fields

		#region Overridden Methods
		//  We implement this in order to prepare the input/output streams

		public override Stream ChainStream(Stream stream)
		{
			m_OldStream = stream;
			m_NewStream = new MemoryStream();
			return m_NewStream;
		}

		//  The SP.NET runtime uses this property as a way to determine "global" initialization, for SoapExtensions.
		//  It is given the type to the WebService that the SoapExtension is to be installed on.
		//  If the the SoapExtension does not wish to be created for that service, it should return null, and any
		//  additional methods will not be called

		public override object GetInitializer(Type serviceType)
		{
			return null;
		}

		//  This was defined to establish per Web-Method initialization of the soap extension.
		//  The intent is to allow information about the extension and configuration information
		//  for the extension to be established and stored, and then on-demand returned when the
		//  Extension calls the corresponding GetInitializer(LogicalMethodInfo) that has a parameter

		public override object GetInitializer(LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute)
		{
			throw (new Exception("The method or operation is not implemented."));
		}

		//  Called to allow the SoapExtension to initialize its internal state in preparation for processing the web method

		public override void Initialize(object initializer)
		{
		}

		//  Called against a specific SoapMessage at one of 4 stages of the SOAP Request/Response processing.
		//  Called when the message is being processed on the client 
		//  (when the Web Service client makes a call to a Web method on a server). Called when the 
		//  message is being processed on the server (when the Web Service handles a call to a Web method)

		public override void ProcessMessage(SoapMessage message)
		{
			switch (message.Stage)
			{
				case SoapMessageStage.BeforeSerialize:
					m_WebMethodName = message.MethodInfo.Name;
					m_WebServiceUrl = message.Url;
					break;
				case SoapMessageStage.AfterSerialize:
					WriteSoapMessages();
					break;
				case SoapMessageStage.BeforeDeserialize:
					SaveInput();
					break;
				case SoapMessageStage.AfterDeserialize:
					break;
				default:
					throw (new Exception("Invalid stage"));
			}
		}
		#endregion Overridden Methods

		#region Private Methods
		private void SaveInput()
		{
			Copy(m_OldStream, m_NewStream);
			m_NewStream.Position = 0;
			m_SavedInputStream = new MemoryStream();
			Copy(m_NewStream, m_SavedInputStream);
			m_NewStream.Position = m_SavedInputStream.Position = 0;
		}

		private string GetFolderPathToSaveIn(string webServiceUrl)
		{
			string folderPath = ConfigurationManager.AppSettings[LOG_FOLDER_PATH_CONFIGURATION_KEY];
			string serviceName = GetServiceNameWithoutExtension(new Uri(webServiceUrl));
			folderPath = Path.Combine(folderPath, serviceName);

			if (!Directory.Exists(folderPath))
			{
				Directory.CreateDirectory(folderPath);
			}
			return folderPath;
		}

		private string GetServiceNameWithoutExtension(Uri serviceUri)
		{
			//Check for an empty PathAndQuery
			if (serviceUri.PathAndQuery.Length == 0)
			{
				return string.Empty;
			}

			string serviceNameWithExtension = serviceUri.Segments[serviceUri.Segments.Length - 1].TrimEnd('/');
			int extensionIndex = serviceNameWithExtension.LastIndexOf(".asmx");
			return extensionIndex < 0 ? serviceNameWithExtension : serviceNameWithExtension.Remove(extensionIndex);
		}

		private void WriteSoapMessages()
		{
			if (m_SavedInputStream == null)
			{
				//Handling one-way optimizations - we cannot log input messages in this case
				m_NewStream.Position = 0;
				Copy(m_NewStream, m_OldStream);
				return;
			}
			else
			{
				WriteInput();
				WriteOutput();
			}
		}

		private void WriteInput()
		{
			string filePath = GetFolderPathToSaveIn(m_WebServiceUrl);
			filePath += string.Format("\\{0}_Input_{1}.xml", m_WebMethodName, DateTime.Now.ToString("yyyy_MM_d"));
			filePath = GetNewUniqueFileName(filePath);
			m_SavedInputStream.Position = 0;

			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(m_SavedInputStream);
			WriteToFile(doc, filePath);
			m_SavedInputStream.Dispose();
		}

		private void WriteOutput()
		{
			string filePath = GetFolderPathToSaveIn(m_WebServiceUrl);
			filePath += string.Format("\\{0}_Output_{1}.xml", m_WebMethodName, DateTime.Now.ToString("yyyy_MM_d"));
			filePath = GetNewUniqueFileName(filePath);

			m_NewStream.Position = 0;
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(m_NewStream);
			WriteToFile(doc, filePath);

			m_NewStream.Position = 0;
			Copy(m_NewStream, m_OldStream);
		}

		private void WriteToFile(XmlDocument documentToWrite, string filePath)
		{
			using (XmlTextWriter writer = new XmlTextWriter(filePath, Encoding.UTF8))
			{
				writer.Formatting = Formatting.Indented;

				documentToWrite.WriteTo(writer);

				writer.Flush();
			}
		}

		private string GetNewUniqueFileName(string filePath)
		{
			lock (s_FileNameLock)
			{
				string newUniqueFileName = filePath;
				int divider = 1;
				while (File.Exists(newUniqueFileName))
				{
					int dotIndex = newUniqueFileName.LastIndexOf(".");
					if (newUniqueFileName.Contains("__"))
					{
						int startIndex = newUniqueFileName.LastIndexOf("__") + 2;
						int length = dotIndex - startIndex;
						divider = int.Parse(newUniqueFileName.Substring(startIndex, length));
						divider++;
						newUniqueFileName = newUniqueFileName.Remove(startIndex, length);
						newUniqueFileName = newUniqueFileName.Insert(startIndex, divider.ToString());
					}
					else
					{
						newUniqueFileName = newUniqueFileName.Insert(dotIndex, "__" + divider.ToString());
					}
				}
				File.Create(newUniqueFileName).Dispose();
				return newUniqueFileName;
			}
		}

		private void Copy(Stream from, Stream to)
		{
			TextReader reader = new StreamReader(from);
			StreamWriter writer = new StreamWriter(to);
			writer.WriteLine(reader.ReadToEnd());
			writer.Flush();
		}
		#endregion Private Methods
	}
}
