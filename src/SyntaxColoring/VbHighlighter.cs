/*
 * Colors Visual Basic source the same way the C# highlighter does, with fewer kinds of token. Line
 * comments and then double-quoted strings are swapped for GUID placeholder keys, and the remaining
 * text is HTML-encoded. Keywords and directive lines are wrapped in 'kwd' spans, and the saved
 * comments and strings are encoded and put back in 'cmt' and 'st' spans. The comments and strings
 * dictionaries are instance fields emptied at the start of InternalColorCode, filled by the
 * evaluators during it and read at its end.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Text.RegularExpressions;

namespace Samples.Precompiled.SyntaxColoring
{
    class VbHighlighter: CodeHighlighter
    {
        private Regex reComment;
        private Regex reString;
        private string[] keywords;
        private string[] preProsessor;
        private HybridDictionary comments = new HybridDictionary();
        private HybridDictionary strings = new HybridDictionary();

        public VbHighlighter()
            : base()
        {
            // Group 1 spans the whole literal, so StringMatchEvaluator stores the same text as
            // m.Value.
            reString = new Regex(@"(""[^""]*"")", RegexOptions.Compiled);
            // A comment runs from an apostrophe to the end of its line, since '.' stops at a
            // newline; in Dim x = 1 ' count the match is "' count". The lookbehind asks for an
            // even number of quotes before the apostrophe on its line, so one inside a string
            // starts no comment.
            reComment = new Regex(@"(?<=^[^""\n]*(?:""[^""\n]*""[^""\n]*)*)'.*(?=\s?)", RegexOptions.Compiled | RegexOptions.Multiline);
            keywords = new string[] {
                                   "AddHandler" ,"AddressOf" ,"AndAlso" ,"Alias" ,"And" ,"Ansi" ,"As" ,"Assembly" ,"Auto" ,
                                   "ByRef" ,"ByVal" ,
                                   "Call" ,"Case" ,"Catch" ,"CBool" ,"CByte" ,"CChar" ,"CDate" ,"CDec" ,"CDbl" ,"CInt" ,"Class" ,"CLng" ,
                                   "CObj" ,"Compare" ,"Const" ,"CShort" ,"CSng" ,"CStr" ,"CType" ,
                                   "Declare" ,"Default" ,"Delegate" ,"Dim" ,"DirectCast" ,"Do" ,
                                   "Each" ,"Else" ,"ElseIf" ,"End" ,"Enum" ,"Erase" ,"Error" ,"Event" ,"Exit" ,"Explicit" ,
                                   "False" ,"Finally" ,"For" ,"Friend" ,"Function" ,
                                   "Get" ,"GetType" ,"GoTo" ,
                                   "Handles" ,
                                   "If" ,"Implements" ,"Imports" ,"In" ,"Inherits" ,"Interface" ,"Is" ,
                                   "Let" ,"Lib" ,"Like" ,"Loop" ,
                                   "Me" ,"Mod" ,"Module" ,"MustInherit" ,"MustOverride" ,"MyBase" ,"MyClass" ,
                                   "Namespace" ,"New" ,"Next" ,"Not" ,"Nothing" ,"NotInheritable" ,"NotOverridable" ,
                                   "Object" ,"On" ,"Option" ,"Optional" ,"Or" ,"OrElse" ,"Overloads" ,"Overridable" ,"Overrides" ,
                                   "ParamArray" ,"Preserve" ,"Private" ,"Property" ,"Protected" ,"Public" ,
                                   "RaiseEvent" ,"ReadOnly" ,"ReDim" ,"Rem" ,"RemoveHandler" ,"Resume" ,"Return" ,
                                   "Select" ,"Set" ,"Shadows" ,"Shared" ,"Static" ,"Step" ,"Stop" ,"Strict" ,"Structure" ,"Sub" ,"SyncLock" ,
                                   "Then" ,"Throw" ,"To" ,"True" ,"Try" ,"TypeOf" ,
                                   "Unicode" ,"Until" ,
                                   "Variant" ,
                                   "When" ,"While" ,"With" ,"WithEvents" ,"WriteOnly" ,
                                   "Xor" ,
						            "Byte", "Short", "Integer", "Long", "Single", "Double", "Decimal", "Boolean", "Date", "Char", "String"
					            };
            preProsessor = new string[] { "#Const", "#ExternalSource", "#If", "#Else", "#Region", "#ElseIf", "#End", "#Endif" };
        }

        protected override string InternalColorCode(string code)
        {
            Regex r = null;
            Regex r2 = null;
            string sourceCode = code;
            comments.Clear();
            strings.Clear();

            // Comments are removed before strings, so a quote inside a comment does not start a
            // string placeholder.
            sourceCode = reComment.Replace(sourceCode, new MatchEvaluator(CommentEvaluator));
            sourceCode = reString.Replace(sourceCode, new MatchEvaluator(StringMatchEvaluator));
            sourceCode = HtmlEncoder.HtmlEncode(sourceCode);
            // Matching is case-sensitive, so "If" is wrapped but "if" is not, and the lower-case
            // class='kwd' markup inserted by earlier passes is never taken for the keyword
            // "Class".
            foreach (string keyword in keywords)
            {
                // The "#" lookbehind leaves the "If" in "#If" and the "End" in "#End" unwrapped,
                // so the directive pass below still finds the whole directive.
                r2 = new Regex(@"(?<!//.*?)(?<!\#.*?)\b" + keyword + @"\b");
                sourceCode = r2.Replace(sourceCode, new MatchEvaluator(KeywordEvaluator));
            }
            foreach (string preProc in preProsessor)
            {
                // Each directive matches from its "#" to the end of the line, including a trailing
                // \r.
                r = new Regex(@"(\" + preProc + ")(.*)?");
                sourceCode = r.Replace(sourceCode, new MatchEvaluator(PreprocessorDirectiveEvaluator));
            }
            string key;
            string val;
            foreach (object skey in strings.Keys)
            {
                key = skey as string;
                val = strings[key] as string;
                // Strings were stored raw and missed the main encoding pass, so each is encoded
                // exactly once here; comments below get the same treatment.
                val = HtmlEncoder.HtmlEncode(val);
                sourceCode = sourceCode.Replace(key, "<span class='st'>" + val + "</span>");
            }
            foreach (object skey in comments.Keys)
            {
                key = (string)skey;
                val = comments[key] as string;
                val = HtmlEncoder.HtmlEncode(val);
                sourceCode = sourceCode.Replace(key, "<span class='cmt'>" + val + "</span>");  
            }
            return sourceCode;
        }

        private string StringMatchEvaluator(Match m)
        {
            string key = @"--str:" + Guid.NewGuid().ToString() + @"--";
            // A fresh GUID key per match keeps equal literals apart and Add free of duplicate
            // keys.
            strings.Add(key, m.Groups[1].Value);
            return key;
        }

        private string CommentEvaluator(Match m)
        {
            string key = @"--cmt:" + Guid.NewGuid().ToString() + @"--";
            comments.Add(key, m.Value);
            return key;
        }

        private string PreprocessorDirectiveEvaluator(Match m)
        {
            // "#If DEBUG Then\r" becomes "<span class='kwd'>#If DEBUG Then</span>\r"; "Then" was
            // not wrapped earlier because of the "#" lookbehind.
            return "<span class='kwd'>" + m.Value.Replace("\r",String.Empty) + "</span>\r";
        }

        private string KeywordEvaluator(Match m)
        {
            return "<span class='kwd'>" + m.Value + "</span>";
        }
    }
}
