/*
 * A flag with a fixed id, description and editability, whose activation state can be bound and,
 * when the flag is editable, changed.
 */
using System;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// A GEM flag.
    /// </summary>
    public class GemFlag: ObservableObject
    {
        private bool _activated;

        public string Id { get; }

        public string Description { get; }

        public bool Editable { get; }

        public GemFlag(string id, string description, bool activated, bool editable)
        {
            this.Id = id;
            this.Description = description;
            this._activated = activated;
            this.Editable = editable;
        }

        public bool Activated { 
            get
            {
                return _activated;
            } 
            // A non-editable flag rejects every assignment, even one equal to the current value,
            // because this check runs before the comparison. The constructor writes the field
            // directly, so it sets the initial state whatever Editable is.
            set
            {
                if (!Editable)
                {
                    throw new Exception("Can't set code because flag is not editable");
                }
                if (value != _activated)
                {
                    _activated = value;
                    RaisePropertyChanged("Activated");
                }
            } 
        }
    }
}
