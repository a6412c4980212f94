/*
 * Rules of the highlighters behind the viewer's callback (J7): the factory's choice and errors,
 * and the cases that keep code in comments and strings from being coloured as code.
 */
using System;
using System.IO;
using Samples.Precompiled.SyntaxColoring;
using Xunit;

namespace Samples.Precompiled.Tests
{
    /// <summary>
    /// The highlighters are called directly, without the shared server, and each expected string is
    /// the whole output, so any change in span class names, escaping, spacing or line endings fails
    /// here.
    /// </summary>
    public class HighlighterTests
    {
        [Fact]
        public void Factory_MissingFileAndUnsupportedExtensionThrow()
        {
            // Each run gets its own folder under the temp path, named with a new GUID, and the
            // finally block deletes it with its contents even when an assertion fails.
            string dir = Path.Combine(Path.GetTempPath(), "scv-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try
            {
                // This runs before any file is written, and ".cs" is used so that the only thing
                // wrong with the path is that the file does not exist.
                Assert.Throws<FileNotFoundException>(() => CodeHighlighterFactory.GetHighlighter(Path.Combine(dir, "a.cs")));
                File.WriteAllText(Path.Combine(dir, "a.txt"), "text");
                // A file that exists but whose extension has no highlighter gives
                // InvalidOperationException, not FileNotFoundException.
                Assert.Throws<InvalidOperationException>(() => CodeHighlighterFactory.GetHighlighter(Path.Combine(dir, "a.txt")));
                File.WriteAllText(Path.Combine(dir, "b.HTML"), "<p/>");
                // The upper-case ".HTML" must still be matched, and it is matched to the XML
                // highlighter.
                Assert.IsType<XmlHighlighter>(CodeHighlighterFactory.GetHighlighter(Path.Combine(dir, "b.HTML")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CSharp_KeywordsInCommentsAndStringsStayPlainAndSpansMerge()
        {
            // The input separates its lines with "\n" only.
            string html = new CSharpHighlighter().ColorCode("#region Main\npublic static string s = \"if <b>\"; // for x\n#endregion");

            // "#region" is a keyword, and the rest of its line gets its own span. The three
            // keywords "public static string" share one span. "if" in the string and "for" in the
            // comment stay uncoloured, and the "<b>" in the string is escaped. The line after
            // "#region" ends in "\r\n", while the next line keeps its "\n".
            Assert.Equal("<pre class='coloredcode'><span class='kwd'>#region</span><span class='kwdt'> Main</span>\r\n"
                + "<span class='kwd'>public static string</span> s = <span class='st'>\"if &lt;b&gt;\"</span>; <span class='cmt'>// for x</span>\n"
                + "<span class='kwd'>#endregion</span></pre>", html);
        }

        [Fact]
        public void Aspx_DirectiveInlineScriptAndCommentKeepTheirOwnSpans()
        {
            // A directive, an HTML comment holding a tag, and an inline expression follow each
            // other with no whitespace between them.
            string html = new AspxHighlighter().ColorCode("<%@ Page Language=\"C#\" %><!-- <b> --><%= Title %>");

            // "<%" and "%>" are directive spans, and "<%=" is kept as one span. The "@" and the
            // quoted value share the attribute-value class, and the value's quotes stay literal.
            // The "=" belongs to the attribute-name span. The tag inside the comment is only
            // escaped and gets no tag span.
            Assert.Equal("<pre class='coloredcode'><span class='dir'>&lt;%</span><span class='attrv'>@</span><span class='tag'> Page</span>"
                + "<span class='attr'> Language=</span><span class='attrv'>\"C#\"</span> <span class='dir'>%&gt;</span>"
                + "<span class='cmt'>&lt;!-- &lt;b&gt; --&gt;</span><span class='dir'>&lt;%=</span> Title <span class='dir'>%&gt;</span></pre>", html);
        }

        [Fact]
        public void Xml_BracketedSectionKeepsItsOpeningBracket()
        {
            // The whole "<![CDATA[" opener sits inside its span, bracket included, while the
            // closing "]]" is in a span and its ">" is left outside. The "<" inside the section is
            // escaped but not coloured as a tag.
            Assert.Equal("<pre class='coloredcode'>&lt;<span class='tag'>a</span>&gt;<span class='ec'>&lt;![CDATA[</span>x &lt; y<span class='ec'>]]</span>&gt;&lt;/<span class='tag'>a</span>&gt;</pre>",
                new XmlHighlighter().ColorCode("<a><![CDATA[x < y]]></a>"));
        }

        [Fact]
        public void Vb_ApostropheInStringStartsNoComment()
        {
            // The apostrophe inside the string does not start a comment, but the apostrophe after
            // the string does. Quotes here come out as "&quot;", unlike the C# output.
            Assert.Equal("<pre class='coloredcode'><span class='kwd'>Dim</span> s = <span class='st'>&quot;it's&quot;</span> <span class='cmt'>' &quot;x&quot;</span></pre>",
                new VbHighlighter().ColorCode("Dim s = \"it's\" ' \"x\""));
        }

        [Fact]
        public void LineNumbers_StartAtZero()
        {
            // Passing true puts a line-number span before each line, counting from 0 and padded to
            // four characters. The last line also ends in "\n", although the input has no trailing
            // newline.
            Assert.Equal("<pre class='coloredcode'><span class='lnnmbr'>0   </span>&lt;<span class='tag'>a</span>&gt;\n<span class='lnnmbr'>1   </span>x\n</pre>",
                new XmlHighlighter().ColorCode("<a>\nx", true));
        }
    }
}
