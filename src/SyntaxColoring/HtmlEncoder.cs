/*
 * Escapes text for HTML one character at a time: double quotes, ampersands and angle brackets
 * become &quot;, &amp;, &lt; and &gt;, and every other character is copied unchanged.
 */
using System.Text;

namespace Samples.Precompiled.SyntaxColoring
{
    class HtmlEncoder
    {
        /// <summary>
        /// Returns null for null input and an empty string for empty input; a&lt;"b" becomes
        /// a&amp;lt;&amp;quot;b&amp;quot;. Because &amp; is escaped as well, encoding text twice
        /// doubles the escapes: &amp;lt; becomes &amp;amp;lt;.
        /// </summary>
        public static string HtmlEncode(string html)
        {
            if (html == null) return null;
            StringBuilder htmlBuilder = new StringBuilder();
            char c;
            for (int i = 0; i < html.Length; i++)
            {
                c = html[i];
                if (c == '"')
                    htmlBuilder.Append("&quot;");
                else
                {
                    switch (c)
                    {
                        case '&':
                            htmlBuilder.Append("&amp;");
                            break;
                        case '<':
                            htmlBuilder.Append("&lt;");
                            break;
                        case '>':
                            htmlBuilder.Append("&gt;");
                            break;
                        case '=':
                        default:
                            if ((c >= 160) && (c < 'A'))
                            {
                                int num = c;
                                htmlBuilder.Append("&#" + num.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + ";");
                            }
                            else
                                htmlBuilder.Append(c);
                            break;
                    }    
                }
            }
            return htmlBuilder.ToString();
        }
    }
}
