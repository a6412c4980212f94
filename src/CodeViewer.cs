/*
 * Renders a tabbed source viewer for the current page. On load it builds a table of files: the
 * page's .aspx, its code-behind, extras that page pulls in, and the same set from a sibling
 * vbsamples folder when one exists. Render writes one hidden tab per row plus an empty code area,
 * and PreRender registers client script and picks the language from a cookie. The client asks for
 * a file's highlighted source through an ASP.NET callback whose argument RaiseCallbackEvent stores
 * as a row index and GetCallbackResult reads back.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Samples.Precompiled.SyntaxColoring;

namespace Samples.Precompiled
{
    [ToolboxItem(false)]
    public class CodeViewer : Control, ICallbackEventHandler
    {
        /// <summary>
        /// One row per viewable file with Filename, AbsoluteFilename, LangID (0 for C#, 1 for
        /// VB.NET) and FileID. It is built in OnLoad only while Visible is true, and Render and
        /// GetCallbackResult both read it.
        /// </summary>
        private DataTable _files;
        /// <summary>
        /// Set only when a vbsamples copy of the page exists; it enables the cookie lookup and the
        /// C#/VB.NET selector.
        /// </summary>
        private bool _langAvailable;
        /// <summary>
        /// Language of the page's own files, chosen in CreateFilesList; used when no valid cookie
        /// value is found.
        /// </summary>
        int _defaultLang;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (Visible)
            {
                _files = CreateFilesList();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Defines codeViewerCallBack(arg, callback) so client script can request a file's
            // source; a failed callback shows an alert.
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "CodeViewer"
                , "function codeViewerCallBack(arg, callback) { " +  Page.ClientScript.GetCallbackEventReference(this, "arg", "callback", null, "function() { alert('error'); }", false) + "; }"
                , true);

            int langID = _defaultLang;
            if (_langAvailable)
            {
                try
                {
                    // A missing cookie throws on .Value and a non-numeric value throws in
                    // int.Parse; both are swallowed and langID keeps the default.
                    langID = int.Parse(Page.Request.Cookies["SCVLangID"].Value);
                }
                catch { }
            }
            
            // Registered as a startup script, so it is written after the rendered tabs and their
            // inline initSCVTab calls.
            Page.ClientScript.RegisterStartupScript(GetType(), "initCodeTab", "setSCVLangID(" + langID + "); setSCVFileID(null);", true);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (DesignMode)
                return;

            //Table' header
            writer.WriteLine("<table style=\"border-collapse: collapse;\" cellpadding=\"0\"><tr><td>");

            //Tabs' headers
            writer.WriteLine("<table cellpadding=\"2\" cellspacing=\"0\" border=\"0\"><tr>");
                // Each row becomes a tab cell rendered hidden; its position i names the cell and
                // link ids and goes to initSCVTab with the row's FileID and LangID.
                for (int i = 0; i < _files.Rows.Count; i++)
                {
                    DataRow file = _files.Rows[i];

                    writer.AddAttribute(HtmlTextWriterAttribute.Id, string.Format("tab_{0}_td", i));
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "codeTab");
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);


                        writer.AddAttribute(HtmlTextWriterAttribute.Id, string.Format("tab_{0}_href", i));
                        writer.AddAttribute(HtmlTextWriterAttribute.Href, string.Format("javascript:setSCVFileID('{0}')", file["FileID"]));
                        writer.AddAttribute("onfocus", "this.blur()");
                        writer.RenderBeginTag(HtmlTextWriterTag.A);

                        writer.Write(file["Filename"]);
                        writer.Write("<script type='text/javascript'>initSCVTab({0}, '{1}', {2});</script>", i, file["FileID"], file["LangID"]);

                        writer.RenderEndTag();
                    writer.RenderEndTag();
                }
            writer.WriteLine("</tr></table>");


            //Columns' separator
            writer.WriteLine(@"
</td>
                                            <td style=""vertical-align: middle;"" >".Replace(Environment.NewLine, "").Replace("  ", " "));

            //C#/VB.NET LangSelector
            if (_langAvailable)
            {
                writer.WriteLine(@"<table cellpadding='0' cellspacing='1' style='float:right'><tr><td style='width: 16px'>
                                                <a href=""javascript:setSCVLangID(0)"" id=""scvLangSelector_0"" onfocus='this.blur()'>C#</a></td><td> | </td><td style='width: 37px'><a href=""javascript:setSCVLangID(1)""
                                                    id=""scvLangSelector_1"" onfocus='this.blur()'>VB.NET</a></td></tr></table>".Replace(Environment.NewLine, "").Replace("  ", " "));
            }

            //Loading and Code Div
            writer.WriteLine(@"</td>
                                        </tr>
                                        <tr>
                                            <td colspan=""2"">
                                                <div class=""codeSource"">
                                                    <div id='loadingSCVDiv'>
                                                        <table style=""width: 87%; margin-top: 130px"">
                                                            <tr>
                                                                <td align=""right"" style=""width: 55%"">
                                                                    <img src=""images/loading.gif"" alt="""" />&nbsp;
                                                                </td>
                                                                <td align=""left"" style=""width: 45%"" class=""SCVLoadingMessage"">
                                                                    Loading...
                                                                </td>
                                                            </tr>
                                                        </table>
                                                    </div>
                                                    <div style=""width: 1300px; display: none"" id='scvCodeDiv'>
                                                    </div>
                                                </div>
                                            </td>
                                        </tr>
                                    </table>
".Replace(Environment.NewLine, "").Replace("  ", " "));
        }

        private DataTable CreateFilesList()
        {
            string p = Page.Request.PhysicalApplicationPath;
            // The default is C# (0) when App_Code holds FileSystemNodes.cs, otherwise VB.NET (1);
            // the other language is always looked for in vbsamples.
            int defaultLangID = File.Exists(Path.Combine(p, "App_Code\\FileSystemNodes.cs")) ? 0 : 1;
            _defaultLang = defaultLangID;

            DataTable table = new DataTable();
            table.Columns.Add("Filename", typeof(string));
            table.Columns.Add("AbsoluteFilename", typeof(string));
            table.Columns.Add("LangID", typeof(int));
            table.Columns.Add("FileID", typeof(string));

            AddByASPXFile(table, Page.Request.PhysicalPath, defaultLangID);

            int otherLangID = defaultLangID == 0 ? 1 : 0;
            const string foderName = "vbsamples";

            // Example: C:\site\Demo_Basic.aspx maps to C:\site\vbsamples\Demo_Basic.aspx.
            string fileASPXOtherLang = Path.Combine(Path.Combine(Path.GetDirectoryName(Page.Request.PhysicalPath), foderName), Path.GetFileName(Page.Request.PhysicalPath));
            if (File.Exists(fileASPXOtherLang))
            {
                _langAvailable = true;
                AddByASPXFile(table, fileASPXOtherLang, otherLangID);
            }

            // FileID drops only the last extension: Demo_Basic.aspx gives Demo_Basic and
            // Demo_Basic.aspx.cs gives Demo_Basic.aspx. A page and its vbsamples copy therefore
            // share a FileID and differ by LangID.
            foreach (DataRow row in table.Rows)
            {
                row["FileID"] = Path.GetFileNameWithoutExtension((string)row["Filename"]);
            }

            return table;
        }

        private void AddByASPXFile(DataTable table, string physicalASPXFile, int langID)
        {
            // The code-behind extension follows the language, so Demo_Basic.aspx with langID 1
            // looks for Demo_Basic.aspx.vb.
            string codeFilesExtension = langID == 0 ? ".cs" : ".vb";

            // Only the first three columns are filled; FileID stays null until CreateFilesList
            // sets it after all rows exist.
            table.Rows.Add(Path.GetFileName(physicalASPXFile), physicalASPXFile, langID);

            string linkSource = physicalASPXFile + codeFilesExtension;
            string dataFolder = Path.GetDirectoryName(physicalASPXFile);
            if (File.Exists(linkSource))
            {
                string linkFmtSource = GetFormattedSourceFromFile(linkSource);

                table.Rows.Add(Path.GetFileName(linkSource), linkSource, langID);

                // Resolved under the page's own folder, so for a vbsamples page this is
                // vbsamples/App_Code.
                string FileSystemNodesSource = Path.Combine(dataFolder, "App_Code/FileSystemNodes" + codeFilesExtension);

                // The code-behind is read and highlighted only to test whether it calls
                // FileSystemNodes.AddNodes; only then is that file listed.
                if (linkFmtSource.Contains("FileSystemNodes.AddNodes"))
                {
                    table.Rows.Add(Path.GetFileName(FileSystemNodesSource), FileSystemNodesSource, langID);
                }
            }

            // The data-binding demo also lists its XML data file; the page name is matched
            // case-insensitively.
            if (physicalASPXFile.ToLower().EndsWith("demo_databinding.aspx"))
            {
                table.Rows.Add("Demo_DataBinding_Data.xml", Path.Combine(dataFolder, "Demo_DataBinding_Data.xml"), langID);
            }
        }

        private string GetFormattedSourceFromFile(string fileName)
        {
            // The factory picks the highlighter from the extension and throws for a missing file
            // or an unsupported extension.
            string code = File.ReadAllText(fileName).Trim();
            CodeHighlighter hl = CodeHighlighterFactory.GetHighlighter(fileName);
            return hl.ColorCode(code, false);
        }

        /// <summary>
        /// Row position from the callback argument; RaiseCallbackEvent sets it and
        /// GetCallbackResult reads it in the same callback request.
        /// </summary>
        private int index;
        public string GetCallbackResult()
        {
            // Source is read and coloured on demand, one file per callback; an index outside
            // _files throws.
            return GetFormattedSourceFromFile((string) _files.Rows[index]["AbsoluteFilename"]);
        }
        public void RaiseCallbackEvent(string eventArgument)
        {
            index = int.Parse(eventArgument);
        }

    }
}
