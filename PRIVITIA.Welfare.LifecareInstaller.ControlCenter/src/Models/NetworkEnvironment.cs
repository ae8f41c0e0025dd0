/*
 * Describes one network environment entry with descriptive strings and a document link, plus five
 * bindable check flags that all start false. Only the five flags raise PropertyChanged, and only
 * when their value changes; the string and Uri properties are plain and notify nothing when set.
 * The constructor clears the flags through their backing fields, so no notification fires during
 * creation.
 */
using System;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// NetworkEnvironment.
    /// </summary>
    public class NetworkEnvironment : ObservableObject
    {
        /// <summary>
        /// NetworkEnvironment id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// NetworkEnvironment name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// NetworkEnvironment role.
        /// </summary>
        public string Role { get; set; }

        /// <summary>
        /// The description of the NetworkEnvironment.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The system the NetworkEnvironment represents.
        /// </summary>
        public string System { get; set; }

        /// <summary>
        /// The meta domain the NetworkEnvironment represents.
        /// </summary>
        public string MetaDomain { get; set; }

        /// <summary>
        /// The NetworkEnvironment key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The uri to the document with which the NetworkEnvironment can be changed.
        /// </summary>
        public Uri Uri { get; set; }

        private bool _paas;
        /// <summary>
        /// CheckPaas, CheckCompute, CheckIntra, CheckPublic and CheckPrivate are independent:
        /// setting one does not clear or change another, so any mix of them can be on at once.
        /// </summary>
        public bool CheckPaas
        {
            get { return _paas; }
            set
            {
                if (_paas != value)
                {
                    _paas = value;
                    RaisePropertyChanged("CheckPaas");
                }
            }
        }

        private bool _compute;
        public bool CheckCompute
        {
            get { return _compute; }
            set
            {
                if (_compute != value)
                {
                    _compute = value;
                    RaisePropertyChanged("CheckCompute");
                }
            }
        }

        private bool _intranet;
        /// <summary>
        /// The name raised is CheckIntra, the property name, so bindings must use that name rather
        /// than anything based on the backing field.
        /// </summary>
        public bool CheckIntra
        {
            get { return _intranet; }
            set
            {
                if (_intranet != value)
                {
                    _intranet = value;
                    RaisePropertyChanged("CheckIntra");
                }
            }
        }

        private bool _public;
        public bool CheckPublic
        {
            get { return _public; }
            set
            {
                if (_public != value)
                {
                    _public = value;
                    RaisePropertyChanged("CheckPublic");
                }
            }
        }

        private bool _private;
        public bool CheckPrivate
        {
            get { return _private; }
            set
            {
                if (_private != value)
                {
                    _private = value;
                    RaisePropertyChanged("CheckPrivate");
                }
            }
        }

        /// <summary>
        /// Writing the fields directly gives the same result as the default for bool, so the flags
        /// begin false either way.
        /// </summary>
        public NetworkEnvironment()
        {
            _paas = false;
            _compute = false;
            _intranet = false;
            _public = false;
            _private = false;
        }
    }
}
