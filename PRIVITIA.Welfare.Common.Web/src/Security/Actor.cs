/*
 * Holds one actor entry read from XML: a key, a display name, visibility flags and the methods
 * allowed for that actor, written as a MethodList element of Method items.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class Actor
    {
        [XmlArrayItem("Method", typeof(Method))]
        [XmlArray("MethodList")]
        public List<Method> MethodList
        {
            get { return _methodList; }
            set { _methodList = value; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        public string ActorKey
        {
            get { return _actorKey; }
            set { _actorKey = value; }
        }
        public bool Visible { get; set; }

        public bool ShowInUnTrustedZone { get; set; }

        #region Members
        string _actorKey = string.Empty;
        string _displayName = string.Empty;
        /// <summary>
        /// Starts as an empty list, so an actor read without a MethodList can still be looped over
        /// by IDPConfiguration.MapActorMethod.
        /// </summary>
        List<Method> _methodList = new List<Method>();
        #endregion
    }
}
