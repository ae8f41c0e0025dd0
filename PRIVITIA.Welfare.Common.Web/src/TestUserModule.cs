/*
 * Stands in for a real sign-in during testing. At the start of each request it puts a fake user's
 * authentication type, property dictionary, actor and person id into HttpContext.Items, then
 * merges the configured roles and writes a domain cookie. Each value is read from an appSettings
 * key, with a built-in default when the key is missing or empty. Actor is the exception: it must
 * be one of four known names. The properties re-read config on every access, so TimeCreated can
 * differ between reads.
 */
using System;
using System.Configuration;
using System.Web;
using PRIVITIA.Welfare.Common.Web.Security;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Web
{
   
    public class TestUserModule: HttpModuleBase, IHttpModule
    {
        private string PersonId
        {
            get
            {
                string  personId = ConfigurationManager.AppSettings["PersonId"];

                if (string.IsNullOrEmpty(personId))
                {
                    personId = "191212121212";
                }

                return personId;
            }
        }

        private string DomainId
        {
            get
            {
                string domainId = ConfigurationManager.AppSettings["Domain"];

                if (string.IsNullOrEmpty(domainId))
                {
                    domainId = "*";
                }

                return domainId;
            }
        }

        /// <summary>
        /// Only the four listed names pass through. A missing or empty setting falls back to
        /// Actor_Professional, and any other value throws during the request whenever this is read.
        /// </summary>
        private string Actor
        {
            get
            {
                string actor =  ConfigurationManager.AppSettings["Actor"];

                switch(actor )
                {
                    case "Actor_Professional":
                        return "Actor_Professional";
                        
                    case "Actor_Client":
                        return "Actor_Client";

                    case "Actor_Relative":
                        return "Actor_Relative";

                    case "Actor_Operational":
                        return "Actor_Operational";
                }

                if(string.IsNullOrEmpty(actor))
                {
                    return "Actor_Professional";
                }

               throw new Exception(actor + " is misspelled in local.config!");
            }
        }

        private string FirstName
        {
            get
            {
                string firstName = ConfigurationManager.AppSettings["FirstName"];

                if (string.IsNullOrEmpty(firstName))
                {
                    firstName = "Clint";
                }

                return firstName;
            }
        }

        private string LastName
        {
            get
            {
                string lastName = ConfigurationManager.AppSettings["LastName"];

                if (string.IsNullOrEmpty(lastName))
                {
                    lastName = "Eastwood";
                }

                return lastName;
            }
        }

        /// <summary>
        /// Local time in the sortable "s" pattern, yyyy-MM-ddTHH:mm:ss, with no offset.
        /// </summary>
        private string TimeCreated
        {
            get
            {
                return DateTime.Now.ToString("s");
            }
        }

        private string MetaServiceUri
        {
            get
            {
                string metaServiceUri = ConfigurationManager.AppSettings["MetaServiceUri"];

                if (string.IsNullOrEmpty(metaServiceUri))
                {
                    return null;
                }

                return metaServiceUri;
            }
        }

        #region IHttpModule Members

        public void Dispose()
        {
        }

      
        /// <summary>
        /// Only BeginRequest is hooked, and nothing is undone afterwards because Items lives only
        /// for the one request.
        /// </summary>
        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(OnBeginRequest);
        }

        #endregion

        private void OnBeginRequest(Object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;
         
            // Items.Add throws if the key is already present, so these entries require that
            // nothing earlier in the request set them. Roles, by contrast, are merged.
            GetAuthenticationType(context);
            GetUserProperties(context);
            context.Items.Add("PRIVITIA.Welfare.UserContext.Actor", this.Actor);
            context.Items.Add("PRIVITIA.Welfare.UserContext.PersonId", this.PersonId);
           
            GetRoles(context);
            GetDomain(context);
        }

        private void GetAuthenticationType(HttpContext context)
        {
            context.Items.Add("PRIVITIA.Welfare.UserContext.AuthenticationType", "TestAuthentication");
        }

        private void GetDomain(HttpContext context)
        {
            // The response's Cookies indexer creates the cookie when it is absent. With no Domain
            // setting the value is "*".
            context.Response.Cookies["metadomain"].Value = DomainId;
        }

        private void GetRoles(HttpContext context)
        {
            // Get the Roles 
            // If there is not more then Role then set it to RoleBountyHunter
            List<string> appRoles = new List<string>();

            // Every appSettings key whose name starts with "Role" (case-sensitive) contributes its
            // value. For example, Role1=Role_Admin and Role2=Role_Client give those two roles, in
            // config order.
            for (int i = 0; i < System.Configuration.ConfigurationManager.AppSettings.AllKeys.Length; i++)
            {
                if (System.Configuration.ConfigurationManager.AppSettings.AllKeys[i].StartsWith("Role"))
                {
                    // Indexing the collection by position returns the value for the same key as
                    // AllKeys[i].
                    appRoles.Add(ConfigurationManager.AppSettings[i]);
                }
            }

            // The fallback applies only when no Role key exists at all; a Role key with an empty
            // value still counts.
            if (appRoles.Count == 0)
            {
                appRoles.Add("Role_BountyHunter");        
            }

            this.AddRolesToContext(appRoles, context);
        }


        private void GetUserProperties(HttpContext context)
        {
            // PersonId is stored under both UserId and PersonId, so both names carry the same
            // value.
            Dictionary<string, string> userProps = new Dictionary<string, string>();
           
            userProps.Add("UserId", this.PersonId);

            // Get first and lastname from config, if they not exist we set them to Clint Eastwood

            userProps.Add("FirstName", this.FirstName); 
            userProps.Add("LastName", this.LastName);

            userProps.Add("PersonId", this.PersonId);
            userProps.Add("Actor", this.Actor);
            userProps.Add("TimeCreated", TimeCreated);
            context.Items.Add("PRIVITIA.Welfare.UserContext.Properties", userProps);
        }

        /// <summary>
        /// Roles already in Items are kept and these are appended, with no removal of duplicates.
        /// Otherwise a copy is stored, so later changes to applicationRoles don't affect it.
        /// </summary>
        private void AddRolesToContext(List<string> applicationRoles, HttpContext context)
        {
            if (context.Items["PRIVITIA.Welfare.UserContext.Roles"] != null)
            {
                List<string> contextRoles = (List<string>)context.Items["PRIVITIA.Welfare.UserContext.Roles"];

                contextRoles.AddRange(applicationRoles);
            }
            else
            {
                context.Items["PRIVITIA.Welfare.UserContext.Roles"] = new List<string>(applicationRoles);
            }
        }
    }
}
