/*
 * Master page that decorates every content page during initialisation: it adds desktop head
 * markup, registers client script for a semi-transparent loading overlay, and adds an info panel
 * control to the form. The overlay script is attached to window.onbeforeunload, so navigating away
 * shows the overlay after a short delay, and a startup script hides it again once the next page
 * loads. The overlay and the info panel are each added inside try/catch, so a page without a
 * server form still renders, just without them.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using PRIVITIA.Welfare.Common.Reflection;

namespace PRIVITIA.Welfare.Common.Web
{
    public class DesktopMasterPage : BaseMasterPage
    {
        protected override void OnInit(EventArgs e)
        {
            // The head is written only when the page has a server-side head element; its markup
            // comes from DesktopScriptManager and needs the ExecutionContext, whose getter throws
            // if none is found.
            if (this.Page.Header != null)
            {
                this.Page.Header.Controls.Add(new LiteralControl(DesktopScriptManager.CreateDesktopHead(this.ExecutionContext)));
            }
            AddLoadingLayer();
            AddInfoPanel();
            base.OnInit(e);
        }

        protected void AddLoadingLayer()
        {
            //For mode info look at this link : http://aspalliance.com/962_How_to_Create_Page_Loading_Delay_Messages_with_the_ASPNET_UpdatePanel_Control.6
            StringBuilder sb = new StringBuilder();

            // On unload, timer waits 500 ms and then tries top.ShowDisabledLayer so the overlay
            // appears in the topmost frame, falling back to this window's own function when the
            // top window lacks it or cannot be reached. Showing the overlay also schedules a hide
            // after 10000 ms, so a navigation that never completes does not cover the screen
            // indefinitely.
            sb.AppendLine("<script language='javascript'>                                   ");
            sb.AppendLine("window.onbeforeunload = timer;                                   ");
            sb.AppendLine("function timer()                                                 ");
            sb.AppendLine("{                                                                ");
            sb.AppendLine("  setTimeout('TryShowDisabledLayer()',500);                      ");
            sb.AppendLine("}                                                                ");
            sb.AppendLine("function TryShowDisabledLayer()                                  ");
            sb.AppendLine("{                                                                ");
            sb.AppendLine(" try                                                             ");
            sb.AppendLine(" {                                                               ");
            sb.AppendLine("   top.ShowDisabledLayer();                                      ");
            sb.AppendLine(" }                                                               ");
            sb.AppendLine(" catch(er)                                                       ");
            sb.AppendLine(" {                                                               ");
            sb.AppendLine("   try{ShowDisabledLayer()}catch(er){};                                          ");
            sb.AppendLine(" }                                                               ");
            sb.AppendLine("}                                                                ");
            sb.AppendLine("function TryHideDisabledLayer()                                  ");
            sb.AppendLine("{                                                                ");
            sb.AppendLine(" try                                                             ");
            sb.AppendLine(" {                                                               ");
            sb.AppendLine("   top.HideDisabledLayer();                                      ");
            sb.AppendLine(" }                                                               ");
            sb.AppendLine(" catch(er)                                                       ");
            sb.AppendLine(" {                                                               ");
            sb.AppendLine("   try{HideDisabledLayer()}catch(er){};                          ");
            sb.AppendLine(" }                                                               ");
            sb.AppendLine("}                                                                ");
            sb.AppendLine("function ShowDisabledLayer()                                     ");
            sb.AppendLine("{                                                                ");
            sb.AppendLine(" document.getElementById('LoadingLayer').style.display='inline'; ");
            sb.AppendLine(" AutoHideDisabledLayer();                                        ");
            sb.AppendLine("}                                                                ");
            sb.AppendLine("function HideDisabledLayer()                                     ");
            sb.AppendLine("{                                                                ");
            sb.AppendLine(" if(document.getElementById('LoadingLayer').style.display == 'inline') ");
            sb.AppendLine("   document.getElementById('LoadingLayer').style.display='none'; ");
            sb.AppendLine("}                                                                ");
            sb.AppendLine("function AutoHideDisabledLayer()                                 ");
            sb.AppendLine("{                                                                ");
            sb.AppendLine("  setTimeout('TryHideDisabledLayer()',10000);                    ");
            sb.AppendLine("}                                                                ");
            sb.AppendLine("</script>                                                        ");
            // Script registrations are keyed by the BasePage type plus a key string, so a repeated
            // registration with the same type and key in one request is ignored.
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(BasePage), "startup", sb.ToString());
            // The startup script runs when the new page loads and hides any overlay the previous
            // page left visible, in the top window or in this one.
            this.Page.ClientScript.RegisterStartupScript(typeof(BasePage), "onload", "<script language='javascript'>TryHideDisabledLayer();</script>");
            
            Panel layer = new Panel();
            HtmlTable table = new HtmlTable();
            HtmlTableRow row = new HtmlTableRow();
            HtmlTableCell cell = new HtmlTableCell();
            // Covers the whole viewport above ordinary content (z-index 1001) at 50% opacity,
            // given in three forms for different browsers, and starts hidden; the script toggles
            // display between none and inline.
            layer.Attributes.Add("style", "position:absolute; top:0px; left:0px; z-index:1001; cursor:wait; width:100%; height:100%; text-align:center; vertical-align:middle; filter:alpha(opacity=50); -moz-opacity:.50; opacity:.50; display:none; background-color:White;");
            // The client script looks this element up by the id LoadingLayer.
            layer.ID = "LoadingLayer";
            table.Border = 0;
            table.Attributes.Add("style", "width:100%; height:100%;");
            cell.Attributes.Add("style", "text-align:center; vertical-align:middle;");
            // The inner table centres the loading image next to an empty cell with id
            // LoadingLayerMessage; this script never fills it, so only the image shows.
            cell.Controls.Add(new LiteralControl("<table style='margin-left:auto; margin-right:auto;'><tr><td><img alt='' src='PRIVITIA.Welfare.Common.Web.Controls.Resource.aspx?Resource=loading.gif'/></td><td id='LoadingLayerMessage'></td></tr></table>"));
            row.Controls.Add(cell);
            table.Controls.Add(row);
            layer.Controls.Add(table);
            // Adding fails when the page has no server form, because Page.Form is null; the
            // exception is swallowed and the page renders without the overlay.
            try
            {
                this.Page.Form.Controls.Add(layer);
            }
            catch
            {

            }
        }

        protected void AddInfoPanel()
        {
            try
            {
                // The InfoPanel control is created from its assembly-qualified type name at
                // runtime; a null result or any exception leaves the page without an info panel.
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
       
    }
}
