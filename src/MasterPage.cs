/*
 * Master page code for the samples site. It attaches the embedded stylesheet and script, shows the
 * code viewer only on demo pages, and styles or rewrites menu links before they render. Static
 * helpers map between a quickstart page URL and its default.aspx?doc= form; the request hook uses
 * them to transfer requests and IsUrlPage to find the menu item for the current request.
 * rMenu_ItemDataBound highlights that item and binds rSections to its sections.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;

namespace Samples.Precompiled
{
    public class MasterPage : System.Web.UI.MasterPage
    {
        protected Repeater rSourceCode;
        protected Repeater rSourceCodeTabs;
        protected Repeater rSections;
        protected XmlDataSource xdsMenu;

    protected CodeViewer codeViewer;

        #region Manage "get resource code from Assemblies" feature
        /// <summary>
        /// The lookup name is the namespace, a dot, then name, so Main.css becomes
        /// Samples.Precompiled.Main.css.
        /// </summary>
        protected static string GetResource(string name){
            string resource;

            using(Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(MasterPage).Namespace + "." + name)) {

                StreamReader reader = new StreamReader(resourceStream);
                resource = reader.ReadToEnd();
                reader.Close();
            }

            return resource;
        }
        #endregion

   	    protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Set CSS
            HtmlControl l = new  HtmlGenericControl("link");
            l.Attributes["rel"] = "Stylesheet";
            l.Attributes["href"] = this.Page.ClientScript.GetWebResourceUrl(typeof(MasterPage), "Samples.Precompiled.Main.css");
            this.Page.Header.Controls.Add(l);

            // register client scripts
            this.Page.ClientScript.RegisterClientScriptInclude("Samples.Precompiled.Main.js", this.Page.ClientScript.GetWebResourceUrl(typeof(MasterPage), "Samples.Precompiled.Main.js"));

            // FilePath, not Path: under Mono, Server.Transfer sets Path to the target page, while
            // FilePath keeps the requested one.
            if(this.Request.FilePath.ToLower().Contains("treeview.aspx")){
                this.Page.ClientScript.RegisterClientScriptBlock(GetType(), "preCachePageBorders", "preCachePageBorders();", true);
            }

            // Init runs before the viewer's OnLoad, which builds its file list only when Visible
            // is true.
            codeViewer.Visible = IsSourceCodePage;
        }

        protected void hl_PreRender(object sender, System.EventArgs e)
        {
            HyperLink hl = (HyperLink)sender;
            // Absolute http links get external styling and open in a new window. When Is9Rays
            // holds, links ending in /default.aspx are cut to their folder. Otherwise quickstart
            // page links are rewritten to the default.aspx?doc= form.
            if (hl.NavigateUrl.StartsWith("http://"))
            {
                hl.CssClass = "external altColor";
                hl.Attributes["onclick"] = "this.target='_blank'; return true";
            }
            else if (Is9Rays(this.Context))
            {
                if (hl.NavigateUrl.ToLower().EndsWith("/default.aspx"))
                {
                    // Example: /quickstart/default.aspx becomes /quickstart/.
                    hl.NavigateUrl = hl.NavigateUrl.Substring(0, hl.NavigateUrl.Length - "default.aspx".Length);
                }
            }
            else
            {
                hl.NavigateUrl = GetLocalUrlIfAny(hl.NavigateUrl);
            }
        }

        private bool IsSourceCodePage
        {
            get
            {
                // Any path containing Demo_, in any case, counts as a demo page.
                return Regex.IsMatch(this.Request.Path, @"Demo_", RegexOptions.IgnoreCase);
            }
        }

        private bool IsCurrentFilePath(XmlAttribute attr)
        {
            return attr.Value == this.Request.AppRelativeCurrentExecutionFilePath;
        }

        /// <summary>
        /// Transfers only when rewriting changes the raw URL; a default.aspx URL is never changed.
        /// </summary>
        public static void TransferIfRequired(HttpContext context)
        {
            string transferUrl = GetLocalUrlIfAny(context.Request.RawUrl);
            if (transferUrl != context.Request.RawUrl)
            {
                context.Server.Transfer(transferUrl);
            }
        }

        private static string GetLocalUrlIfAny(string url)
        {
            // The lookahead skips names starting with default. Example:
            // /QuickStart/Demo_Basic.aspx?x=1 becomes /quickstart/default.aspx?doc=demo_basic,
            // with the trailing query dropped and the result lower-cased.
            if (Regex.IsMatch(url, @".*/quickstart/((?!default)[a-z0-9_-]+)\.(aspx|xml).*", RegexOptions.IgnoreCase))
            {
                return Regex.Replace(url, @"/quickstart/((?!default)[a-z0-9_-]+)\.(aspx|xml)(.*)", "/quickstart/default.aspx?doc=$1", RegexOptions.IgnoreCase).ToLower();
            }
            else
            {
                return url;
            }
        }

        public static string Get9RaysUrlIfAny(string url)
        {
            // Text after the doc value is kept, so /quickstart/default.aspx?doc=demo_basic&a=1
            // becomes /quickstart/demo_basic.aspx&a=1. This is why IsUrlPage also accepts an &
            // after a page URL.
            if (Regex.IsMatch(url, @".*/quickstart/default\.aspx\?doc=([a-z0-9_-]+).*", RegexOptions.IgnoreCase))
            {
                return Regex.Replace(url, @"/quickstart/default\.aspx\?doc=([a-z0-9_-]+)", "/quickstart/$1.aspx", RegexOptions.IgnoreCase).ToLower();
            }
            else
            {
                return url;
            }
        }

        public static bool Is9Rays(HttpContext context)
        {
            // True only for one specific host name and when the application folder holds
            // Global.asax.
            return context.Request.Url.Host == "www.alvatix.net" && File.Exists(Path.Combine(context.Request.PhysicalApplicationPath, "Global.asax"));
        }

        protected bool IsUrlPage(string url)
        {
            // The raw URL is lower-cased and mapped back to page form before comparing. Example:
            // /app/quickstart/default.aspx?doc=demo_basic matches ~/quickstart/demo_basic.aspx
            // under /app, as do ?x=1 and &x=1 suffixes.
            string curUrl = this.Request.RawUrl.ToLower();
            curUrl = Get9RaysUrlIfAny(curUrl);

            return curUrl == this.ResolveUrl(url).ToLower()
                || curUrl.StartsWith(this.ResolveUrl(url).ToLower() + "&")
                || curUrl.StartsWith(this.ResolveUrl(url).ToLower() + "?");
        }

        protected void rMenu_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            System.Collections.Generic.List<string> urls = new System.Collections.Generic.List<string>();

            // Init
            foreach (XmlAttribute a in XPathBinder.Select(e.Item.DataItem, "section/link/@url"))
            {
                urls.Add(a.Value);
            }
            // The item's own url is added after its section links, so a match on any of them
            // selects the item.
            urls.Add(XPathBinder.Eval(e.Item.DataItem, "@url", "{0}"));

            //Selected URL
            if (urls.FindIndex(IsUrlPage) != -1)
            {
                ((HtmlControl)e.Item.FindControl("td")).Attributes["class"] = "vMenuItem_Selected";
                // If several items match, rSections ends up bound to the last one's sections.
                this.rSections.DataSource = XPathBinder.Select(e.Item.DataItem, "section");
                this.rSections.DataBind();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Example: title Demo gives "Demo - TreeView Control..."; a null title gives no
            // prefix.
            this.Page.Title = string.Format("{0}TreeView Control for ASP.NET,  Checkboxes, Drag-and-Drop, Context Menu - FlyTreeView",
                this.Page.Title != null ? this.Page.Title + " - ": "");
        }

        protected string GetImgUrl(string resourceName)
        {
            // HTML-encoded because the resource URL joins its query values with & and is written
            // into markup.
            return Server.HtmlEncode(this.Page.ClientScript.GetWebResourceUrl(typeof(MasterPage), "Samples.Precompiled.images." + resourceName));
        }

        protected string PixUrl
        {
            get { return this.ResolveClientUrl("images/pix.gif"); }
        }

        protected string GetGACode()
        {
            // The Google Analytics script is returned only when the host contains the site's
            // domain.
            if (Request.Url.Host.ToLower().Contains("alvatix.net"))
            {
                return @"<script src=""http://www.google-analytics.com/urchin.js"" type=""text/javascript"">
</script>
<script type=""text/javascript"">
_uacct = ""UA-0000000-0"";
urchinTracker();
</script>";
            }
            else
            {
                return "";
            }
        }
    }
}
