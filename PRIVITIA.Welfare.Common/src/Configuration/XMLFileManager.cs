/*
 * Applies configuration changes to an XML file in the system temp directory and reports a result
 * for each change. SaveData stores the target path in a static field that every helper reads, then
 * sends each item either to RemoveData or to AddData. AddData chooses between the application and
 * package handlers. Each helper reloads the file and saves it again, so every item sees the
 * changes already written by the items before it. Dotted keys become element paths beneath the
 * Configuration element by replacing dots with slashes.
 */
using System;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using System.IO;
using System.Xml;
using System.Configuration;


namespace PRIVITIA.Welfare.Common.Configuration
{
    public class XMLFileManager
    {
        /// <summary>
        /// 存儲文件路徑。
        /// </summary>
        private static string m_filePath;

        /// <summary>
        /// 根據給定的StateList，獲取數據並保存到本地文件。
        /// </summary>
        /// <param name="fileName">文件名稱。</param>
        /// <param name="values">和Common體系結構相關的數據集合。</param>
        /// <returns>保存數據的結果。</returns>
        public static StateList<ConfigurationValue> SaveData(string fileName, StateList<ConfigurationValue> values)
        {
            //設定存儲文件路徑。
            m_filePath = Path.GetTempPath() + fileName;

            //遍歷各個數據節點，向本地文件寫入數據。
            StateListItem<ConfigurationValue> stateItem = new StateListItem<ConfigurationValue>();
            // A fresh list is built with one entry per input item, in input order, each carrying
            // the input's item and state plus the outcome.
            StateList<ConfigurationValue> resultStateList = new StateList<ConfigurationValue>();
            ConfigurationValue configurationValue;            

            foreach (StateListItem<ConfigurationValue> sli in values.RawList)
            {
                stateItem = new StateListItem<ConfigurationValue>();
                stateItem.Item = sli.Item;
                stateItem.State = sli.State;

                configurationValue = sli.Item;

                // Any exception from a helper, such as a missing node or a key without the
                // expected segments, marks only this item Failed with the exception message; the
                // loop continues, and items already written stay in the file.
                try
                {
                    // Only Deleted removes; every other state goes through AddData.
                    if (sli.State == ItemState.Deleted)
                    {
                        //刪除數據。
                        RemoveData(configurationValue);
                    }
                    else
                    {                        
                        //新增或修改數據。
                        AddData(configurationValue);
                    }

                    stateItem.Result = ItemResult.Succeeded;
                    stateItem.ResultMessage = "Success";
                }
                catch (Exception ex)
                {
                    stateItem.Result = ItemResult.Failed;
                    stateItem.ResultMessage = ex.Message;
                }

                resultStateList.RawList.AddLast(stateItem);
            }

            //返回各項操作的結果。

            return resultStateList;
            
        }

        /// <summary>
        /// 根據給定的ConfigurationValue，向本地XML文件中添加數據。
        /// </summary>
        /// <param name="configurationItem"></param>
        private static void AddData(ConfigurationValue configurationItem)
        {
            // The file is reread for every item; a missing file yields an empty document.
            XmlDocument doc = LoadFromFile(m_filePath);

            // A case-sensitive substring test: any key containing ".Packages." anywhere is handled
            // as package data.
            if (configurationItem.Key.IndexOf(".Packages.") != -1)
            {
                //如果是Package參數，則操作Package的值
                AddPackageData(doc, configurationItem);
            }
            else
            {
                //如果是Application參數，則操作Application的值
                AddApplicationData(doc, configurationItem);
            }
        }

        /// <summary>
        /// 從指定文件中讀取XML數據。
        /// </summary>
        /// <param name="file">文件名稱。</param>
        /// <returns>XmlDocument對象。</returns>
        private static XmlDocument LoadFromFile(string file)
        {
            // With no resolver, external resources referenced by the file are not fetched while
            // loading.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            // Only FileNotFoundException is absorbed; a missing directory or malformed XML
            // propagates, and SaveData records the item as Failed.
            try
            {
                doc.Load(file);
            }
            catch (FileNotFoundException) { }

            return doc;
        }

