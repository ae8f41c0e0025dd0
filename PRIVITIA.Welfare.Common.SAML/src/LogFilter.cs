/*
 * Defines a serializable filter made of two lists of id entries, PersonList and DomainList, each
 * starting empty. In each list the array element and the item element share the same name, so the
 * XML nests, for example, PersonList elements inside a PersonList element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.SAML
{
    public class LogFilter
    {
        [XmlArray("PersonList")]
        [XmlArrayItem("PersonList", typeof(PersonList))]
        [MetaList(typeof(PersonList))]
        public List<PersonList> PersonList { get; set; } = new List<PersonList>();

        [XmlArray("DomainList")]
        [XmlArrayItem("DomainList", typeof(DomainList))]
        [MetaList(typeof(DomainList))]
        public List<DomainList> DomainList { get; set; } = new List<DomainList>();
    }

    public class PersonList
    {
        public string Id { get; set; }
    }

    public class DomainList
    {
        public string Id { get; set; }
    }
}
