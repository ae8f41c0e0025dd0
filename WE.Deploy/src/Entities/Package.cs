/*
 * XML object model of a package manifest rooted at Package: contacts, culture-tagged descriptions,
 * script settings, applications with variables, and extra file dependencies. Each type holding
 * lists creates them empty in its constructor, so lists absent from the XML stay empty rather than
 * null. Name and RawXml are ignored by the serializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WE.Deploy.Entities
{
    [XmlRoot("Package")]
    public class Package
    {
        [XmlIgnore]
        public string Name { get; set; }

        /// <summary>
        /// An absent element leaves this at 0.
        /// </summary>
        public int PackageFormat { get; set; }

        /// <summary>
        /// XmlArray without a name wraps the items in an element named after the property, here
        /// Contacts, with one Contact per item.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("Contact")]
        public List<PackageContact> Contacts { get; set; }

        [XmlArray]
        [XmlArrayItem("Description")]
        public List<PackageDescription> Descriptions { get; set; }

        public bool Versioned { get; set; }

        public string MetaScript { get; set; }
        public string PowerShellScript { get; set; }
        
        [XmlArray]
        [XmlArrayItem("Application")]
        public List<PackageApplication> Applications { get; set; }
        
        [XmlArray]
        [XmlArrayItem("AdditionalDependency")]
        public List<PackageAdditionalDependency> AdditionalDependencies { get; set; }

        [XmlIgnore]
        public string RawXml { get; set; }

        public Package()
        {
            Contacts = new List<PackageContact>();
            Descriptions = new List<PackageDescription>();
            Applications = new List<PackageApplication>();
            AdditionalDependencies = new List<PackageAdditionalDependency>();
        }
    }

    public class PackageAdditionalDependency
    {
        public string File { get; set; }
        
        [XmlArray]
        [XmlArrayItem("Dependency")]
        public List<PackageDependency> Dependencies { get; set; }

        public PackageAdditionalDependency()
        {
            Dependencies = new List<PackageDependency>();
        }
    }

    /// <summary>
    /// The root name applies only when an Application is serialized on its own; inside Package the
    /// item name governs.
    /// </summary>
    [XmlRoot("Application")]
    public class PackageApplication
    {
        public string File { get; set; }

        public string SourcePath { get; set; }
        
        [XmlArray]
        [XmlArrayItem("Variable")]
        public List<PackageVariable> Variables { get; set; }

        public PackageApplication()
        {
            Variables = new List<PackageVariable>();
        }
    }

    [XmlRoot("Contact")]
    public class PackageContact
    {
        public string Name { get; set; }

        public string Email { get; set; }
    }

    /// <summary>
    /// Pairs a dependant name with the files listed under it.
    /// </summary>
    public class PackageDependency
    {
        public string Dependant { get; set; }

        [XmlArray]
        [XmlArrayItem("File")]
        public List<string> Files { get; set; }

        public PackageDependency()
        {
            Files = new List<string>();
        }
    }

    [XmlRoot("Description")]
    public class PackageDescription
    {
        /// <summary>
        /// The element's text becomes Description and its Culture attribute becomes Culture.
        /// </summary>
        [XmlText]
        public string Description { get; set; }

        [XmlAttribute("Culture")]
        public string Culture { get; set; }
    }
}
