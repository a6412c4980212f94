/*
 * Tests of the running site: start (J2), quickstart transfer (J3), menu (J5), title and analytics
 * script, and the Members table (J8).
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Samples.Precompiled.Tests
{
    /// <summary>
    /// Joining the "site" collection gives the constructor the shared Site. Tests in one collection
    /// do not run in parallel.
    /// </summary>
    [Collection("site")]
    public class SiteTests
    {
        /// <summary>
        /// Sent as the Host header so that the site treats the request as coming to its own host.
        /// On that host the tests expect shorter menu links and the analytics script.
        /// </summary>
        private const string OwnHost = "www.alvatix.net";
        private readonly Site site;

        public SiteTests(Site site)
        {
            this.site = site;
        }

        /// <summary>
        /// Joins the text of every selected menu item with commas. An equality check then fails on
        /// no selection (""), as well as on two or more selections ("A,B").
        /// </summary>
        private static string SelectedItem(string html)
        {
            return string.Join(",", Regex.Matches(html, "class=\"vMenuItem_Selected\"><a [^>]*>([^<]*)</a>")
                .Cast<Match>().Select(m => m.Groups[1].Value));
        }

        /// <summary>
        /// Returns the href of the first link whose text is exactly text, or "" if none matches.
        /// The text goes into the pattern unescaped, so it must hold no regex characters.
        /// </summary>
        private static string Href(string html, string text)
        {
            return Regex.Match(html, "href=\"([^\"]*)\">" + text + "</a>").Groups[1].Value;
        }

        private static string Title(string html)
        {
            // Singleline lets "." cross line breaks. The lazy group together with "\s*" trims
            // whitespace around the title.
            return Regex.Match(html, @"<title>\s*(.*?)\s*</title>", RegexOptions.Singleline).Groups[1].Value;
        }

        [Fact]
        public void Start_ServesDemoPageOnMasterPage()
        {
            string html = site.Get("/Demo_FileSystem.aspx");

            // The "ctl00_" prefix on the menu id shows that the page was rendered inside the
            // master page.
            Assert.Contains("ctl00_rMenu", html);
            Assert.Equal("File system demo", SelectedItem(html));
        }

        [Fact]
        public void Transfer_QuickstartAspxAndXmlShowDocButDefaultAspxIsNotTransferred()
        {
            // Three routes must reach the same document: the .aspx page, the .xml file with
            // different casing, and default.aspx with a doc query.
            Assert.Contains("<h1>TreeView</h1>", site.Get("/quickstart/treeview.aspx"));
            Assert.Contains("<h1>TreeView</h1>", site.Get("/quickstart/TreeView.xml"));
            Assert.Contains("<h1>TreeView</h1>", site.Get("/quickstart/default.aspx?doc=treeview"));
            // Transferred to doc=default, this would fail: there is no default.xml.
            Assert.DoesNotContain("<h1>", site.Get("/quickstart/default.aspx"));
        }

        [Fact]
        public void Menu_RewritesQuickstartLinksMarksExternalAndSelectsItemWithSections()
        {
            string html = site.Get("/quickstart/treeview.aspx");

            // treeview.aspx is not the QuickStart page itself, yet it selects that menu item and
            // gets the item's section headings.
            Assert.Equal("QuickStart", SelectedItem(html));
            Assert.Contains("<h4>Getting started</h4>", html);
            // On another host, the page link is rewritten to the doc-query form, and the
            // QuickStart link keeps "default.aspx".
            Assert.Equal("default.aspx?doc=treeview", Href(html, "TreeView"));
            Assert.Equal("default.aspx", Href(html, "QuickStart"));
            // External links get extra classes and an onclick that opens a new window. Its
            // apostrophes are encoded as "&#39;".
            Assert.Contains("class=\"external altColor\" onclick=\"this.target=&#39;_blank&#39;; return true\" href=\"http://www.example.com/aspnet/\"", html);
        }

        [Fact]
        public void Menu_OnOwnHostCutsDefaultAspxAndKeepsPageLinks()
        {
            string html = site.Get("/quickstart/default.aspx?doc=treeview", OwnHost);

            // On the own host this is reversed: "default.aspx" becomes "./", and the doc query
            // becomes the page name. The selection follows the document, even though default.aspx
            // was requested.
            Assert.Equal("./", Href(html, "QuickStart"));
            Assert.Equal("treeview.aspx", Href(html, "TreeView"));
            Assert.Equal("QuickStart", SelectedItem(html));
        }

        [Fact]
        public void Menu_SelectsDemoItemWithoutSections()
        {
            string html = site.Get("/Demo_DataBinding.aspx");

            Assert.Equal("Data binding demo", SelectedItem(html));
            // A demo page has no section headings.
            Assert.DoesNotContain("<h4>", html);
        }

        [Fact]
        public void Title_PageTitleThenMasterSuffix()
        {
            string plain = Title(site.Get("/quickstart/default.aspx"));
            string doc = Title(site.Get("/quickstart/default.aspx?doc=treeview"));

            // The page title comes first, then the master's suffix. TrimStart drops a leading
            // separator from the plain title, e.g. a plain "- Suffix" expects "TreeView - Suffix".
            Assert.Equal("TreeView - " + plain.TrimStart('-', ' '), doc);
            Assert.DoesNotContain("TreeView - ", plain);
        }

        [Fact]
        public void AnalyticsScript_OnlyOnOwnHost()
        {
            // The same page is fetched with and without the own host, so the host is the only
            // difference.
            Assert.Contains("urchinTracker();", site.Get("/Demo_DataBinding.aspx", OwnHost));
            Assert.DoesNotContain("urchin", site.Get("/Demo_DataBinding.aspx"));
        }

        [Fact]
        public void Members_RowPerMemberWithTypeColumn()
        {
            string html = site.Get("/quickstart/default.aspx?doc=treeview");

            // Four rows use the member row colour for the treeview document, so the count follows
            // that document's member list.
            Assert.Equal(4, Regex.Matches(html, "<tr style='background-color: #eeffff'").Count);
            // The type is shown in brackets, and the name and description keep a leading space.
            Assert.Contains("<td>[property]</td><td style='white-space: nowrap'> Nodes</td><td> The root nodes of the tree.</td>", html);
            // A member with no type gets an empty first cell.
            Assert.Contains("<td></td><td style='white-space: nowrap'> TreeNodeBinding</td>", html);
        }

        [Fact]
        public void Members_NoMembersRendersHeaderOnly()
        {
            string html = site.Get("/quickstart/default.aspx?doc=overview");

            // A document with no members still gets the header row, which is followed directly by
            // the table's end.
            Assert.Contains("<td style='width: 1%'></td><td style='font-weight: bold; width: 180px'>Name</td><td style='font-weight: bold;'>Description</td></tr></table>", html);
        }
    }
}
