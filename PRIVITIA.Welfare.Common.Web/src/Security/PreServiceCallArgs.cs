/*
 * Event data carrying service URIs, a person id and an actor. The constructor stores the list
 * reference as given, so the list is shared with the caller.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class PreServiceCallArgs : EventArgs
    {
        public List<Uri> ServiceUris;
        public string PersonId;
        public string Actor;

        public PreServiceCallArgs(List<Uri> serviceUris, string personId, string actor)
        {
            ServiceUris = serviceUris;
            PersonId = personId;
            Actor = actor;
        }
    }
}
