/*
 * Base page that, depending on three switches set in the constructor, adds an info panel control
 * at initialisation and, at pre-render, writes desktop head markup and installs a loading overlay.
 * The overlay's text and auto-hide delay are stored in hidden form fields, so the client script
 * reads the values current at the moment the user navigates away, and client functions can change
 * them without a postback. Helper methods add meta tags, stylesheet links and script references to
 * the page head.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PRIVITIA.Welfare.Common.Reflection;
using System.Web.UI.HtmlControls;

namespace PRIVITIA.Welfare.Common.Web
{
    public class DesktopPage : BasePage
    {
        private bool _addDesktopHead;

        /// <summary>
        /// Each switch is a virtual property backed by a field set in the constructor, so a
        /// subclass can either pass false to the three-argument constructor or override the getter.
        /// </summary>
        protected virtual bool AddDesktopHead
        {
            get { return _addDesktopHead; }
            set { _addDesktopHead = value; }
        }

        private bool _addLoadingLayerToPage;

        protected virtual bool AddInfoPanelToPage
        {
            get { return _addInfoPanelToPage; }
            set { _addInfoPanelToPage = value; }
        }

        protected virtual bool AddLoadingLayerToPage
        {
            get { return _addLoadingLayerToPage; }
            set { _addLoadingLayerToPage = value; }
        }

        private bool _addInfoPanelToPage;


        /// <summary>
        /// Text shown beside the loading image; it is copied into the hidden field
        /// LoadingLayerMessageHidden at pre-render, so it must be set before then. An empty string
        /// shows the image alone.
        /// </summary>
        protected string m_loadingLayerMessage = string.Empty;
        public virtual string LoadingLayerMessage
        {
            get
            {
                return m_loadingLayerMessage;
            }
            set
            {
                m_loadingLayerMessage = value;
            }
        }
        /// <summary>
        /// Auto-hide delay in milliseconds, kept as a string because it is written verbatim into a
        /// hidden field and handed to setTimeout; the default hides the overlay after 15 seconds.
        /// </summary>
        protected string m_loadingLayerAutoHideInterval = "15000";
        public virtual string LoadingLayerAutoHideInterval
        {
            get
            {
                return m_loadingLayerAutoHideInterval;
            }
            set
            {
                m_loadingLayerAutoHideInterval = value;
            }
        }
        /// <summary>
        /// The default turns on head markup, loading overlay and info panel alike.
        /// </summary>
        public DesktopPage(): this(true, true, true)
        { }
        /// <summary>
        /// The first argument sets AddDesktopHead, the switch for the head markup produced by
        /// DesktopScriptManager.
        /// </summary>
        public DesktopPage(bool addCssToHeader, bool addLoadingLayerToPage, bool addInfoPanelToPage){
            _addDesktopHead = addCssToHeader;
            _addLoadingLayerToPage = addLoadingLayerToPage;
            _addInfoPanelToPage = addInfoPanelToPage;
        }

        protected override void OnInit(EventArgs e)
        {
            if (AddInfoPanelToPage)
            {
                AddInfoPanel();
            }

            base.OnInit(e);

        }

        /// <summary>
        /// Head markup and overlay are added at PreRender, after Load and control events, so
        /// LoadingLayerMessage and LoadingLayerAutoHideInterval values set there are the ones
        /// written into the hidden fields.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (AddDesktopHead)
            {
                OnAddDesktopHead();
            }

            if (AddLoadingLayerToPage)
            { 
                AddLoadingLayer(); 
            }

            base.OnPreRender(e);
        }

        protected virtual void OnAddDesktopHead()
        {
            // Requires a server-side head, since Page.Header is dereferenced directly, and a
            // resolvable ExecutionContext, whose getter throws otherwise.
            this.Page.Header.Controls.Add(new LiteralControl(DesktopScriptManager.CreateDesktopHead(this.ExecutionContext)));
        }
        protected virtual void AddLoadingLayer()
        {
            //For mode info look at this link : http://aspalliance.com/962_How_to_Create_Page_Loading_Delay_Messages_with_the_ASPNET_UpdatePanel_Control.6
            StringBuilder sb = new StringBuilder();

            // On unload, timer reads the interval and message from the hidden fields and after 500
            // ms asks the top window to show its overlay, falling back to this window.
            // ShowDisabledLayer writes the message into LoadingLayerMessage, shows the overlay and
            // keeps the auto-hide timer handle in TimerId.
            sb.AppendLine("<script language='javascript' type='text/javascript'>                          ");
            // The CDATA markers keep the script valid when the page is parsed as XHTML, while the
            // leading // hides them from the JavaScript parser.
            sb.AppendLine("// <![CDATA[                                                                   ");
            sb.AppendLine("window.onbeforeunload = timer;                                                 ");
            sb.AppendLine("function timer()                                                               ");
            sb.AppendLine("{                                                                              ");
            sb.AppendLine(" try                                                                           ");
            sb.AppendLine(" {                                                                             ");
            // The hidden field value is a string; setTimeout converts it to a number, so '15000'
            // hides after 15 seconds.
            sb.AppendLine("   AutoHideInterval = document.getElementById('LoadingLayerAutoHideIntervalHidden').value; ");
            sb.AppendLine("   Message = document.getElementById('LoadingLayerMessageHidden').value;       ");
            // The string given to setTimeout is evaluated in global scope, which is why
            // AutoHideInterval and Message are assigned without var: they become globals the
            // delayed call can see.
            sb.AppendLine("   setTimeout('TryShowDisabledLayer(AutoHideInterval,Message)',500);           ");
            sb.AppendLine(" }                                                                             ");
            sb.AppendLine(" catch(er) {}                                                                  ");
            sb.AppendLine("}                                                                              ");
            sb.AppendLine("function TryShowDisabledLayer(AutoHideInterval, Message)                       ");
            sb.AppendLine("{                                                                              ");
            sb.AppendLine(" try                                                                           ");
            sb.AppendLine(" {                                                                             ");
            sb.AppendLine("   top.ShowDisabledLayer(AutoHideInterval, Message);                           ");
            sb.AppendLine(" }                                                                             ");
            sb.AppendLine(" catch(er)                                                                     ");
            sb.AppendLine(" {                                                                             ");
            sb.AppendLine("   try{ShowDisabledLayer(AutoHideInterval, Message)}catch(er){};               ");
            sb.AppendLine(" }                                                                             ");
            sb.AppendLine("}                                                                              ");
            sb.AppendLine("function TryHideDisabledLayer()                                                ");
            sb.AppendLine("{                                                                              ");
            sb.AppendLine(" try                                                                           ");
            sb.AppendLine(" {                                                                             ");
            sb.AppendLine("   top.HideDisabledLayer();                                                    ");
            sb.AppendLine(" }                                                                             ");
            sb.AppendLine(" catch(er)                                                                     ");
            sb.AppendLine(" {                                                                             ");
            sb.AppendLine("   try{HideDisabledLayer()}catch(er){};                                        ");
            sb.AppendLine(" }                                                                             ");
            sb.AppendLine("}                                                                              ");
            sb.AppendLine("function ShowDisabledLayer(AutoHideInterval, Message)                           ");
            sb.AppendLine("{                                                                              ");
            sb.AppendLine("  document.getElementById('LoadingLayerMessage').innerHTML = Message;          ");
            sb.AppendLine("  document.getElementById('LoadingLayer').style.display='inline';              ");
            sb.AppendLine("  AutoHideDisabledLayer(AutoHideInterval);                                     ");
            sb.AppendLine("}                                                                              ");
            sb.AppendLine("var TimerId = 0;                                                               ");
            sb.AppendLine("function HideDisabledLayer()                                                   ");
            sb.AppendLine("{                                                                              ");
            // Cancels the pending auto-hide stored in TimerId and empties the message, so the next
            // show starts from blank text.
            sb.AppendLine("  clearTimeout(TimerId);                                                       ");
            sb.AppendLine("  document.getElementById('LoadingLayerMessage').innerHTML = '';               ");
            sb.AppendLine("  if(document.getElementById('LoadingLayer').style.display == 'inline')        ");
            sb.AppendLine("    document.getElementById('LoadingLayer').style.display='none';              ");
            sb.AppendLine("}                                                                              ");
            sb.AppendLine("function AutoHideDisabledLayer(AutoHideInterval)                               ");
            sb.AppendLine("{                                                                              ");
            sb.AppendLine("  TimerId = setTimeout('HideDisabledLayer()',AutoHideInterval );               ");
            sb.AppendLine("}                                                                              ");
            
            // SetLoadingLayerText and SetLoadingLayerAutoHideInterval let client code change what
            // the next unload shows by rewriting the hidden fields; errors such as a missing field
            // are ignored.
            sb.AppendLine("function SetLoadingLayerText(text)                                             ");
            sb.AppendLine("{                                                                              ");
            sb.AppendLine(" try                                                                           ");
            sb.AppendLine(" {                                                                             ");
            sb.AppendLine("    document.getElementById('LoadingLayerMessageHidden').value = text;         ");
            sb.AppendLine(" }                                                                             ");
            sb.AppendLine(" catch(er)                                                                     ");
            sb.AppendLine(" {                                                                             ");
            sb.AppendLine(" }                                                                             ");
            sb.AppendLine("}                                                                              ");
            
            sb.AppendLine("function SetLoadingLayerAutoHideInterval(millisec)                             ");
            sb.AppendLine("{                                                                              ");
            sb.AppendLine(" try                                                                           ");
            sb.AppendLine(" {                                                                             ");
            sb.AppendLine("    document.getElementById('LoadingLayerAutoHideIntervalHidden').value = millisec; ");
            sb.AppendLine(" }                                                                             ");
            sb.AppendLine(" catch(er)                                                                     ");
            sb.AppendLine(" {                                                                             ");
            sb.AppendLine(" }                                                                             ");
            sb.AppendLine("}                                                                              ");
            sb.AppendLine("// ]]>                                                                         ");
            sb.AppendLine("</script>                                                                      ");

            // Script finds both hidden fields by id, so these IDs must match the ones used in
            // timer and in the two setter functions.
            HiddenField hidden = new HiddenField();
            hidden.ID = "LoadingLayerMessageHidden";
            hidden.Value = LoadingLayerMessage;
            // Without a server form no hidden fields are added; timer's lookup then throws inside
            // its try block, so no overlay appears on unload.
            if (this.Form != null)
            {
                try
                {
                    this.Form.Controls.Add(hidden);
                }
                catch { }
            }


            HiddenField hidden2 = new HiddenField();
            hidden2.ID = "LoadingLayerAutoHideIntervalHidden";
            hidden2.Value = LoadingLayerAutoHideInterval;
            if (this.Form != null)
            {
                try
                {
                    this.Form.Controls.Add(hidden2);
                }
                catch { }
            }
            
            // A startup script is emitted at the end of the form, after the hidden fields in the
            // markup; duplicate registrations under the same type and key are ignored.
            this.ClientScript.RegisterStartupScript(typeof(BasePage), "startup", sb.ToString());

            sb = new StringBuilder();
            sb.AppendLine("<script language='javascript' type='text/javascript'>            ");
            sb.AppendLine("// <![CDATA[ ");
            sb.AppendLine("TryHideDisabledLayer(); ");
            sb.AppendLine("// ]]> ");
            sb.AppendLine("</script>");
            // Runs on every load of a page built on this class, hiding any overlay left by the
            // previous page in the top window or this one.
            this.ClientScript.RegisterStartupScript(typeof(BasePage), "onload", sb.ToString());

            Panel layer = new Panel();
            HtmlTable table = new HtmlTable();
            HtmlTableRow row = new HtmlTableRow();
            HtmlTableCell cell = new HtmlTableCell();
            // Same full-screen overlay as the master page's, but at 80% opacity, with black text
            // and a LoadingLayer CSS class on the cell for themes to style.
            layer.Attributes.Add("style", "position:absolute; top:0px; left:0px; z-index:1001; cursor:wait; width:100%; height:100%; text-align:center; vertical-align:middle; filter:alpha(opacity=80); -moz-opacity:.80; opacity:.80; display:none; background-color:White;");
            layer.ID = "LoadingLayer";
            table.Border = 0;
            table.Attributes.Add("style", "width:100%; height:100%;");
            cell.Attributes.Add("style", "text-align:center; vertical-align:middle; color:Black");
            cell.Attributes.Add("class", "LoadingLayer");
            cell.Controls.Add(new LiteralControl("<table style='margin-left:auto; margin-right:auto;'><tr><td><img alt='' src='PRIVITIA.Welfare.Common.Web.Controls.Resource.aspx?Resource=loading.gif'/></td><td id='LoadingLayerMessage'></td></tr></table>"));
            row.Controls.Add(cell);
            table.Controls.Add(row);
            layer.Controls.Add(table);
            // The swallowed failure, for example with no server form, leaves the page without the
            // visible overlay while the scripts remain registered.
            try
            {
                this.Page.Form.Controls.Add(layer);
            }
            catch
            {

            }
        }
        
        protected virtual void AddInfoPanel()
        {
            try
            {
                // InfoPanel is created from its type name at runtime; if it cannot be created the
                // result is null or an exception, and either way the page continues without it.
                Control infoControl = TypeInstanciator<Control>.CreateInstance("PRIVITIA.Welfare.Common.Web.Controls.InfoPanel, PRIVITIA.Welfare.Common.Web.Controls");
                if (infoControl != null)
                {
                    this.Page.Form.Controls.Add(infoControl);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Appends a meta element to the end of the head; needs a server-side head.
        /// </summary>
        protected void AddMetaTag(string metaName, string metaContent)
        {
            HtmlMeta meta = new HtmlMeta() { Name = metaName, Content = metaContent };
            this.Page.Header.Controls.Add(meta);
        }

        /// <summary>
        /// Appends a stylesheet link to the end of the head; the URL is used as given, with no '~/'
        /// resolution.
        /// </summary>
        protected void AddCssFileLink(string cssUrl)
        {
            HtmlLink link = new HtmlLink();
            link.Href = cssUrl;
            link.Attributes.Add("rel", "stylesheet");
            link.Attributes.Add("type", "text/css");
            this.Page.Header.Controls.Add(link);
        }

        public void AddJavascript(string javascriptUrl)
        {
            AddJavascript(javascriptUrl, false);
        }
        /// <summary>
        /// Only application-relative paths starting with '~/' are resolved, e.g. '~/js/app.js'
        /// becomes '/MyApp/js/app.js' in an application rooted at /MyApp; other URLs are written
        /// unchanged.
        /// </summary>
        protected void AddJavascript(string javascriptUrl, bool addAtFirstPosition)
        {
            if (javascriptUrl.StartsWith("~/"))
                javascriptUrl = this.Page.ResolveUrl(javascriptUrl);
            HtmlGenericControl script = new HtmlGenericControl();
            script.TagName = "script";
            script.Attributes.Add("type", "text/javascript");
            script.Attributes.Add("src", javascriptUrl);
            // Inserting at index 0 puts this script ahead of everything already in the head, so it
            // loads before scripts and links added earlier.
            if (addAtFirstPosition)
            {
                this.Page.Header.Controls.AddAt(0,script);
            }
            else
            {
                this.Page.Header.Controls.Add(script);
            }
        }
    }
}
