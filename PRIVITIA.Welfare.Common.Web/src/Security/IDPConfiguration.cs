/*
 * Root of the IDP XML configuration: a Federation element, a global MethodList, and an ActorList
 * whose actors list their own methods by key. After deserialization, MapActorMethod copies the
 * display name, assembly type info, page, security type and refresh setting from the global method
 * with the same key onto each actor's method entry.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    [XmlRoot("IDP")]
    public class IDPConfiguration
    {
        public IDPConfiguration()
        { 
        }

        [XmlElement("Federation")]
        public Federation Federation { get; set; }

        [XmlArrayItem("Method", typeof(Method))]
        [XmlArray("MethodList")]
        public List<Method> MethodList
        {
            get { return _methodList; }
            set { _methodList = value; }
        }

        [XmlArrayItem("Actor", typeof(Actor))]
        [XmlArray("ActorList")]
        public List<Actor> ActorList
        {
            get { return _actorList; }
            set { _actorList = value; }
        }

        /// <summary>
        /// An actor method with no matching global key keeps its own values. Find returns the first
        /// match, so with duplicate global keys the earliest entry wins.
        /// </summary>
        public void MapActorMethod()
        {
            foreach (Actor currentActor in ActorList)
            {
                foreach (Method currentMethod in currentActor.MethodList)
                {
                    Method targetItem = null;
                    // The key is passed through this field because List.Find takes a one-argument
                    // predicate. This makes the method depend on instance state between the
                    // assignment and the Find call.
                    _setMethodKey = currentMethod.MethodKey;
                    targetItem = MethodList.Find(SearchMethod);
                    if (targetItem != null)
                    {
                        currentMethod.DisplayName = targetItem.DisplayName;
                        currentMethod.AssemblyTypeInfo = targetItem.AssemblyTypeInfo;
                        currentMethod.MethodPage = targetItem.MethodPage;
                        currentMethod.MethodSecurityType = targetItem.MethodSecurityType;
                        currentMethod.Refresh = targetItem.Refresh;
                    }
                }
            }
        }

        private bool SearchMethod(Method method)
        {
            if (method.MethodKey == _setMethodKey)
                return true;
            return false;
        }
        #region Members
        List<Actor> _actorList = new List<Actor>();
        List<Method> _methodList = new List<Method>();
        string _setMethodKey = string.Empty;
        #endregion
    }
}