        /// <summary>
        /// 刪除數據。
        /// </summary>
        /// <param name="configurationItem">和Common體系結構相關的配置數據。</param>
        private static void RemoveData(ConfigurationValue configurationItem)
        {
            // Example: "WelfarePortal.Applications.Welfare.AppSettings.conStr" gives tempAppName
            // "Welfare" (14 is the length of ".Applications."), tempPath
            // "WelfarePortal.Applications.Welfare" and XPath
            // "//Configuration/WelfarePortal/Applications/Welfare". So the whole application
            // element is removed, with every setting and package under it, not just the one
            // setting.
            string key = configurationItem.Key;

            XmlDocument doc = LoadFromFile(m_filePath);

            //獲得Application節點名稱。
            string tempAppName = key.Substring(key.IndexOf(".Applications.") + 14);
            if (tempAppName.IndexOf(".") != -1)
            {
                tempAppName = tempAppName.Substring(0, tempAppName.IndexOf("."));
            }

            string tempPath = key.Substring(0, key.IndexOf(".Applications.")) + ".Applications." + tempAppName;
            string xmlPath = tempPath.Replace(".", "/");

            //根據xmlPath找到需要移除的節點，只需移除Application所代表的節點即可。
            XmlNode xmlNode = doc.SelectSingleNode("//Configuration/" + xmlPath);

            // If nothing matches, the file is left unwritten and the item is still reported as
            // Succeeded.
            if (xmlNode != null)
            {
                XmlNode parentNode = xmlNode.ParentNode;
                parentNode.RemoveChild(xmlNode);
                doc.Save(m_filePath);
            }
        }

        /// <summary>
        /// 添加或修改Application節點。
        /// </summary>
        /// <param name="doc">XMLDocument對象。</param>
        /// <param name="configurationItem">和Common體系結構相關的配置數據。</param>
        private static void AddApplicationData(XmlDocument doc, ConfigurationValue configurationItem)
        {
            string key = configurationItem.Key;
            string value = configurationItem.Value;
            // The full key becomes the lookup path, so "A.B.C" is searched as
            // //Configuration/A/B/C.
            string xmlPath = key.Replace(".", "/");

            //1. 察看數據是否已經存在。
            XmlNode node = doc.SelectSingleNode("//Configuration/" + xmlPath);

            string tempAppSetting = key.Substring(key.IndexOf(".Applications.") + 14); //WelfarePortal.Applications.Welfare.AppSettings.conStr
            // A remainder with no dot after the application name makes this Substring throw, which
            // fails the item.
            string topAppName = tempAppSetting.Substring(0, tempAppSetting.IndexOf(".")); //Welfare
            string appSetting = tempAppSetting.Substring(tempAppSetting.IndexOf(".") + 1); //AppSettings.conStr

            //如果節點不存在，則添加一個新的節點
            if (node == null)
            {
                // When the setting is absent, the new element always goes under the first
                // installation beneath this fixed path, whatever prefix the key has; an existing
                // setting has its value replaced and the file is saved.
                XmlNode installations = doc.SelectSingleNode("//Configuration/Common/Web/Installations");

                // A missing Installations node throws here. With no children, nothing is added but
                // the document is still saved.
                if (installations.HasChildNodes)
                {
                    //暫時設定為只有一個節點即Welfare。
                    XmlNode installationNode = installations.FirstChild;
                    string instName = installationNode.Name;

                    XmlNode topNode = doc.SelectSingleNode("//Configuration/Common/Web/Installations/" + instName + "/Applications/" + topAppName);

                    if (topNode == null)  
                    {
                        //如果新建一個節點。
                        XmlNode applications = doc.SelectSingleNode("//Configuration/Common/Web/Installations/" + instName + "/Applications"); ;
                        XmlElement newTopNode = doc.CreateElement(topAppName);
                        // appSetting can contain dots, for example "AppSettings.conStr", and then
                        // becomes nested elements, one per dotted segment.
                        XmlNode newChildNode = EnsurePath(doc, newTopNode, appSetting);
                        newChildNode.InnerText = value;

                        applications.AppendChild(newTopNode);
                    }
                    else
                    {
                        XmlNode newChildNode = EnsurePath(doc, topNode, appSetting);
                        newChildNode.InnerText = value;
                    }
                }

                doc.Save(m_filePath);
            }
            else
            {
                node.InnerText = value;
                doc.Save(m_filePath);
            }
        }

        private static XmlNode EnsurePath(XmlDocument doc, XmlNode parent, string path)
        {
            foreach (string name in path.Split('.'))
            {
                XmlNode child = parent.SelectSingleNode(name);
                if (child == null)
                {
                    child = parent.AppendChild(doc.CreateElement(name));
                }
                parent = child;
            }
            return parent;
        }

