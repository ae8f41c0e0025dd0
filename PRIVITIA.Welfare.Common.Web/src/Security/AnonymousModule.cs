/*
 * At the start of every request, marks it as anonymous by adding an Actor property and the
 * Role_Anonymous role to per-request collections in HttpContext.Items. Collections that earlier
 * code placed under the same keys are reused.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Configuration;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class AnonymousModule : HttpModuleBase, IHttpModule
    {
        #region IHttpModule Members

        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(this.OnBeginRequest);
        }

        private void OnBeginRequest(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;
            HttpContext context = application.Context;

            // The cast throws if the item holds anything other than a Dictionary<string,string>.
            Dictionary<string,string> userProperties = (Dictionary<string,string>)context.Items["PRIVITIA.Welfare.UserContext.Properties"];
            if (userProperties == null)
            {
                userProperties = new Dictionary<string, string>();
            }

            // Hverken pålogget sesjon eller portal sesjon, og ingen pålogget person.
            userProperties.Add("Actor", "Actor_Anonymous");
            // The preceding Add throws if an Actor entry already exists for this request. Storing
            // the dictionary back matters only when it was just created.
            context.Items["PRIVITIA.Welfare.UserContext.Properties"] = userProperties;

            List<string> roles = new List<string>();
            roles.Add("Role_Anonymous");

            AddRolesToContext(roles, context);
        }

        private void AddRolesToContext( IEnumerable<string> applicationRoles, HttpContext context )
        {
            // An existing role list is extended in place, so roles added earlier in the request
            // are kept. Otherwise a copy of the given roles becomes the list.
            if (context.Items["PRIVITIA.Welfare.UserContext.Roles"] != null)
            {
                List<string> appliedApplicationRoles = (List<string>)context.Items["PRIVITIA.Welfare.UserContext.Roles"];
                appliedApplicationRoles.AddRange(applicationRoles);
            }
            else
            {
                context.Items["PRIVITIA.Welfare.UserContext.Roles"] = new List<string>(applicationRoles);
            }
        }

        #endregion
    }
}
