using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Configuration;
using System.Xml;
using System.Text;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class MockUserModule : HttpModuleBase, IHttpModule
    {
        #region Constructor
        public void Dispose()
        {
        }

        public void Init(System.Web.HttpApplication context)
        {
            // BeginRequest comes before session state is available, so the persona is cached under
            // SessionId rather than stored in Session.
            context.BeginRequest += new EventHandler(OnBeginRequest);
        }

        #endregion

        #region Event Handlers

        private void OnBeginRequest(Object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;

            // The test is case-sensitive, so "/Page.ASPX", images, scripts and .asmx calls all
            // take the anonymous branch.
            if (context.Request.Url.LocalPath.EndsWith(".aspx"))
            {
                string mockPersonId;
                // A cached ID wins, so a later mockpersonid value does not switch persona while
                // the entry exists.
                if (!TryGetCacheValue<string>(SessionId + "MockPersonId", out mockPersonId))
                {
                    if (!string.IsNullOrEmpty(context.Request.QueryString["mockpersonid"]))
                    {
                        mockPersonId = context.Request.QueryString["mockpersonid"];
                        AddToInfinityCache(SessionId + "MockPersonId", mockPersonId);
                    }
                    else
                    {
                        // The picker ends the response, so UpdateCurrentContext is normally not
                        // reached for this request.
                        DisplayPersonaList(context);
                    }
                }
                
                // If the ID matches no persona, no user-context Items are added at all.
                UpdateCurrentContext(context, mockPersonId);
            }
            else
            {
                AddAnonymousUser(context);
            }
        }

		#endregion

		#region Methods

        private void AddAnonymousUser(HttpContext context)
        {
            // Items.Add throws ArgumentException on an existing key, so only one of
            // AddAnonymousUser and UpdateCurrentContext may run per request.
            context.Items.Add("PRIVITIA.Welfare.UserContext.AuthenticationType", "Anonymous");
            context.Items.Add("PRIVITIA.Welfare.UserContext.Actor", "Actor_Anonymous");
            context.Items.Add("PRIVITIA.Welfare.UserContext.PersonId", string.Empty);

            // The property names match those filled by UpdateCurrentContext, with empty values and
            // the configured Domain.
            Dictionary<string, string> props = new Dictionary<string, string>();
            props.Add("UserId", string.Empty);
            props.Add("FirstName", "Anonymous");
            props.Add("LastName", string.Empty);
            props.Add("PersonId", string.Empty);
            props.Add("Actor", "Actor_Anonymous");
            props.Add("Domain", Domain);
            context.Items.Add("PRIVITIA.Welfare.UserContext.Properties", props);

            List<string> roles = new List<string>();
            roles.Add("Role_Anonymous");
            // The indexer is used here, so any existing roles list is replaced instead of
            // throwing.
            context.Items["PRIVITIA.Welfare.UserContext.Roles"] = roles;
        }

        private void DisplayPersonaList(HttpContext context)
        {
            ConfigurationReader reader = ConfigurationManager.GetReader(Domain);

            // Missing persona configuration fails loudly instead of producing an empty page.
            if (!reader.ContainsKey("Common.Personas")) { throw new ApplicationException("Common.Personas is not found in the configuration"); }

            // HTML is written straight to the output stream in UTF-8, and disposing the writer
            // flushes it.
            using (XmlTextWriter writer = new XmlTextWriter(context.Response.OutputStream, Encoding.UTF8))
            {
                // The root is prefixed to every image path. For example, a root of /Personas/ and
                // an image of a.png give /Personas/a.png.
                string rootUrl = reader["Common.Personas.Start.RootUrl"].GetString();

                writer.WriteStartElement("html");

                writer.WriteStartElement("head");
                    writer.WriteStartElement("title");
                    writer.WriteString("PersonasWeb");
                    writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("body");
                writer.WriteStartElement("center");

                // The header image is optional and appears only when its key is configured.
                if (reader.ContainsKey("Common.Personas.Start.HeaderImage"))
                {
                    writer.WriteStartElement("img");
                    writer.WriteAttributeString("src", rootUrl + reader["Common.Personas.Start.HeaderImage"].GetString());
                    writer.WriteEndElement();
                }

                // There is one row of pictures and names and a second row of descriptions. Both
                // iterate the same list, so the columns line up.
                writer.WriteStartElement("table");
                writer.WriteAttributeString("cellspacing", "10px");
                    writer.WriteStartElement("tr");
                    writer.WriteAttributeString("style", "font-family:Calibri,Arial;font-size:14px;font-weight:bold");

                    foreach (ConfigurationItem item in reader["Common.Personas.PersonaItems"])
                    {
                        writer.WriteStartElement("td");
                        writer.WriteAttributeString("style", "background-color:#cccccc;text-align:center");
                            writer.WriteStartElement("img");
                            writer.WriteAttributeString("src", rootUrl + item["Image"].GetString());
                            writer.WriteAttributeString("style", "height: 200px");
                            writer.WriteEndElement();

                            // An empty WriteElementString emits a <br></br> pair.
                            writer.WriteElementString("br", String.Empty);

                            writer.WriteStartElement("a");
                            // A configured mySite link replaces the link back to this page. That
                            // link carries the persona ID and drops any other query values.
                            if (item.ContainsItem("mySite"))
                                writer.WriteAttributeString("href", item["mySite"].GetString());
                            else
                                writer.WriteAttributeString("href", context.Request.Path + "?mockpersonid=" + item["PersonId"].GetString());
                            writer.WriteElementString("b", item["FirstName"].GetString());
                            writer.WriteElementString("br", String.Empty);
                            writer.WriteElementString("b", item["LastName"].GetString());
                            writer.WriteEndElement();
                            writer.WriteElementString("br", String.Empty);
                            // The persona ID appears in parentheses under the link.
                            writer.WriteString("(" + item["PersonId"].GetString() + ")");
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("tr");
                    writer.WriteAttributeString("style", "font-family:Calibri,Arial;font-size:12px");

                    foreach (ConfigurationItem item in reader["Common.Personas.PersonaItems"])
                    {
                        writer.WriteStartElement("td");
                        writer.WriteAttributeString("style", "padding:5px 5px 5px 5px;background-color:#cccccc;text-align:center");
                        // A persona without a description gets an empty cell, which keeps the
                        // columns aligned.
                        if (item["Description"] != null)
                        {
                            writer.WriteStartElement("div");
                            writer.WriteAttributeString("style", "width:150px;text-align:justify");
                            writer.WriteString(item["Description"].GetString());
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            // The response is ended after the writer has been disposed, so the page is complete
            // when sent.
            context.Response.End();
        }

        private void UpdateCurrentContext(HttpContext context, string mockPersonId)
        {
            ConfigurationReader reader = ConfigurationManager.GetReader(Domain);

            // This is a linear search, and the first persona whose ID matches wins.
            foreach (ConfigurationItem item in reader["Common.Personas.PersonaItems"])
            {
                // The ID comparison is ordinal and case-sensitive.
                if (item["PersonId"].GetString() == mockPersonId)
                {
                    context.Items.Add("PRIVITIA.Welfare.UserContext.AuthenticationType", "MockUserModule");
                    context.Items.Add("PRIVITIA.Welfare.UserContext.Actor", item["Actor"].GetString());
                    context.Items.Add("PRIVITIA.Welfare.UserContext.PersonId", item["PersonId"].GetString());

                    Dictionary<string, string> props = new Dictionary<string, string>();
                    props.Add("UserId", item["PersonId"].GetString());
                    props.Add("FirstName", item["FirstName"].GetString());
                    props.Add("LastName", item["LastName"].GetString());
                    props.Add("PersonId", item["PersonId"].GetString());
                    props.Add("Actor", item["Actor"].GetString());
                    props.Add("Domain", Domain);
                    context.Items.Add("PRIVITIA.Welfare.UserContext.Properties", props);

                    List<string> roles = new List<string>();
                    // Each child of the persona's Roles item contributes one role string.
                    foreach (ConfigurationItem roleItem in item["Roles"])
                    {
                        roles.Add(roleItem.GetString());
                    }
                    context.Items["PRIVITIA.Welfare.UserContext.Roles"] = roles;

                    break;
                }
            }
        }

        #endregion
    }
}
