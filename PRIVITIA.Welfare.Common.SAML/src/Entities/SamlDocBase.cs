/*
 * Holds the machinery shared by outgoing SAML requests and responses. Subclasses supply the
 * form-field name, the ID and the XML through GetXml and GetCompressedXml. This class turns that
 * XML into either an auto-submitting HTML form for the POST binding or a signed query-string URL
 * for the redirect binding. SignDocument lets subclasses embed an XML signature right after the
 * Issuer element, and GenerateId builds message IDs. IssueInstant is fixed once per instance at
 * construction.
 */
namespace PRIVITIA.Welfare.Common.SAML.Entities;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Xml;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Security;

/// <summary>
/// Abstract baseclass for Requests and Responses
/// </summary>
public abstract class SamlDocBase : ISamlDocBase
{
    /// <summary>
    /// Set once by the constructor and passed to SignatureHelper.CreateXmlDigitalSignature whenever
    /// a document is signed.
    /// </summary>
    protected readonly bool ExcludeKeyInfo;

    /// <summary>
    /// Used as the hidden form field name in the POST forms and as the query parameter name in
    /// CreateSamlUrl, for example "SAMLRequest" or "SAMLResponse".
    /// </summary>
    public abstract string Type { get; }

    public abstract string Id { get; }

    public Dictionary<string, string> UserInfo { get; protected set; }

    /// <summary>
    /// Rebuilt from the parts of the current UTC time so that fractional seconds are dropped and
    /// Kind stays Utc; for example 12:00:05.789 becomes 12:00:05.000. The value is taken when the
    /// object is created, so every document produced by one instance carries the same instant.
    /// </summary>
    public DateTime IssueInstant { get; } = new(DateTime.UtcNow.Year,
                                            DateTime.UtcNow.Month,
                                            DateTime.UtcNow.Day,
                                            DateTime.UtcNow.Hour,
                                            DateTime.UtcNow.Minute,
                                            DateTime.UtcNow.Second,
                                            DateTime.UtcNow.Kind);

    protected SamlDocBase(bool excludeKeyInfo)
    {
        this.ExcludeKeyInfo = excludeKeyInfo;
    }

    public abstract XmlDocument GetXml(string serviceUri, bool force, bool sign);

    public abstract byte[] GetCompressedXml(string serviceUri, bool force);

