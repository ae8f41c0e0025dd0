namespace PRIVITIA.Welfare.CustomSolutions.Configuration.Defines
{
    public class DefaultDefines : IDefines
    {
        /// <summary>
        /// The name of the Proxy for procapita data
        /// </summary>
        public string ProcapitaDataSource { get { return "Procapita"; } }

        /// <summary>
        /// Email
        /// </summary>
        public string Email { get { return "Email"; } }
        /// <summary>
        /// Email, Generated
        /// </summary>
        public string EmailGenName { get { return "Generated Email"; } }

        /// <summary>
        /// Email, Work
        /// </summary>
        public string EmailWorkName { get { return "Work Email"; } }

        /// <summary>
        /// First Name
        /// </summary>
        public string FirstName { get { return "FirstName"; } }

        /// <summary>
        /// Last Name
        /// </summary>
        public string LastName { get { return "LastName"; } }

        /// <summary>
        /// FullName
        /// </summary>
        public string FullName { get { return "FullName"; } }

        /// <summary>
        /// Query string key for units.
        /// </summary>
        public string QueryUnit { get { return "Unit"; } }

        /// <summary>
        /// Query string key for domain id.
        /// </summary>
        public string QueryDomainId { get { return "Domain"; } }

        /// <summary>
        /// Query string key for student class.
        /// </summary>
        public string QueryStudentClass { get { return "StudentClass"; } }

        /// <summary>
        /// Query string key for student group.
        /// </summary>
        public string QueryStudentGroup { get { return "StudentGroup"; } }

        /// <summary>
        /// Keyname for domain name of preschoolandafterschool care.
        /// </summary>
        public string PreschoolChildcareDomain { get { return "PreschoolChildcare"; } }

        /// <summary>
        /// Domain name of preschoolandafterschool care.
        /// </summary>
        public string PreschoolChildcareDomainName { get { return "Förskola / Skolbarnomsorg"; } }

        /// <summary>
        /// Query string key for department.
        /// </summary>
        public string QueryDepartment { get { return "Department"; } }

        /// <summary>
        /// Query string key for subject.
        /// </summary>
        public string QuerySubject { get { return "Subject"; } }

        /// <summary>
        /// Query string key for course.
        /// </summary>
        public string QueryCourse { get { return "Course"; } }

        /// <summary>
        /// Query string key for search date.
        /// </summary>
        public string QuerySearchDate { get { return "SearchDate"; } }

        /// <summary>
        /// Query string key for from date.
        /// </summary>
        public string QueryFromDate { get { return "FromDate"; } }

        /// <summary>
        /// Query string key for to date.
        /// </summary>
        public string QueryToDate { get { return "ToDate"; } }

        /// <summary>
        /// Query string key for option.
        /// </summary>
        public string QueryOption { get { return "Option"; } }

        /// <summary>
        /// SourceName that is used for logging.
        /// </summary>
        public string LogSourceName { get { return "IMS Enterprise Services"; } }

        /// <summary>
        ///  Careholder One Id.
        /// </summary>
        public string CareholderOne { get { return "CareholderOne"; } }

        /// <summary>
        ///  Careholder Two Id.
        /// </summary>
        public string CareholderTwo { get { return "CareholderTwo"; } }
    }
}
