namespace PRIVITIA.Welfare.CustomSolutions.Configuration.Defines
{
    public interface IDefines
    {
        /// <summary>
        /// The name of the Proxy for procapita data
        /// </summary>
        string ProcapitaDataSource { get; }

        /// <summary>
        /// Email
        /// </summary>
        string Email { get; }

        /// <summary>
        /// Email, Generated
        /// </summary>
        string EmailGenName { get; }

        /// <summary>
        /// Email, Work
        /// </summary>
        string EmailWorkName { get; }

        /// <summary>
        /// Careholder One
        /// </summary>
        string CareholderOne { get; }

        /// <summary>
        /// Careholder Two
        /// </summary>
        string CareholderTwo { get; }

        /// <summary>
        /// First Name
        /// </summary>
        string FirstName { get; }

        /// <summary>
        /// Last Name
        /// </summary>
        string LastName { get; }

        /// <summary>
        /// FullName
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// Query key for unit.
        /// </summary>
        string QueryUnit { get; }

        /// <summary>
        /// Query key for domainid.
        /// </summary>
        string QueryDomainId { get; }

        /// <summary>
        /// Query key for student class.
        /// </summary>
        string QueryStudentClass { get; }

        /// <summary>
        /// Query key for student group.
        /// </summary>
        string QueryStudentGroup { get; }

        /// <summary>
        /// Query key for department.
        /// </summary>
        string QueryDepartment { get; }

        /// <summary>
        /// Query key for subject.
        /// </summary>
        string QuerySubject { get; }

        /// <summary>
        /// Query key for course.
        /// </summary>
        string QueryCourse { get; }

        /// <summary>
        /// Query key for search date
        /// </summary>
        string QuerySearchDate { get; }

        /// <summary>
        /// Query key for from date
        /// </summary>
        string QueryFromDate { get; }

        /// <summary>
        /// Query key for to date
        /// </summary>
        string QueryToDate { get; }

        /// <summary>
        /// Query key for option.
        /// </summary>
        string QueryOption { get; }

        /// <summary>
        /// Keyname for domain name of preschoolandafterschool care.
        /// </summary>
        string PreschoolChildcareDomain { get; }

        /// <summary>
        /// Domain name of preschoolandafterschool care.
        /// </summary>
        string PreschoolChildcareDomainName { get; }

        /// <summary>
        /// Value that is used in logging.
        /// </summary>
        string LogSourceName { get; }
    }
}