    /// <summary>
    /// Gets the signed XML from GetXml, base64-encodes its UTF-8 bytes and places them in a hidden
    /// field named after Type. The inline script submits the form on load, and the noscript button
    /// lets a user without script submit it by hand.
    /// </summary>
    public string CreateSamlAuthnDoc(bool forced, string httpPostAddress, string relayState)
    {
        XmlDocument doc = this.GetXml(httpPostAddress, forced, true);

        // HTML
        StringBuilder sb = new StringBuilder();
        sb.Append(
              "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.1//EN\" \"http://www.w3.org/TR/xhtml11/DTD/xhtml11.dtd\">");

        sb.Append(
              "<html xmlns=\"http://www.w3.org/1999/xhtml\" xml:lang=\"en\">");
        sb.Append("<body>");

        // Name=SAMLResult or SAMLRequest Value = SAMLResponse or SAMLRequest 
        sb.Append("<form action=\"");
        // The address is HTML-attribute-encoded so that quotes or ampersands in it cannot break
        // out of the action attribute.
        sb.Append(HttpUtility.HtmlAttributeEncode(httpPostAddress));
        sb.Append("\" method=\"post\"> <div><input type=\"hidden\" name=\"" + this.Type + "\" ");
        sb.Append(
              "value=\"");
        // Base64 output uses only letters, digits, plus, slash and equals, so it can go into the
        // attribute without further escaping.
        sb.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(doc.OuterXml)));
        sb.Append("\"/>");

        // A null or empty relay state leaves the RelayState field out entirely.
        if (!String.IsNullOrEmpty(relayState))
        {
            sb.Append("<input type=\"hidden\" name=\"RelayState\" ");
            sb.Append(
                  "value=\"");
            sb.Append(HttpUtility.UrlEncode(relayState));
            sb.Append("\"/>");
        }

        sb.Append("<noscript><input type=\"submit\" value=\"Continue\"/></noscript>");

        sb.Append("</div>");
        sb.Append("</form>");

        sb.Append("<script>document.forms[0].submit();</script>");

        // END IT
        sb.Append("</body>");
        sb.Append("</html>");

        return sb.ToString();
    }

    /// <summary>
    /// Builds the same auto-posting form as CreateSamlAuthnDoc, but always calls GetXml with force
    /// set to false and sign set to true.
    /// </summary>
    public string CreateSamlLogoutDoc(string httpPostAddress, string relayState)
    {
        XmlDocument doc = this.GetXml(httpPostAddress, false, true);

        // HTML
        StringBuilder sb = new StringBuilder();
        sb.Append(
              "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.1//EN\" \"http://www.w3.org/TR/xhtml11/DTD/xhtml11.dtd\">");

        sb.Append(
              "<html xmlns=\"http://www.w3.org/1999/xhtml\" xml:lang=\"en\">");
        sb.Append("<body>");

        // Name=SAMLResult or SAMLRequest Value = SAMLResponse or SAMLRequest 
        sb.Append("<form action=\"");
        sb.Append(HttpUtility.HtmlAttributeEncode(httpPostAddress));
        sb.Append("\" method=\"post\"> <div><input type=\"hidden\" name=\"" + this.Type + "\" ");
        sb.Append(
              "value=\"");
        sb.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(doc.OuterXml)));
        sb.Append("\"/>");

        if (!String.IsNullOrEmpty(relayState))
        {
            sb.Append("<input type=\"hidden\" name=\"RelayState\" ");
            sb.Append(
                  "value=\"");
            sb.Append(HttpUtility.UrlEncode(relayState));
            sb.Append("\"/>");
        }

        sb.Append("<noscript><input type=\"submit\" value=\"Continue\"/></noscript>");

        sb.Append("</div>");
        sb.Append("</form>");

        sb.Append("<script>document.forms[0].submit();</script>");

        // END IT
        sb.Append("</body>");
        sb.Append("</html>");

        return sb.ToString();
    }

    /// <summary>
    /// Implements the redirect binding. The DEFLATE-compressed XML is base64-encoded, then the
    /// Type, RelayState and SigAlg parameters are signed with RSA-SHA256 and PKCS#1 v1.5 padding,
    /// using the certificate found by thumbprint in certStore. The same parameters, plus Signature,
    /// become the query of httpAddress. The parameters are added in the same order in both
    /// collections because the signature covers the exact text of the query.
    /// </summary>
    public string CreateSamlUrl(string httpAddress, SamlSpMetadataConfig samlSpMetadataConfig, ICertStore certStore, string relayState)
    {
        // Create payload
        string b64SamlRequest = Convert.ToBase64String(this.GetCompressedXml(httpAddress, false));

        X509Certificate2 privateKey = certStore.GetCertificateByThumbprint(samlSpMetadataConfig.CertificateThumbprint);

        // A collection from ParseQueryString(""), unlike a plain NameValueCollection, URL-encodes
        // keys and values and joins them with ampersands in ToString, which produces the query
        // text that is signed.
        NameValueCollection payloadWrapper = HttpUtility.ParseQueryString("");
        payloadWrapper.Add(this.Type, b64SamlRequest);
        if (!String.IsNullOrEmpty(relayState))
        {
            payloadWrapper.Add("RelayState", relayState);
        }

        // Specifies that we are signing using SHA256 and declaring that we want the PKCS #1 padding scheme
        payloadWrapper.Add("SigAlg", "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");


        // See Chapter 5.4.1 and 3.4.3 in saml-bindings-2.0-os

        string sig;
        // The certificate must carry an RSA private key; otherwise GetRSAPrivateKey yields null
        // and the signing call fails.
        using (RSA privateKeyClear = privateKey.GetRSAPrivateKey())
        {
            // The signed bytes are the UTF-8 form of the encoded parameter string, which has to
            // match byte for byte the query built below, minus the Signature parameter.
            sig = Convert.ToBase64String(privateKeyClear.SignData(new UTF8Encoding().GetBytes(payloadWrapper.ToString().UrlEncodeUpperCase()), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        // Do a second time for the final query string.
        NameValueCollection queryStringWrapper = HttpUtility.ParseQueryString("");
        queryStringWrapper.Add(this.Type, b64SamlRequest);
        if (!String.IsNullOrEmpty(relayState))
        {
            queryStringWrapper.Add("RelayState", relayState);
        }
        queryStringWrapper.Add("SigAlg", "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");
        queryStringWrapper.Add("Signature", sig);

        // Setting Query on the UriBuilder replaces any query that httpAddress already had.
        return new UriBuilder(new Uri(httpAddress)) { Query = queryStringWrapper.ToString().UrlEncodeUpperCase() }.ToString();
    }

    /// <summary>
    /// Signs with the SP certificate named by its signing thumbprint and inserts the signature
    /// directly after the first saml:Issuer element, where the SAML schema places ds:Signature. The
    /// document is changed in place and also returned. A SecurityException is thrown when no Issuer
    /// element exists.
    /// </summary>
    protected XmlDocument SignDocument(XmlDocument doc, ISamlSpMetadata spMetadata)
    {
        var signingCert = spMetadata.GetCertificateByThumbprint(spMetadata.X509SigningCertificateThumbPrint);
        var signature = SignatureHelper.CreateXmlDigitalSignature(doc, signingCert, this.ExcludeKeyInfo);

        XmlNodeList nodeList = doc.DocumentElement!.GetElementsByTagName("Issuer", "urn:oasis:names:tc:SAML:2.0:assertion");

        if (nodeList == null || nodeList.Count == 0)
        {
            throw new System.Security.SecurityException("Issuer in XML documentent is missing!");
        }

        // ImportNode makes doc the owner of the signature element, which InsertAfter requires.
        nodeList[0]!.ParentNode!.InsertAfter(doc.ImportNode(signature, true), nodeList[0]);
        new SecurityLog(nameof(SamlWebBrowserSso)).ReportDebug("SignRequestDone");
        return doc;
    }

    /// <summary>
    /// Prefixing "id" keeps the value a valid xs:ID, which may not begin with a digit, whatever
    /// characters the generated key starts with.
    /// </summary>
    protected String GenerateId()
    {
        return "id" + new Crypto().GenerateKey(128);
    }
}
