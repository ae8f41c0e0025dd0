/*
 * Event data for loading application roles. ApplicationRoles is stored by reference, so roles a
 * handler adds to it are visible in the caller's list.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class LoadApplicationRolesArgs : EventArgs
    {
        public string PersonId;
        public string Actor;
        public List<string> ApplicationRoles;
        
        public LoadApplicationRolesArgs(string personId, string actor, List<string> applicationRoles)
        {
            PersonId = personId;
            Actor = actor;
            ApplicationRoles = applicationRoles;
        }
    }
}
