/*
 * Defines the shape of the ticket service customer list that XML serialization reads and writes.
 * TicketServiceModuleConfiguration wraps a list of TicketCustomer entries. Each entry is a plain
 * record of a customer name, an authentication address, a resolver address and a system value. No
 * property checks or changes what it stores.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class TicketServiceModuleConfiguration
    {
        /// <summary>
        /// Stays null until the setter runs, so code that reads CustomerList should expect null
        /// when nothing has been assigned.
        /// </summary>
        private List<TicketCustomer> m_customerList;

        /// <summary>
        /// The attributes name the wrapping element TicketCustomerList and each child element
        /// TicketCustomer. The XML must use those names for entries to load.
        /// </summary>
        [XmlArray("TicketCustomerList")]
        [XmlArrayItem("TicketCustomer", typeof(TicketCustomer))]
        public List<TicketCustomer> CustomerList
        {
            get
            {
                return m_customerList;
            }
            set
            {
                m_customerList = value;
            }
        }
    }

    /// <summary>
    /// No member carries an XML attribute, so each public property maps to a child element named
    /// after the property.
    /// </summary>
    public class TicketCustomer
    {
        /// <summary>
        /// Member holding value for Customer property.
        /// </summary>
        private String m_customerName;

        /// <summary>
        /// Gets or sets the Customer.
        /// </summary>
        public String CustomerName
        {
            get
            {
                return this.m_customerName;
            }
            set
            {
                m_customerName = value;
            }
        }

        /// <summary>
        /// Member holding value for AuthenticationAddress property.
        /// </summary>
        private String m_authenticationAddress;

        /// <summary>
        /// Gets or sets the AuthenticationAddress.
        /// </summary>
        public String AuthenticationAddress
        {
            get
            {
                return this.m_authenticationAddress;
            }
            set
            {
                m_authenticationAddress = value;
            }
        }

        /// <summary>
        /// Member holding value for ResolverAddress property.
        /// </summary>
        private String m_resolverAddress;

        /// <summary>
        /// Gets or sets the ResolverAddress.
        /// </summary>
        public String ResolverAddress
        {
            get
            {
                return this.m_resolverAddress;
            }
            set
            {
                m_resolverAddress = value;
            }
        }

        private String m_system;

        /// <summary>
        /// Inside this class the simple name System resolves to this property, not to the
        /// namespace. Namespace types used here must be written without that prefix or qualified
        /// with global::.
        /// </summary>
        public String System
        {
            get
            {
                return m_system;
            }
            set
            {
                m_system = value;
            }
        }
    }
}
