/*
 * Compares two SOAP envelopes by their Body elements in one of three modes: exact equality of
 * elements, attributes and text; the same structure of element names; or every element path of the
 * expected body existing in the actual one. Compare parses both strings, finds each Body and
 * dispatches by mode. The private helpers filter child nodes by type, pick nodes by qualified name
 * and fill namespace managers for XPath. Every method is marked Synchronized, which on static
 * members locks the class's Type object, so only one thread at a time runs any of them.
 */
using System.Collections.Generic;
using System.Xml;
using System;
using System.Runtime.CompilerServices;

namespace PRIVITIA.Welfare.Common.Web.Services
{
    public static class SoapComparer
    {
        private const string SOAP_BODY_LOCAL_NAME = "Body";
        private const string DEFAULT_XML_NAMESPACE_PREFIX = "DEF_NAM_PRE";

        /// <summary>
        /// Compare soap xml response with the expected result
        /// </summary>
        /// <param name="expectedMessage">Soap string expected as result</param>
        /// <param name="actualMessage">Soap string returned by the web service</param>
        /// <param name="compareMode">Compare mode</param>
        /// <returns>bool  true if the soap message has passed the comparison, otherwise false</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool Compare(string expectedMessage, string actualMessage, SoapComparisonMode compareMode)
        {
            var expected = new XmlDocument();
            expected.LoadXml(expectedMessage);
            var actual = new XmlDocument();
            actual.LoadXml(actualMessage);

            // Body is searched under the namespace of each document's own root element, so it must
            // share the envelope's namespace; if none is found the indexer yields null and the
            // helpers then throw NullReferenceException.
            var soapExpected = expected.GetElementsByTagName(SOAP_BODY_LOCAL_NAME, expected.DocumentElement.NamespaceURI)[0];
            var soapActual = actual.GetElementsByTagName(SOAP_BODY_LOCAL_NAME, actual.DocumentElement.NamespaceURI)[0];

            if (compareMode == SoapComparisonMode.Identical)
            {
                return AreIdenticalNodes(soapExpected, soapActual);
            }
            else if (compareMode == SoapComparisonMode.IdenticalSchema)
            {
                return HaveIdenticalSchema(soapExpected, soapActual);
            }
            else if (compareMode == SoapComparisonMode.SchemaSubset)
            {
                return IsSchemaSubset(soapExpected, soapActual);
            }

            // A mode value outside the three handled ones compares as unequal rather than
            // throwing.
            return false;
        }

