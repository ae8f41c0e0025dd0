/*
 * Observable model of one system-log entry. Each field has a property whose setter stores the
 * value and raises PropertyChanged with the property's name, but only when the value actually
 * changes. Context holds the entry's key/value pairs as SysLogContextItem objects, in a
 * ConcurrentObservableCollection created once in the constructor.
 */
using System;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    public class SysLogItem : ObservableObject
    {
        /// <summary>
        /// Backing fields start as null, 0 or DateTime.MinValue, so a first assignment of null, 0
        /// or MinValue raises no notification.
        /// </summary>
        string _id;
        string _correlationId;
        string _domain;
        DateTime _logTime;
        string _logLevel;
        string _facility;
        string _source;
        string _applicationKey;
        string _host;
        string _message;
        string _contentType;
        string _content;
        int _messageCount;
        string _subDomain;
        string _assemblyName;
        string _activeUser;
        string _activeActor;

        /// <summary>
        /// Context has no setter, so this is the only place the collection is created; callers fill
        /// or clear it instead of replacing it.
        /// </summary>
        public SysLogItem() : base()
        {
            this.Context = new ConcurrentObservableCollection<SysLogContextItem>();
        }

        public string Id
        {
            get { return this._id; }
            set
            {
                if (value != this._id)
                {
                    this._id = value;
                    // The name passed to RaisePropertyChanged is a literal, so renaming a property
                    // also requires changing this string, or bound listeners will not see the
                    // change.
                    RaisePropertyChanged("Id");
                }
            }
        }
        public string CorrelationId
        {
            get { return this._correlationId; }
            set
            {
                if (value != this._correlationId)
                {
                    this._correlationId = value;
                    RaisePropertyChanged("CorrelationId");
                }
            }
        }

        public string Domain
        {
            get { return this._domain; }
            set
            {
                if (value != this._domain)
                {
                    this._domain = value;
                    RaisePropertyChanged("Domain");
                }
            }
        }

        /// <summary>
        /// DateTime equality compares ticks only, so assigning the same instant with a different
        /// Kind neither replaces the stored value nor raises a notification.
        /// </summary>
        public DateTime LogTime
        {
            get { return this._logTime; }
            set
            {
                if (value != this._logTime)
                {
                    this._logTime = value;
                    RaisePropertyChanged("LogTime");
                }
            }
        }

        public string LogLevel
        {
            get { return this._logLevel; }
            set
            {
                if (value != this._logLevel)
                {
                    this._logLevel = value;
                    RaisePropertyChanged("LogLevel");
                }
            }
        }

        public string Facility
        {
            get { return this._facility; }
            set
            {
                if (value != this._facility)
                {
                    this._facility = value;
                    RaisePropertyChanged("Facility");
                }
            }
        }

        public string Source
        {
            get { return this._source; }
            set
            {
                if (value != this._source)
                {
                    this._source = value;
                    RaisePropertyChanged("Source");
                }
            }
        }

        public string ApplicationKey
        {
            get { return this._applicationKey; }
            set
            {
                if (value != this._applicationKey)
                {
                    this._applicationKey = value;
                    RaisePropertyChanged("ApplicationKey");
                }
            }
        }

        public string Host
        {
            get { return this._host; }
            set
            {
                if (value != this._host)
                {
                    this._host = value;
                    RaisePropertyChanged("Host");
                }
            }
        }

        public string Message
        {
            get { return this._message; }
            set
            {
                if (value != this._message)
                {
                    this._message = value;
                    RaisePropertyChanged("Message");
                }
            }
        }

        public string Content
        {
            get { return this._content; }
            set
            {
                if (value != this._content)
                {
                    this._content = value;
                    RaisePropertyChanged("Content");
                }
            }
        }

        public string ContentType
        {
            get { return this._contentType; }
            set
            {
                if (value != this._contentType)
                {
                    this._contentType = value;
                    RaisePropertyChanged("ContentType");
                }
            }
        }

        /// <summary>
        /// Starts at 0, so setting 0 on a new item raises nothing.
        /// </summary>
        public int MessageCount
        {
            get { return this._messageCount; }
            set
            {
                if (value != this._messageCount)
                {
                    this._messageCount = value;
                    RaisePropertyChanged("MessageCount");
                }
            }
        }

        public string ActiveUser
        {
            get { return this._activeUser; }
            set
            {
                if (value != this._activeUser)
                {
                    this._activeUser = value;
                    RaisePropertyChanged("ActiveUser");
                }
            }
        }

        public string ActiveActor
        {
            get { return this._activeActor; }
            set
            {
                if (value != this._activeActor)
                {
                    this._activeActor = value;
                    RaisePropertyChanged("ActiveActor");
                }
            }
        }

        public string AssemblyName
        {
            get { return this._assemblyName; }
            set
            {
                if (value != this._assemblyName)
                {
                    this._assemblyName = value;
                    RaisePropertyChanged("AssemblyName");
                }
            }
        }

        public string SubDomain
        {
            get { return this._subDomain; }
            set
            {
                if (value != this._subDomain)
                {
                    this._subDomain = value;
                    RaisePropertyChanged("SubDomain");
                }
            }
        }

        /// <summary>
        /// Get-only auto-property: the reference is fixed after construction, while the
        /// collection's contents can still change.
        /// </summary>
        public ConcurrentObservableCollection<SysLogContextItem> Context { get; }
    }
}
