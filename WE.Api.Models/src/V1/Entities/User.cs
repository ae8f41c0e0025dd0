namespace WE.Api.Models.V1.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    using WE.Api.Models.Utilities;

    /// <summary>
    /// A domain user object.
    /// </summary>
    [DataContract(Namespace = Constants.Api.Namespace)]
    public class User
    {
        /// <summary>
        /// The first name of the user.
        /// </summary>
        private string _firstName;

        /// <summary>
        /// The full name of the user.
        /// </summary>
        private string _fullName;

        /// <summary>
        /// The last name of the user.
        /// </summary>
        private string _lastName;

        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        [DataMember]
        [MaxLength(10)]
        [Required]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the person identifier.
        /// </summary>
        [DataMember]
        public string PersonId { get; set; }

        /// <summary>
        /// Gets or sets the health service community identifier.
        /// </summary>
        [DataMember]
        public string HsaId { get; set; }

        /// <summary>
        /// Gets or sets the user name (UPN or similar).
        /// </summary>
        [DataMember]
        public string NetworkUserId { get; set; }

        /// <summary>
        /// Gets or sets the VRK identifier.
        /// </summary>
        [DataMember]
        public string VrkId { get; set; }

        /// <summary>
        /// Gets or sets the first name of the user.
        /// </summary>
        [DataMember]
        public string FirstName
        {
            get
            {
                if (!string.IsNullOrEmpty(this._firstName))
                    return this._firstName;
                return NameUtility.GetFirstName(this._fullName);
            }
            set
            {
                this._firstName = value;
            }
        }

        /// <summary>
        /// Gets or sets the last name of the user.
        /// </summary>
        [DataMember]
        public string LastName
        {
            get
            {
                if (!string.IsNullOrEmpty(this._lastName))
                    return this._lastName;
                return NameUtility.GetLastName(this._fullName);
            }
            set
            {
                this._lastName = value;
            }
        }

        /// <summary>
        /// Gets or sets the full name of the user.
        /// </summary>
        [DataMember]
        public string FullName
        {
            get
            {
                if (!string.IsNullOrEmpty(this._fullName))
                    return this._fullName;
                return NameUtility.ToFullName(this._firstName, this._lastName);
            }
            set
            {
                this._fullName = value;
            }
        }

        /// <summary>
        /// Gets or sets the user's description.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the datetime at which this account entity becomes valid. Null value indicates that the validity period has no start time and is valid since the beginning of time.
        /// </summary>
        [DataMember]
        public DateTime? ValidFrom { get; set; }

        /// <summary>
        /// Gets or sets the datetime at which this account entity is no longer valid. Null value indicates that the expiry time is not set and the validity period has no end i.e. valid to the end of time.
        /// </summary>
        [DataMember]
        public DateTime? ValidTo { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the account is disabled.
        /// </summary>
        [DataMember]
        public bool Disabled { get; set; }

        /// <summary>
        /// Logon types available for the account.
        /// </summary>
        [DataMember]
        public IEnumerable<LogonType> LogonTypes { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        [DataMember]
        public string Password { get; set; }
    }
}
