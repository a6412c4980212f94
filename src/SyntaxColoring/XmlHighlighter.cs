/*
 * Colors XML in stages. Comments and bracketed sections such as <![CDATA[ are first swapped for
 * GUID placeholders. The text is then encoded while each tag is rebuilt with its name and
 * attributes in spans, and finally the saved sections are put back. ReplaceEncoded is the shared
 * step: it encodes the text between matches and lets an evaluator build each match's markup, and
 * XmlTagEvaluator reuses it on attribute text. The comments dictionary is emptied at the start of
 * InternalColorCode, filled during it and read at its end.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;

namespace Samples.Precompiled.SyntaxColoring
{
    class XmlHighlighter : CodeHighlighter
    {
        private Regex reComment;
        private Regex reString;
        private Regex reEntityComment;
        private Regex reXmlTags;
        private HybridDictionary comments = new HybridDictionary();

        public XmlHighlighter()
            : base()
        {
            // Group 1 runs up to and including "=", leading space and name included, and group 2
            // is a non-empty quoted value: for ' href="x"' they are " href=" and "\"x\"". An empty
            // value like "" does not match and stays plain encoded text.
            reString = new Regex(@"(.+?=)\s*?((""[^""]+"")|('[^']+'))", RegexOptions.Compiled);
            reComment = new Regex(@"<!--[\s\S]*?-->", RegexOptions.Compiled);
            // '.' does not cross newlines, so only a section on one line matches; group 1 holds
            // the opening '<', and the closing '>' is outside the match and is encoded with the
            // surrounding text.
            reEntityComment = new Regex(@"(<!\[.*?\[)(.*?)(\]\])", RegexOptions.Compiled);
            // For <a href="x"/>, group 1 is empty, group 2 is "a", group 3 is ' href="x"' and
            // group 4 is "/", since the lazy group 3 leaves trailing slashes or question marks to
            // group 4; for </a>, group 1 is "/".
            reXmlTags = new Regex(@"<(/*\?*)([^\s?>]+)(\s*[^>]*?)(/*\?*)>", RegexOptions.Compiled);

        }

        protected override string InternalColorCode(string code)
        {
            string sourceCode = code;
            comments.Clear();
            sourceCode = reComment.Replace(sourceCode, new MatchEvaluator(CommentEvaluator));
            sourceCode = reEntityComment.Replace(sourceCode, new MatchEvaluator(CommentEvaluator));
            // Placeholders hold no tag characters, so they pass through as plain encoded text and
            // are found again below.
            sourceCode = ReplaceEncoded(reXmlTags, sourceCode, new MatchEvaluator(XmlTagEvaluator));
            string key;
            string val;
            foreach (object skey in comments.Keys)
            {
                key = (string)skey;
                val = comments[key] as string;
                // A <!-- --> comment is encoded whole into a 'cmt' span; a bracketed section is
                // rebuilt by EntityCommentEvaluator.
                if (reComment.IsMatch(val))
                {
                    sourceCode = sourceCode.Replace(key, "<span class='cmt'>" + HtmlEncoder.HtmlEncode(val) + "</span>");
                }

                else if (reEntityComment.IsMatch(val))
                {
                    val = reEntityComment.Replace(val, new MatchEvaluator(EntityCommentEvaluator));
                    sourceCode = sourceCode.Replace(key, val);
                }
            }
            return sourceCode;
        }

        private string CommentEvaluator(Match m)
        {
            string key = @"--cmt:" + Guid.NewGuid().ToString() + @"--";
            comments.Add(key, m.Value);
            return key;
        }

        /// <summary>
        /// Text outside matches is encoded here and match text is left to the evaluator, so no
        /// piece is encoded twice; with no matches the whole input is simply encoded.
        /// </summary>
        private static string ReplaceEncoded(Regex re, string input, MatchEvaluator evaluator)
        {
            StringBuilder result = new StringBuilder();
            int last = 0;
            foreach (Match m in re.Matches(input))
            {
                result.Append(HtmlEncoder.HtmlEncode(input.Substring(last, m.Index - last)));
                result.Append(evaluator(m));
                last = m.Index + m.Length;
            }
            result.Append(HtmlEncoder.HtmlEncode(input.Substring(last)));
            return result.ToString();
        }

        private string EntityCommentEvaluator(Match m)
        {
            // Only the opening bracket marker and the closing "]]" get 'ec' spans; the content
            // between them is encoded without a span.
            string prefix = "<span class='ec'>" + HtmlEncoder.HtmlEncode(m.Groups[1].Value) + "</span>";
            string suffix = "<span class='ec'>" + HtmlEncoder.HtmlEncode(m.Groups[3].Value) + "</span>";
            string mid = HtmlEncoder.HtmlEncode(m.Groups[2].Value);
            return prefix+mid+suffix;
        }

        private string XmlTagEvaluator(Match m)
        {
            string lblOpen = HtmlEncoder.HtmlEncode(m.Groups[1].Value);
            string tag = HtmlEncoder.HtmlEncode(m.Groups[2].Value);
            string attr = m.Groups[3].Value;
            string lblClose = HtmlEncoder.HtmlEncode(m.Groups[4].Value);

            // The name and slash or question-mark markers are encoded directly, while the
            // attribute text goes through ReplaceEncoded, so only name="value" pairs get spans.
            return "&lt;" + lblOpen + "<span class='tag'>" + tag + "</span>" + ReplaceEncoded(reString, attr, new MatchEvaluator(XmlAttriburteEvaluator)) + lblClose + "&gt;";

        }

        private string XmlAttriburteEvaluator(Match m)
        {
            string attr = "<span class='attr'>" + HtmlEncoder.HtmlEncode(m.Groups[1].Value) + "</span>";
            string attrv = "<span class='attrv'>" + HtmlEncoder.HtmlEncode(m.Groups[2].Value) + "</span>";
            return attr+attrv;
        }

    }
}
