/*
 * Turns source text into HTML with span classes for colouring. ColorCode calls a subclass's
 * InternalColorCode, merges neighbouring spans of the same class, optionally numbers lines and
 * wraps the result in a pre element. AspxHighlighter swaps comments and inline scripts for unique
 * tokens, colours the remaining tags and attributes, then puts the hidden parts back already
 * coloured. The factory chooses a highlighter by file extension or syntax value.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Samples.Precompiled.SyntaxColoring
{

    internal abstract class CodeHighlighter
    {
        #region Read-Only/Static Fields
        /// <summary>
        /// Matches a span, its text and whitespace, then an identical opening tag right after.
        /// Example: &lt;span class='kwd'&gt;public&lt;/span&gt; &lt;span
        /// class='kwd'&gt;static&lt;/span&gt; becomes &lt;span class='kwd'&gt;public
        /// static&lt;/span&gt;.
        /// </summary>
        private static Regex reDuplicates = new Regex("(<span\\sclass=['\"]\\w+['\"]>)([^<]*)</span>(\\s*?)\\1", RegexOptions.Compiled | RegexOptions.Multiline);

        #endregion

        #region Abstract Methods

        protected abstract string InternalColorCode(string code);

        #endregion

        #region Virtual Methods

        public virtual string ColorCode(string code, bool numberLines)
        {
            if (code == null) return code;

            string src = InternalColorCode(code);

            // merge dup span regions
            Match m = reDuplicates.Match(src);
            // Replace does not revisit its own output, so three equal spans in a row need a second
            // pass.
            while (m.Success)
            {
                src = reDuplicates.Replace(src, "$1$2$3");
                m = reDuplicates.Match(src);
            }

            if (numberLines)
            {
                // Numbers start at 0 and are left-aligned in four characters; every line gets a
                // trailing newline.
                string[] lines = Regex.Split(src, "\n");
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < lines.Length; i++)
                {
                    sb.Append("<span class='lnnmbr'>");
                    sb.AppendFormat("{0,-4}", i);
                    sb.Append("</span>");
                    sb.Append(lines[i]);
                    sb.Append("\n");
                }
                src = sb.ToString();
            }
            return String.Format("<pre class='coloredcode'>{0}</pre>", src);
        }

        public virtual string ColorCode(string code)
        {
            return ColorCode(code, false);
        }

        #endregion
    }

    internal class AspxHighlighter : CodeHighlighter
    {
        #region Member Fields

        private Regex reComment;
        private Regex reString;
        private Regex reInlineScript;
        private Regex reHtmlTags;

        /// <summary>
        /// Each maps a placeholder token to the original text; InternalColorCode empties them,
        /// the evaluators fill them and InternalColorCode reads them back.
        /// </summary>
        private HybridDictionary comments;
        private HybridDictionary pageDirectives;
        private HybridDictionary inlineScripts;

        #endregion

        #region Constructors

        public AspxHighlighter()
        {


            // Splits an attribute into name-with-equals and quoted value: id="a" runat="server"
            // gives id= with "a", then runat= with "server". Empty quotes do not match.
            reString = new Regex("(.+?=)\\s*?((\"[^\"]+\")|('[^']+'))", RegexOptions.Compiled);
            reComment = new Regex("<!--[\\s\\S]*?-->", RegexOptions.Compiled);
            // The character after <% must not be @, so directives are left to reHtmlTags; that
            // character stays in group 1, e.g. <%=, and the body cannot contain %.
            reInlineScript = new Regex("(<%[^@])([^%]+)(%>)", RegexOptions.Compiled);
            // Groups are prefix, tag name, attributes and suffix; for <%@ Page Language="C#" %>
            // they are %@, Page, the attribute text and %.
            reHtmlTags = new Regex("<(%*@*/*)(\\s*[^\\s?>]+)(\\s*[^>]*?)(/*\\?*%*)>", RegexOptions.Compiled);


            comments = new HybridDictionary();
            pageDirectives = new HybridDictionary();
            inlineScripts = new HybridDictionary();
        }

        #endregion

        #region Utility Methods


        protected override string InternalColorCode(string code)
        {
            string informattedCode = code;
            comments.Clear();
            inlineScripts.Clear();

            #region Replace no homogeneous portions of code

            // Comments are tokenised first so tags inside them are not coloured, and inline
            // scripts before tags so their code is not read as markup; the tokens hold no < for
            // reHtmlTags to match.
            informattedCode = reComment.Replace(informattedCode, new MatchEvaluator(CommentEvaluator));
            informattedCode = reInlineScript.Replace(informattedCode, new MatchEvaluator(InlineScriptEvaluator));
            informattedCode = reHtmlTags.Replace(informattedCode, new MatchEvaluator(HtmlTagEvaluator));

            #endregion

            #region Formatting back
            foreach (object key in comments.Keys)
            {
                string codeKey = (string)key;
                string codeComment = comments[codeKey] as string;

                if (codeComment != null)
                {
                    codeComment = HtmlEncoder.HtmlEncode(codeComment);
                }

                informattedCode = informattedCode.Replace(codeKey, "<span class='cmt'>" + codeComment + "</span>");
            }

            foreach (object key in inlineScripts.Keys)
            {
                string codeKey = (string)key;
                string inlineScript = inlineScripts[codeKey] as string;
                // The stored text is matched again to split it into opening delimiter, body and
                // %>, so only the delimiters get the dir class.
                Match scriptMatch = reInlineScript.Match(inlineScript);
                
                inlineScript = "<span class='dir'>"
                                + HtmlEncoder.HtmlEncode(scriptMatch.Groups[1].Value)
                                + "</span>"
                                + HtmlEncoder.HtmlEncode(scriptMatch.Groups[2].Value)
                                + "<span class='dir'>"
                                + HtmlEncoder.HtmlEncode(scriptMatch.Groups[3].Value)
                                + "</span>";

                informattedCode = informattedCode.Replace(codeKey, inlineScript);
            }
            #endregion

            return informattedCode;
        }

        private string CommentEvaluator(Match m)
        {
            // A new GUID per match keeps each token unique, so the later Replace restores exactly
            // one region.
            string tokenKey = "--cmt:" + Guid.NewGuid().ToString() + "--";
            comments.Add(tokenKey, m.Value);
            return tokenKey;
        }
	
        private string InlineScriptEvaluator(Match m)
        {
            string tokenKey = "--scr:" + Guid.NewGuid().ToString() + "--";
            inlineScripts.Add(tokenKey, m.Value);
            return tokenKey;
        }

        private string HtmlTagEvaluator(Match m)
        {
            string prefix = m.Groups[1].Value;
            string tagName = m.Groups[2].Value;
            string attributes = m.Groups[3].Value;
            string suffix = m.Groups[4].Value;

            string p;
            string s;

            // In the directive case, <% and @ get separate classes and the closing % joins > in a
            // dir span; other tags put prefix and suffix in attrv spans.
            if (prefix == "%@" && suffix == "%")
            {
                p = "<span class='dir'>&lt;%</span>" +
                    "<span class='attrv'>@</span>";
                s = "<span class='dir'>" + suffix + "&gt;</span>";
            }
            else
            {
                p = "<span class='attrv'>&lt;" + prefix + "</span>";
                s = "<span class='attrv'>" + suffix + "&gt;</span>";
            }

            return
                p +
                "<span class='tag'>" + tagName + "</span>" +
                reString.Replace(attributes, new MatchEvaluator(HtmlAttriburteEvaluator)) +
                s;
        }

        private string HtmlAttriburteEvaluator(Match m)
        {
            string argName = "<span class='attr'>" + m.Groups[1].Value + "</span>";
            // Group 2 keeps its quotes, so they sit inside the value span.
            string argValue = "<span class='attrv'>" + m.Groups[2].Value + "</span>";

            return argName + argValue;
        }
        #endregion
    }

    internal class CodeHighlighterFactory
    {
        /// <summary>
        /// Private, so callers use only the static methods.
        /// </summary>
        private CodeHighlighterFactory()
        {
        }

        public static CodeHighlighter GetHighlighter(string fileName)
        {
            // Throws FileNotFoundException for a missing file and InvalidOperationException for
            // any extension but .vb, .cs, .aspx, .xml or .html, compared without case.
            if (!File.Exists(fileName)) throw new FileNotFoundException("Unable to find file '" + fileName + "'");

            switch (Path.GetExtension(fileName).ToLower())
            {
                case ".vb":
                    return new VbHighlighter();
                case ".cs":
                    return new CSharpHighlighter();
                case ".aspx":
                    return new AspxHighlighter();
                case ".xml":
                case ".html":
                    return new XmlHighlighter();
                default:
                    throw new InvalidOperationException("Unsupport syntax for file '" + fileName + "'");
            }
        }

        /// <summary>
        /// Xml and Html share XmlHighlighter; any other value returns null.
        /// </summary>
        public static CodeHighlighter GetHighlighter(CodeSyntax syntaxType)
        {
            CodeHighlighter highlighter = null;

            switch (syntaxType)
            {
                case CodeSyntax.CSharpNet:
                    {
                        highlighter = new CSharpHighlighter();
                        break;
                    }
                case CodeSyntax.VbNet:
                    {
                        highlighter = new VbHighlighter();
                        break;
                    }
                case CodeSyntax.Xml:
                    {
                        highlighter = new XmlHighlighter();
                        break;
                    }
                case CodeSyntax.Html:
                    {
                        highlighter = new XmlHighlighter();
                        break;
                    }
                case CodeSyntax.Aspx:
                    {
                        highlighter = new AspxHighlighter();
                        break;
                    }
            }

            return highlighter;
        }
    }
}
