/*
 * Data-bound control that turns its member items into rows of a Name/Description table.
 * PerformDataBinding builds the row markup into a string, and Render wraps it in the table and
 * header row. EnableType must have the same value at both stages, since it adds a type column to
 * the header and to every row.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace Samples.Precompiled
{
    public class Members : DataBoundControl
    {
        private bool m_EnableType;
        private string textToRender;

	
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        public bool EnableType
        {
            get { return m_EnableType; }
            set { m_EnableType = value; }
        }

        /// <summary>
        /// Null gives an empty cell; otherwise the value is wrapped in brackets, e.g. method
        /// becomes [method].
        /// </summary>
        private string FormatType(object type)
        {
            if (type == null)
                return "";
            return string.Format("[{0}]", type.ToString());
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.Write(@"<table cellpadding='5' cellspacing='1' border='0' width='100%' style='background-color: #cccccc'><tr style='background-color: #eeeeee'>");
            if (EnableType)
            {
               writer.Write("<td style='width: 1%'></td>");
            }

            writer.Write ("<td style='font-weight: bold; width: 180px'>Name</td><td style='font-weight: bold;'>Description</td></tr>");
            writer.Write(textToRender);
            writer.Write("</table>");
        }


        protected override void PerformDataBinding(IEnumerable data)
        {
            base.PerformDataBinding(data);
            // Reset on each binding so rows from an earlier bind are dropped; with no items only
            // the header is rendered.
            textToRender = string.Empty;

            foreach (object member in data)
            {
                string sName = (string) DataBinder.Eval(member, "name");
                string sDescription = (string)XPathBinder.Eval(member, "text()");
                string sMemberType = (string)XPathBinder.Eval(member, "@type");

                textToRender += "<tr style='background-color: #eeffff' valign='top'>";
                if (EnableType)
                {
                    textToRender += "<td>" + FormatType(sMemberType) + "</td>";
                }

                textToRender += "<td style='white-space: nowrap'> " + sName + "</td>";
                textToRender += "<td> " + sDescription + "</td></tr>";
            }
        }
    }
}