        /// <summary>
        /// 添加或修改Package節點。
        /// </summary>
        /// <param name="doc">XMLDocument對象。</param>
        /// <param name="configurationItem">和Common體系結構相關的配置數據。</param>
        private static void AddPackageData(XmlDocument doc, ConfigurationValue configurationItem)
        {
            string key = configurationItem.Key;
            string value = configurationItem.Value;

            //首先判斷Package節點是否存在。

            string tempPackage = key.Substring(key.IndexOf(".Packages.") + 10);
            // 10 is the length of ".Packages."; a key with no dot after the package segment throws
            // here.
            string topPackageName = tempPackage.Substring(0, tempPackage.IndexOf("."));

            string packageChildNode = string.Empty;
            //如果添加的不是Hook節點
            if (key.IndexOf("Hooks") == -1)
            {
                // Example: a key ending ".Packages.P1.Name" gives tempPackage "P1.Name" and
                // packageChildNode "Name". Hooks keys leave this empty.
                packageChildNode = tempPackage.Substring(tempPackage.IndexOf(".") + 1);
            }
            
            //保存節點路徑。
            string tempNodePath = key.Substring(0, key.IndexOf(".Packages.") + 9);
            // Adding 9 keeps ".Packages" but not the trailing dot, so
            // "X.Applications.W.Packages.P1.Name" gives "X/Applications/W/Packages".
            string nodePath = tempNodePath.Replace(".", "/");

            XmlNode xmlNode = doc.SelectSingleNode("//Configuration/" + nodePath);

            // With no Packages element yet, a Packages/Package/child chain is created under the
            // application element found from the key's prefix and application segment; if that
            // element is missing, the append throws and the item fails.
            if (xmlNode == null) //說明是第一次添加，所有的節點都需要添加。
            {
                //首先在Application節點下添加Packages節點
                string tempApplication = key.Substring(key.IndexOf(".Applications.") + 14);
                string appNode = tempApplication.Substring(0, tempApplication.IndexOf(".")); 
                string applicationPath = key.Substring(0, key.IndexOf(".Applications.")).Replace(".", "/");

                //找到Package節點所對應的Application節點。
                XmlNode applicationNode = doc.SelectSingleNode("//Configuration/" + applicationPath + "/Applications/" + appNode);

                XmlNode packagesNode = doc.CreateElement("Packages");
                XmlNode package = doc.CreateElement("Package");
                XmlElement childNode = doc.CreateElement(packageChildNode);
                childNode.InnerText = value;
                package.AppendChild(childNode);
                packagesNode.AppendChild(package);
                applicationNode.AppendChild(packagesNode);
            }
            else if (key.IndexOf("Hooks") != -1)  //如果添加的是精準匹配的值
            {
                // 7 is the length of ".Hooks."; the remainder is split at its first dot into a
                // hook element name and a child name, so "H1.Value" adds an element H1 holding a
                // Value element with the text. The path keeps ".Hooks" but not the trailing dot
                // (6), as a trailing slash is no valid XPath.
                string tempHooksNode = key.Substring(key.IndexOf(".Hooks.") + 7);
                string hookPath = key.Substring(0, key.IndexOf(".Hooks.") + 6).Replace(".", "/");

                string hookNodeName = tempHooksNode.Substring(0, tempHooksNode.IndexOf("."));
                string hookChildNode = tempHooksNode.Substring(tempHooksNode.IndexOf(".") + 1);

                //然後在Hooks節點下添加精確值
                XmlNode hooksNode = doc.SelectSingleNode("//Configuration/" + hookPath);
                // An existing hook element and child are reused, so saving the same key again
                // replaces the value.
                XmlNode hook = hooksNode.SelectSingleNode(hookNodeName) ?? hooksNode.AppendChild(doc.CreateElement(hookNodeName));
                XmlNode hookChild = hook.SelectSingleNode(hookChildNode) ?? hook.AppendChild(doc.CreateElement(hookChildNode));
                hookChild.InnerText = value;
            }
            else
            {
                //查找最末的Package節點
                XmlNode lastPackageNode = xmlNode.LastChild;
                // The last child of Packages is treated as the current Package. It takes up to
                // five children; for example, when it already has five, the next value starts a
                // new Package element. An empty Packages element has no last child and throws
                // here.
                if (lastPackageNode.ChildNodes.Count < 5)
                {
                    //直接添加節點
                    XmlElement child = doc.CreateElement(packageChildNode);
                    child.InnerText = value;
                    lastPackageNode.AppendChild(child);
                    // Appending a node that is already the last child moves it to the same
                    // position, so the order does not change.
                    xmlNode.AppendChild(lastPackageNode);
                }
                else
                {
                    //新建一個節點
                    XmlNode newPackageNode = doc.CreateElement("Package");
                    XmlElement child = doc.CreateElement(packageChildNode);
                    child.InnerText = value;
                    newPackageNode.AppendChild(child);
                    xmlNode.AppendChild(newPackageNode);
                }                
            }

            // All three branches reach this save, so every package change is written immediately.
            doc.Save(m_filePath);
        }
    }
}