        /// <summary> 
        /// Performs a recursive analysis of two XmlNodes to determine whether they are identical
        /// </summary> 
        /// <param name="expected">The expected</param> 
        /// <param name="actual">The actual</param> 
        /// <returns>True if the nodes have the same name, same value, same attributes and same number of childNodes</returns> 
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static bool AreIdenticalNodes(XmlNode expected, XmlNode actual)
        {
            // Check root nodes are of the same type 
            if (expected.NodeType != actual.NodeType)
                return false;

            // Only elements and text are examined in depth; for any other node type, an equal
            // NodeType alone counts as a match.
            if (expected.NodeType == XmlNodeType.Element)
            {
                // Check root nodes are of the same name 
                if (expected.Name != actual.Name)
                    return false;

                // Check attributes are the same size and have the same values 
                if (!HaveMatchingAttributes(expected, actual))
                    return false;

                // Filtering to elements and text means comments, processing instructions, CDATA
                // and whitespace nodes are ignored and do not shift the positions compared below.
                List<XmlNodeType> filterCriteria = new List<XmlNodeType>();
                filterCriteria.Add(XmlNodeType.Element);
                filterCriteria.Add(XmlNodeType.Text);

                var expectedChild = FilterNodes(expected.ChildNodes, filterCriteria);
                var actualChild = FilterNodes(actual.ChildNodes, filterCriteria);

                if (expectedChild.Count != actualChild.Count)
                    return false;

                // Children are paired by position, so the same elements in a different order count
                // as different.
                for (int i = 0; i < expectedChild.Count; i++)
                {
                    if (!AreIdenticalNodes(expectedChild[i], actualChild[i]))
                        return false;
                }
            }
            else if (expected.NodeType == XmlNodeType.Text)
            {
                // Check root node values are identical 
                if (expected.Value != actual.Value)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Performs a recursive analysis of two XmlNodes to determine whether they conform to the same schema
        /// </summary>
        /// <param name="expected">The expected</param> 
        /// <param name="actual">The actual</param> 
        /// <returns>True if the nodes have all the same schema</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static bool HaveIdenticalSchema(XmlNode expected, XmlNode actual)
        {
            // Check the names of the nodes
            if (actual.Name != expected.Name)
                return false;
            // Check the named root of the nodes 
            if (actual.ParentNode.Name != expected.ParentNode.Name)
                return false;

            // Name is the qualified name, so the checks above fail for the same namespace under
            // different prefixes. From here, every sibling sharing this node's name is gathered,
            // and their children are merged by name. Values, counts and order play no part in this
            // mode.
            string nodeName = actual.Name;

            // In effect only element children take part, since XmlNode.ChildNodes holds no
            // attribute nodes, so attribute names and values are not compared in this mode.
            List<XmlNodeType> filterCriteria = new List<XmlNodeType>();
            filterCriteria.Add(XmlNodeType.Element);
            filterCriteria.Add(XmlNodeType.Attribute);

            // Get all the nodes that have the same name as this element
            List<XmlNode> actualNodes = GetXmlNodesWithName(FilterNodes(actual.ParentNode.ChildNodes, filterCriteria), nodeName);
            List<XmlNode> expectedNodes = GetXmlNodesWithName(FilterNodes(expected.ParentNode.ChildNodes, filterCriteria), nodeName);

            // Compare the names of the child nodes of each
            List<string> actualChildrenNames = GetDistinctChildNodeNames(actualNodes, filterCriteria);
            // Example: expected has two Item siblings with children A,B and A,C, and actual has
            // one Item with A,B,C; both give the name set A,B,C and pass this level.
            List<string> expectedChildrenNames = GetDistinctChildNodeNames(expectedNodes, filterCriteria);

            // Check same number of unique children
            if (actualChildrenNames.Count != expectedChildrenNames.Count)
                return false;

            // Check child names all exist
            foreach (string childName in actualChildrenNames)
            {
                // The names in each list are distinct, so equal counts plus every actual name
                // being present means the two name sets are equal.
                if (!expectedChildrenNames.Contains(childName))
                    return false;
            }

            // Only the first child found for each name is kept, so recursion follows one
            // representative per name, and the next level regathers all same-named siblings under
            // that child's parent.
            List<XmlNode> expectedChildNodes = GetDistinctChildNodes(expectedNodes, filterCriteria);

            // Compare the child nodes
            foreach (XmlNode actualChild in GetDistinctChildNodes(actualNodes, filterCriteria))
            {
                // This lookup cannot come up empty, because the name sets were shown equal above.
                XmlNode expectedChild = GetXmlNodesWithName(expectedChildNodes, actualChild.Name)[0];

                if (!HaveIdenticalSchema(expectedChild, actualChild))
                    return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static List<string> GetDistinctNodeNames(XmlNodeList nodes, List<XmlNodeType> filterCriteria)
        {
            // Names are kept in first-seen order, with duplicates and nodes of other types
            // skipped.
            List<string> result = new List<string>();

            foreach (XmlNode node in nodes)
            {
                if (filterCriteria.Contains(node.NodeType))
                {
                    // If we don't already have this node name, add it to the list
                    if (!result.Contains(node.Name))
                        result.Add(node.Name);
                }
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static List<string> GetDistinctChildNodeNames(List<XmlNode> nodes, List<XmlNodeType> filterCriteria)
        {
            // Takes the union over all given nodes, e.g. nodes with children A,B and B,C give
            // A,B,C.
            List<string> childNames = new List<string>();

            foreach (XmlNode node in nodes)
            {
                foreach (string nodeName in GetDistinctNodeNames(node.ChildNodes, filterCriteria))
                {
                    if (!childNames.Contains(nodeName))
                        childNames.Add(nodeName);
                }
            }

            return childNames;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static List<XmlNode> GetDistinctChildNodes(List<XmlNode> nodes, List<XmlNodeType> filterCriteria)
        {
            List<XmlNode> childNodes = new List<XmlNode>();

            foreach (XmlNode node in nodes)
            {
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    // A child is added only if no node of the same name is already in the list, so
                    // the first occurrence across all nodes wins.
                    if (filterCriteria.Contains(childNode.NodeType) &&
                        GetXmlNodesWithName(childNodes, childNode.Name).Count == 0)
                    {
                        childNodes.Add(childNode);
                    }
                }
            }

            return childNodes;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static bool HaveMatchingAttributes(XmlNode expected, XmlNode actual)
        {
            if (expected.NodeType == XmlNodeType.Element)
            {
                // Attributes are compared by position as well as by name and value, so the same
                // attributes in a different order fail, and namespace declarations count as
                // attributes here.
                if (expected.Attributes.Count != actual.Attributes.Count)
                    return false;

                for (int i = 0; i < expected.Attributes.Count; i++)
                {
                    if (expected.Attributes[i].Name != actual.Attributes[i].Name)
                        return false;
                    else if (expected.Attributes[i].Value != actual.Attributes[i].Value)
                        return false;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static List<XmlNode> FilterNodes(XmlNodeList nodes, List<XmlNodeType> filterCriteria)
        {
            // Document order is kept, which the index-by-index pairing in AreIdenticalNodes
            // depends on.
            List<XmlNode> filteredNodes = new List<XmlNode>();

            foreach (XmlNode node in nodes)
            {
                if (filterCriteria.Contains(node.NodeType))
                    filteredNodes.Add(node);
            }

            return filteredNodes;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static bool IsSchemaSubset(XmlNode expected, XmlNode actual)
        {
            // Each manager gets every prefix and namespace pair used by nodes below its root
            // element, so XPath can name elements even where the document uses a default
            // namespace.
            XmlNamespaceManager expectedNameSpaces = new XmlNamespaceManager(expected.OwnerDocument.NameTable);
            AddNamespacesTo(expectedNameSpaces, expected.OwnerDocument.DocumentElement);

            XmlNamespaceManager actualNameSpaces = new XmlNamespaceManager(actual.OwnerDocument.NameTable);
            AddNamespacesTo(actualNameSpaces, actual.OwnerDocument.DocumentElement);

            // Selects every element descendant of the expected Body at any depth, e.g.
            // //soap:Body/descendant::* when Body carries the soap prefix.
            string childNodeXPath = string.Format("//{0}:{1}/descendant::*", expectedNameSpaces.LookupPrefix(expected.NamespaceURI), expected.LocalName);
            XmlNodeList childNodes = expected.SelectNodes(childNodeXPath, expectedNameSpaces);

            string subsetCheckXPath = string.Empty;

            // For each expected descendant, a path relative to Body is built by walking up its
            // ancestors, e.g. Body/GetX/Result/Code gives GetX/Result/Code, and is then evaluated
            // from the actual Body. The prefixes come from the actual manager, so elements match
            // by namespace URI, not by prefix. Only existence is tested, so values, repeat counts
            // and extra elements in the actual body do not matter.
            foreach (XmlNode expectedChildNode in childNodes)
            {
                subsetCheckXPath = string.Format("{0}:{1}", actualNameSpaces.LookupPrefix(expectedChildNode.NamespaceURI), expectedChildNode.LocalName);

                for (XmlNode parent = expectedChildNode.ParentNode; parent != null; parent = parent.ParentNode)
                {
                    if (parent == expected)
                    {
                        if (actual.SelectSingleNode(subsetCheckXPath, actualNameSpaces) == null)
                            return false;
                        else
                            break;
                    }
                    else
                    {
                        subsetCheckXPath = string.Format("{0}:{1}/{2}",
                            actualNameSpaces.LookupPrefix(parent.NamespaceURI),
                            parent.LocalName,
                            subsetCheckXPath);
                    }
                }

                subsetCheckXPath = string.Empty;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static List<XmlNode> GetXmlNodesWithName(List<XmlNode> nodes, string name)
        {
            // Matches on the qualified Name, prefix included, and returns an empty list when
            // nothing matches.
            return nodes.FindAll(delegate(XmlNode node)
            {
                if (node.Name == name) return true;
                else return false;
            });
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static void AddNameSpaceTo(XmlNamespaceManager nameSpaces, string prefix, string xmlNameSpaceUri)
        {
            // A namespace that already has a prefix is skipped, so each URI is registered once,
            // under the first prefix met for it.
            if (!string.IsNullOrEmpty(xmlNameSpaceUri) && nameSpaces.LookupPrefix(xmlNameSpaceUri) != null)
                return;

            // Unprefixed nodes get a generated prefix, because XPath 1.0 cannot name an element of
            // a default namespace without one; clashes are avoided by trying DEF_NAM_PRE, then
            // DEF_NAM_PRE1, DEF_NAM_PRE11 and so on.
            if (string.IsNullOrEmpty(prefix))
            {
                string defaultXmlNameSpacePrefix = DEFAULT_XML_NAMESPACE_PREFIX;

                while (nameSpaces.HasNamespace(defaultXmlNameSpacePrefix))
                {
                    defaultXmlNameSpacePrefix += "1";
                }

                nameSpaces.AddNamespace(defaultXmlNameSpacePrefix, xmlNameSpaceUri);
            }
            else if (prefix != "xml" || prefix != "xmlns")
            {
                nameSpaces.AddNamespace(prefix, xmlNameSpaceUri);
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static void AddNamespacesTo(XmlNamespaceManager namespaces, XmlNode from)
        {
            // Recurses through all descendants in document order but not through the starting node
            // itself, so the root element's namespace is registered only if some descendant uses
            // it.
            foreach (XmlNode node in from.ChildNodes)
            {
                AddNameSpaceTo(namespaces, node.Prefix, node.NamespaceURI);
                if (node.HasChildNodes)
                    AddNamespacesTo(namespaces, node);
            }
        }
    }
}
