/*
 * Tests of the client half and the code viewer on the running site: the master page's web
 * resources (J4), the viewer in headless Chromium and its language cookie (J6), and the callback
 * that returns each file coloured, with its error paths (J7).
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Samples.Precompiled.Tests
{
    /// <summary>
    /// Uses the same shared server as SiteTests, through the "site" collection.
    /// </summary>
    [Collection("site")]
    public class ViewerTests
    {
        private readonly Site site;

        public ViewerTests(Site site)
        {
            this.site = site;
        }

        private string GetResource(string url)
        {
            // URLs taken from the HTML carry "&amp;" between query parameters, so they are decoded
            // before being requested.
            return site.Get(WebUtility.HtmlDecode(url));
        }

        /// <summary>
        /// Posts the viewer's callback as Main.js does through codeViewerCallBack: the page's form
        /// fields, __CALLBACKID and the row index as __CALLBACKPARAM.
        /// </summary>
        private string Callback(string page, string index)
        {
            // Each call fetches the page again for a fresh view state. No cookie is carried over,
            // so the callback runs with the default language.
            string html = site.Get(page);
            string viewState = Regex.Match(html, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
            // The callback id is escaped because of its "$". The index is sent as given, so a
            // non-numeric or out-of-range value reaches the server unchanged.
            return site.Post(page, "__VIEWSTATE=" + Uri.EscapeDataString(viewState)
                + "&__CALLBACKID=" + Uri.EscapeDataString("ctl00$codeViewer") + "&__CALLBACKPARAM=" + index);
        }

        [Fact]
        public void MasterPage_ServesEmbeddedStylesheetScriptAndImages()
        {
            string html = site.Get("/Demo_DataBinding.aspx");

            // The stylesheet link is fetched, and LastContentType then describes that response.
            Assert.Contains(".codeTab_Selected", GetResource(Regex.Match(html, "<link rel=\"Stylesheet\" href=\"([^\"]*)\"").Groups[1].Value));
            Assert.Equal("text/css", site.LastContentType);
            // Fetches every script and expects exactly one of them to define setSCVFileID. Single
            // throws if none or several do.
            string script = Regex.Matches(html, "<script src=\"([^\"]*)\"").Cast<Match>()
                .Select(m => GetResource(m.Groups[1].Value)).Single(s => s.Contains("function setSCVFileID("));
            // The border image URLs are put into preCachePageBorders when the script is served.
            Assert.Contains("function preCachePageBorders()", script);
            // No "<%" may be left, which shows that every substitution expression in the script
            // was replaced when it was served.
            Assert.DoesNotContain("<%", script);
            // Each border image must be served as a GIF, and its decoded URL must appear in the
            // script, so the script pre-caches the same URLs the page shows.
            foreach (Match img in Regex.Matches(html, "<img src=\"([^\"]*WebResource[^\"]*)\""))
            {
                GetResource(img.Groups[1].Value);
                Assert.Equal("image/gif", site.LastContentType);
                Assert.Contains(WebUtility.HtmlDecode(img.Groups[1].Value), script);
            }
            site.Get("/images/pix.gif");
        }

        [Fact]
        public void MasterPage_PreCachesBordersOnlyOnTreeViewPath()
        {
            Assert.Contains("preCachePageBorders();", site.Get("/quickstart/treeview.aspx"));
            Assert.DoesNotContain("preCachePageBorders();", site.Get("/quickstart/default.aspx?doc=treeview"));
        }

        [Fact]
        public void Viewer_ShowsColouredPageSourceInBrowser()
        {
            // Gives each run its own browser profile, which is deleted once the browser has
            // exited.
            string profile = Path.Combine(Path.GetTempPath(), "scv-chromium-" + Guid.NewGuid());
            // The virtual time budget gives the page's scripts, including the viewer's callback,
            // up to 15 s of virtual time before "--dump-dom" prints the DOM. The other flags keep
            // the browser from making network traffic of its own.
            var start = new ProcessStartInfo("chromium", "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run"
                + " --disable-background-networking --disable-component-update --disable-sync --user-data-dir=" + profile
                + " --virtual-time-budget=15000 --dump-dom " + site.BaseUrl + "/Demo_DataBinding.aspx");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            string dom;
            using (Process chromium = Process.Start(start))
            {
                // Standard error is drained asynchronously while standard output is read to the
                // end, so neither pipe can fill and stall the browser.
                chromium.ErrorDataReceived += (s, e) => { };
                chromium.BeginErrorReadLine();
                dom = chromium.StandardOutput.ReadToEnd();
                chromium.WaitForExit();
            }
            Directory.Delete(profile, true);

            // Coloured page source inside the code div shows that the callback finished in the
            // browser and filled tab 0.
            Assert.Matches("<div style=\"width: 1300px;\" id=\"scvCodeDiv\"><pre class=\"coloredcode\"><span class=\"dir\">&lt;%</span>", dom);
            Assert.Contains("id=\"loadingSCVDiv\" style=\"display: none;\"", dom);
            // Tab 0 starts selected.
            Assert.Contains("<td id=\"tab_0_td\" class=\"codeTab codeTab_Selected\" style=\"\">", dom);
            // Tab 3, which the callback test shows holds a VB file, stays hidden while language 0
            // is chosen. The optional space allows for either style serialization.
            Assert.Matches("<td id=\"tab_3_td\" class=\"codeTab\" style=\"display: ?none;\">", dom);
        }

        [Fact]
        public void Viewer_LanguageCookieChoosesStartLanguageOnlyWhenVbCopyExists()
        {
            // No cookie gives language 0, and "1" chooses 1. A non-numeric value falls back to 0.
            // The file-system demo, which the test name implies has no VB copy, stays at 0 even
            // with the cookie. A page without the viewer emits no callback script.
            Assert.Contains("setSCVLangID(0); setSCVFileID(null);", site.Get("/Demo_DataBinding.aspx"));
            Assert.Contains("setSCVLangID(1); setSCVFileID(null);", site.Get("/Demo_DataBinding.aspx", null, "SCVLangID=1"));
            Assert.Contains("setSCVLangID(0); setSCVFileID(null);", site.Get("/Demo_DataBinding.aspx", null, "SCVLangID=x"));
            Assert.Contains("setSCVLangID(0); setSCVFileID(null);", site.Get("/Demo_FileSystem.aspx", null, "SCVLangID=1"));
            Assert.DoesNotContain("codeViewerCallBack", site.Get("/quickstart/default.aspx"));
        }

        [Fact]
        public void Callback_ReturnsEachTabsFileColoured()
        {
            // On the data-binding demo, indexes 0 to 4 give the page, its C# code-behind, the XML
            // data, the VB page and the VB code-behind, each with its own highlighter.
            Assert.Contains("<span class='dir'>&lt;%</span><span class='attrv'>@</span><span class='tag'> Page</span>", Callback("/Demo_DataBinding.aspx", "0"));
            Assert.Contains("<span class='kwd'>public partial class</span> Demo_DataBinding", Callback("/Demo_DataBinding.aspx", "1"));
            Assert.Contains("&lt;<span class='tag'>catalog</span>&gt;", Callback("/Demo_DataBinding.aspx", "2"));
            Assert.Contains("<span class='attrv'>\"VB\"</span>", Callback("/Demo_DataBinding.aspx", "3"));
            Assert.Contains("<span class='cmt'>' Show the categories with their products</span>", Callback("/Demo_DataBinding.aspx", "4"));
            // The code-behind calls FileSystemNodes.AddNodes, so App_Code/FileSystemNodes.cs is tab 2.
            Assert.Contains("<span class='kwd'>public static class</span> FileSystemNodes", Callback("/Demo_FileSystem.aspx", "2"));
        }

        [Fact]
        public void Callback_IndexOutsideFilesEndsInErrorCallback()
        {
            // The file-system demo has tabs 0 to 2 only. Index 3 gives a reply starting with "e",
            // and the page wires its callback to an error function that shows an alert.
            Assert.StartsWith("e", Callback("/Demo_FileSystem.aspx", "3"));
            Assert.Contains("WebForm_DoCallback('ctl00$codeViewer',arg,callback,null,function() { alert('error'); },false)", site.Get("/Demo_FileSystem.aspx"));
        }
    }
}
