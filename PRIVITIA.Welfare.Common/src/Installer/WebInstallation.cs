/*
 * Describes one web application found in the system configuration domain and builds the list of
 * all of them. AllWebInstallations walks every item under "Common.Web.Installations". For each
 * child of that item's "Applications" entry that has a "VirtualDirectory", it creates an entry
 * with an optional port and SSL flag. When "Common.Web.Applications.<app>.OperationalService"
 * holds a relative path, it also derives the scheme, host and port and builds the service URI.
 * Otherwise only the host name, with any port, is filled in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PRIVITIA.Welfare.Common.Installer
{
    public class WebInstallation
    {
        public String Name { get; set; }
        public String VirtualDirectory { get; set; }
        public bool SslEnabled { get; set; }
        public String WebSitePort { get; set; }
        public bool HasOperationalService { get; set; }
        public Uri OperationalServiceUri { get; set; }
        /// <summary>
        /// The host part: with an operational service it comes from the installation's "Address.1"
        /// setting, otherwise from the installation item's name. ":port" is appended when a port is
        /// set, except for an operational service with SSL on.
        /// </summary>
        public string MachineId { get; set; }  //the machine as the name or address

        /// <summary>
        /// SSL and the operational service default to off; the other properties stay null until
        /// configuration fills them.
        /// </summary>
        public WebInstallation()
        {
            this.SslEnabled = false;
            this.HasOperationalService = false;
        }

        /// <summary>
        /// Builds a new list from the system configuration domain on every read, so repeated reads
        /// return separate objects.
        /// </summary>
        public static List<WebInstallation> AllWebInstallations
        {
            get
            {
                //list to store all web installations found from environment
                    List<WebInstallation> webList = new List<WebInstallation>();

                    Configuration.ConfigurationReader systemReader = Configuration.ConfigurationManager.SystemDomain.GetReader();

                    foreach (Configuration.ConfigurationItem webInstallationItem in systemReader["Common.Web.Installations"].Items)
                    {
                        // Installations without an "Applications" child are skipped.
                        if (webInstallationItem.ContainsItem("Applications"))
                        {
                            //all aplications within this web installation
                            foreach (Configuration.ConfigurationItem appItem in webInstallationItem["Applications"].Items)
                            {
                                //web application specified by virtual directory
                                Configuration.ConfigurationItem virtualDirectoryItem;
                                // Applications without a "VirtualDirectory" setting produce no
                                // entry.
                                if (appItem.TryGetItem("VirtualDirectory", out virtualDirectoryItem))
                                {
                                    //Common Web Installation App found
                                    WebInstallation retVal = new WebInstallation()
                                    {
                                        Name = appItem.Name,
                                        VirtualDirectory = virtualDirectoryItem.GetString()
                                    };

                                    if (appItem.ContainsItem("WebSitePort"))
                                    {
                                        retVal.WebSitePort = appItem["WebSitePort"].GetString();
                                    }

                                    if (appItem.ContainsItem("SSLEnabled"))
                                    {
                                        retVal.SslEnabled = appItem["SSLEnabled"].GetBool();
                                    }

                                    // A missing setting and an empty path both count as having no
                                    // operational service.
                                    string webServiceRelativePath = string.Empty;
                                    //has an operational service that can be tested
                                    if (systemReader.TryGetString("Common.Web.Applications." + appItem.Name + ".OperationalService",
                                        out webServiceRelativePath) && !string.IsNullOrEmpty(webServiceRelativePath))
                                    {

                                        string httpsPrefix = "http://";
                                        // The key embeds the installation item's name. If the
                                        // value is empty or missing, the name itself is used as
                                        // the host just below.
                                        if (systemReader.ContainsKey("Common.Web.Installations." + webInstallationItem.Name + ".Address.1"))
                                        {
                                            //use name from element <address>
                                            retVal.MachineId = systemReader.ReadString("Common.Web.Installations." + webInstallationItem.Name + ".Address.1");
                                        }
                                        if (string.IsNullOrEmpty(retVal.MachineId))
                                        {
                                            //fallback to be compatible with old setups
                                            retVal.MachineId = webInstallationItem.Name;
                                        }

                                        if (retVal.SslEnabled == true)
                                        {
                                            httpsPrefix = "https://";
                                        }

                                        if (!string.IsNullOrEmpty(retVal.WebSitePort) && retVal.SslEnabled == false)
                                        {
                                            //append port
                                            retVal.MachineId = retVal.MachineId + ":" + retVal.WebSitePort;
                                        }

                                        string serviceWallUserUrl = httpsPrefix + retVal.MachineId + "/" + retVal.VirtualDirectory + "/" + webServiceRelativePath;

                                        retVal.HasOperationalService = true;
                                        // A malformed combination makes the Uri constructor throw
                                        // UriFormatException, which is not caught and ends the
                                        // whole property read.
                                        retVal.OperationalServiceUri = new Uri(serviceWallUserUrl);
                                    }

                                    // Entries without an operational service get the installation
                                    // name here, with ":port" whenever a port is set, whether SSL
                                    // is on or not.
                                    if (string.IsNullOrEmpty(retVal.MachineId))
                                    {
                                        //fallback to be compatible with old setups
                                        retVal.MachineId = string.IsNullOrEmpty(retVal.WebSitePort) ? webInstallationItem.Name : webInstallationItem.Name + ":" + retVal.WebSitePort;
                                    }

                                    //add as a new item into the list
                                    webList.Add(retVal);

                                }
                            }
                            //end of a single web installation
                        }
                    }

                    return webList;
            }
        }
    }
}
