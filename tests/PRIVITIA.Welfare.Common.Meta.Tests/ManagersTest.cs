/*
 * Checks the meta and domain managers against a one-shot LocalServer that sends the SOAP request
 * back as the response. Service renames the operation element and its request child so the echoed
 * envelope reads as a response. It lets each test edit that text and points ConfigurationManager
 * at the server. Each test then checks both what the manager returned and what it sent on the
 * wire.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;

namespace PRIVITIA.Welfare.Common.Meta.Tests
{
    /// <summary>
    /// The managers call the meta service's AdministrationWS (SOAP) at the configured MetaServiceUri.
    /// A local listener plays the service: it answers with the request it got, renamed to the response.
    /// </summary>
    [TestClass]
    public class ManagersTest
    {
        const string Ns = "http://PRIVITIA.Welfare.Common.MetaService/V1";

        static LocalServer Service(string operation, Func<string, string> change)
        {
            LocalServer server = new LocalServer(request =>
            {
                // The recorded request is "METHOD path body", so everything from the first '<' is
                // the SOAP envelope.
                string body = request.Substring(request.IndexOf('<'));
                // For CreateDomain, "<CreateDomain " becomes "<CreateDomainResponse " and
                // "<request>" becomes "<CreateDomainResult>", so the sent parameters come back as
                // the result. The opening tag is renamed only when a space follows it, as it does
                // when it carries attributes.
                return change(body.Replace("<" + operation + " ", "<" + operation + "Response ").Replace("</" + operation + ">", "</" + operation + "Response>")
                    .Replace("<request>", "<" + operation + "Result>").Replace("</request>", "</" + operation + "Result>"));
            });
            ConfigurationManager.MetaServiceLocal = null;
            // Managers built after this call reach the local server through MetaServiceUri.
            ConfigurationManager.MetaServiceUri = new Uri(server.BaseUrl);
            return server;
        }

        [TestMethod]
        public void SaveMetaKeyChangeSetGivesBackTheResultOfEachKey()
        {
            StateList<MetaKey> changeSet = new StateList<MetaKey>();
            changeSet.Add(new MetaKey { Key = "Common.Test.Name", Type = ConfigurationValueType.String, Binding = MetaBindingType.Internal, ValueRealm = ValueRealm.System, Digest = "0" });

            StateList<MetaKey> result;
            using (LocalServer server = Service("SaveMetaKeyChangeSet", body =>
                body.Replace("<Result>Unknown</Result>", "<Result>Failed_AlreadyExists</Result><ResultMessage>exists</ResultMessage>")))
            {
                result = new MetaManager(new ExecutionContext()).SaveMetaKeyChangeSet(changeSet);
                StringAssert.StartsWith(server.Request, "POST /PRIVITIA.Welfare.Common.MetaService/WS/V1/AdministrationWS.asmx ");
            }

            StateListItem<MetaKey> item = result.RawList.First.Value;
            Assert.AreEqual(1, result.Count);
            Assert.AreEqual("Common.Test.Name", item.Item.Key);
            Assert.AreEqual(ValueRealm.System, item.Item.ValueRealm);
            Assert.AreEqual(ItemState.New, item.State);
            Assert.AreEqual(ItemResult.Failed_AlreadyExists, item.Result);
            Assert.AreEqual("exists", item.ResultMessage);
        }

        [TestMethod]
        public void CreateDomainSendsTheDomainAndGivesTheServiceResult()
        {
            using (LocalServer server = Service("CreateDomain", body =>
                body.Substring(0, body.IndexOf("<CreateDomainResult>")) + "<CreateDomainResult><MetaServiceResult><Code>Failure</Code><Text>no rights</Text></MetaServiceResult></CreateDomainResult></CreateDomainResponse></soap:Body></soap:Envelope>"))
            {
                MetaServiceResult result = new DomainManager(new ExecutionContext()).CreateDomain("D9", "Domain 9", string.Empty, "CSS9", "sv-SE");

                Assert.AreEqual(MetaServiceResultCode.Failure, result.Code);
                Assert.AreEqual("no rights", result.Text);
                StringAssert.Contains(server.Request, "<DomainId>D9</DomainId>");
                StringAssert.Contains(server.Request, "<TssDomainId>CSS9</TssDomainId>");
                StringAssert.Contains(server.Request, "<DefaultCulture>sv-SE</DefaultCulture>");
            }
        }
    }
}
