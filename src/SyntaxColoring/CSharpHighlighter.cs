/*
 * Colors C# source in stages. Comments and then string literals are swapped for placeholder keys,
 * and the remaining code is HTML-encoded. Keywords, generic arguments and preprocessor directives
 * are then wrapped in spans, and the saved comments and strings are put back in their own spans.
 * Each placeholder is "--cmt:" or "--str:" plus a GUID, so it holds only letters, digits, dashes
 * and a colon and passes through encoding and the keyword pass unchanged. The comments and strings
 * dictionaries are emptied at the start of InternalColorCode, filled by the evaluators during it
 * and read at its end.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Text.RegularExpressions;

namespace Samples.Precompiled.SyntaxColoring
{
    class CSharpHighlighter : CodeHighlighter
    {
        private Regex reCommentSingleLine;
        private Regex reCommentMultiLine;
        private Regex reXmlComment;
        private Regex reXmlCommentInternal;
        private Regex reString;
        private Regex reGenerics;
        private string[] keywords;
        private string[] preProsessor;
        /// <summary>
        /// Maps each comment placeholder to the raw comment text it replaced; strings does the same
        /// for string and char literals.
        /// </summary>
        private HybridDictionary comments = new HybridDictionary();
        private HybridDictionary strings = new HybridDictionary();

        public CSharpHighlighter()
            : base()
        {
            reCommentSingleLine = new Regex(@"(?<!:)//.*(?=\s?)", RegexOptions.Compiled);
            reCommentMultiLine = new Regex(@"/\*[\s\S]*?\*/", RegexOptions.Compiled);
            reXmlComment = new Regex(@"///.*(?=\s?)", RegexOptions.Compiled);
            // Comments are encoded before this pass, so it matches encoded tags.
            reXmlCommentInternal = new Regex(@"&lt;.*?&gt;", RegexOptions.Compiled);
            reGenerics = new Regex(@"&lt;([^\s/]+?)&gt;", RegexOptions.Compiled);
            // Matches a double- or single-quoted literal with no quote of the same kind inside, so
            // "a" and 'b' each become one placeholder.
            reString = new Regex(@"(""[^""]*"")|('[^']*')", RegexOptions.ExplicitCapture | RegexOptions.Compiled);

            keywords = new string[] {
				"class", "abstract", "string", "as", "base", "bool", "break", "byte", "case", "catch", "char", "checked",
				"const", "continue", "decimal", "default", "delegate", "do", "double", "else", "enum", "event", "explicit",
				"extern", "false", "finally", "fixed", "float", "for", "foreach", "get", "goto", "if", "implicit", "in", "int",
				"interface", "internal", "is", "lock", "long", "namespace", "new", "null", "object", "operator", "out", "override",
				"params", "partial", "private", "protected", "public", "readonly", "ref", "return", "sbyte", "sealed", "set",
				"short", "sizeof", "stackalloc", "static", "struct", "switch", "this", "throw", "true", "try", "typeof", "uint",
				"ulong", "unchecked", "unsafe", "ushort", "using", "value", "virtual", "void", "volatile", "while", "where", "yield"
			};

            preProsessor = new string[] { "#if", "#else", "#elif", "#endif", "#define", "#undef", "#warning", "#error", "#line", 
                                          "#region", "#endregion" };
        }

        protected override string InternalColorCode(string code)
        {
            Regex r = null;
            Regex r2 = null;
            string sourceCode = code;
            comments.Clear();
            strings.Clear();
            // Comments are taken out before strings, so a quote inside a comment never starts a
            // string placeholder.
            sourceCode = reCommentMultiLine.Replace(sourceCode, new MatchEvaluator(CommentEvaluator));
            sourceCode = reXmlComment.Replace(sourceCode, new MatchEvaluator(CommentEvaluator));
            sourceCode = reCommentSingleLine.Replace(sourceCode, new MatchEvaluator(CommentEvaluator));
            sourceCode = reString.Replace(sourceCode, new MatchEvaluator(StringMatchEvaluator));
            // Encoding runs after extraction, so only code outside comments and strings is escaped
            // here; the saved text is escaped when it is put back below.
            sourceCode = HtmlEncoder.HtmlEncode(sourceCode);
            // "class" must stay first in keywords: every later pass sees the class='kwd' markup
            // already inserted, and a later "class" pass would wrap that attribute name too.
            foreach (string keyword in keywords)
            {
                // The lookbehinds skip a keyword that has "//" or "#" earlier on the same line, so
                // the "if" in "#if" and the "else" in "#else" are left for the directive pass.
                r2 = new Regex(@"(?<!//.*?)(?<!\#.*?)\b" + keyword + @"\b");
                sourceCode = r2.Replace(sourceCode, new MatchEvaluator(KeywordEvaluator));
            }
            // Runs after keywords, so only a non-keyword argument without spaces matches.
            // List&lt;Foo&gt; gets Foo in a 'gen' span, while List&lt;int&gt; now holds a span
            // with a space, and Dictionary&lt;A, B&gt; has a space, so both stay unchanged.
            sourceCode = reGenerics.Replace(sourceCode, new MatchEvaluator(GenericsEvaluator));
            foreach (string preProc in preProsessor)
            {
                // \# escapes the hash; group 2 takes the rest of the line, which can include the
                // \r before a \n.
                r = new Regex(@"(\" + preProc + ")(.*)?");
                sourceCode = r.Replace(sourceCode, new MatchEvaluator(PreprocessorDirectiveEvaluator));
            }
            string key;
            string val;
            foreach (object skey in strings.Keys)
            {
                key = skey as string;
                val = strings[key] as string;
                // Angle brackets become entities and an & right after a quote becomes &amp;; the
                // rest of the literal is kept as stored.
                val = val.Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"&", "\"&amp;");
                sourceCode = sourceCode.Replace(key, "<span class='st'>" + val + "</span>");
            }
            foreach (object skey in comments.Keys)
            {
                key = (string)skey;
                val = comments[key] as string;
                val = HtmlEncoder.HtmlEncode(val.Replace("\r",string.Empty));
                if (reXmlComment.IsMatch(val)) 
                {
                    val = reXmlCommentInternal.Replace(val, new MatchEvaluator(XmlCommentTagEvaluator));
                    sourceCode = sourceCode.Replace(key, "<span class='cmt'>" + val + "</span>");
                }
                else if (reCommentMultiLine.IsMatch(val) || reCommentSingleLine.IsMatch(val))
                {
                    sourceCode = sourceCode.Replace(key, "<span class='cmt'>" + val + "</span>");        
                }
            }
            return sourceCode;
        }

        /// <summary>
        /// Each match gets a fresh GUID key, so identical literals get distinct placeholders and
        /// Add never meets a duplicate key.
        /// </summary>
        private string StringMatchEvaluator(Match m)
        {
            string key = @"--str:"+Guid.NewGuid().ToString()+@"--";
            strings.Add(key,m.Value);
            return key;
        }

        private string CommentEvaluator(Match m)
        {
            string key = @"--cmt:" + Guid.NewGuid().ToString() + @"--";
            comments.Add(key, m.Value);
            return key;
        }

        /// <summary>
        /// Group 2 gets a 'kwdt' span only when it holds non-space text, with its \r moved after
        /// the closing tag. "#region Main\r" becomes the directive span, then "&lt;span
        /// class='kwdt'&gt; Main&lt;/span&gt;\r". When only whitespace follows, that whitespace, \r
        /// included, is dropped.
        /// </summary>
        private string PreprocessorDirectiveEvaluator(Match m)
        {
            string val = "<span class='kwd'>" + m.Groups[1].Value + "</span>";
            val += (m.Groups[2].Value.Trim().Length>0?"<span class='kwdt'>" + m.Groups[2].Value.Replace("\r", String.Empty) + "</span>\r":string.Empty);
            return val;
        }

        private string KeywordEvaluator(Match m)
        {
            return "<span class='kwd'>" + m.Value + "</span>";
        }

        private string XmlCommentTagEvaluator(Match m)
        {
            return "<span class='cmtg'>" + m.Value + "</span>";
        }

        /// <summary>
        /// Group 1 is the text between the encoded brackets, and the brackets are written back
        /// around its span.
        /// </summary>
        private string GenericsEvaluator(Match m)
        {
            return "&lt;<span class='gen'>" + m.Groups[1].Value + "</span>&gt;";
        }
    }
}
