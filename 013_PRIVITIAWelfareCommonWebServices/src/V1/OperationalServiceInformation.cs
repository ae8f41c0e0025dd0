/*
 * What OperationalService reports about the host it runs on and the application it serves, and
 * the dictionary type its data contracts use (a Dictionary that XmlSerializer can write as
 * <item><key/><value/></item> elements).
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.Web.Services.V1
{
    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService")]
    public class HostInformation
    {
        public HostInformation()
        {
            MachineName = Environment.MachineName;
            OSVersion = Environment.OSVersion.ToString();
            ProcessorCount = Environment.ProcessorCount;
            Is64BitProcess = Environment.Is64BitProcess;
            ClrVersion = Environment.Version.ToString();
        }

        [DataMember]
        public string MachineName { get; set; }

        [DataMember]
        public string OSVersion { get; set; }

        [DataMember]
        public int ProcessorCount { get; set; }

        [DataMember]
        public bool Is64BitProcess { get; set; }

        [DataMember]
        public string ClrVersion { get; set; }
    }

    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService")]
    public class ApplicationInformation
    {
        public ApplicationInformation()
        {
            AppSettings = new List<AppSetting>();
        }

        [DataMember]
        public List<AppSetting> AppSettings { get; set; }
    }

    [Serializable]
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public SerializableDictionary()
        {
        }

        protected SerializableDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            var isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (isEmpty)
            {
                return;
            }

            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                var value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                this[key] = value;
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            foreach (var pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
