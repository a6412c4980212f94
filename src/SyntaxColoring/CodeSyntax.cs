/*
 * Enumerates five code syntaxes: C#, Visual Basic, XML, HTML and ASPX.
 */
using System.Web;

namespace Samples.Precompiled.SyntaxColoring
{
    enum CodeSyntax
    {
        CSharpNet,
        VbNet,
        Xml,
        Html,
        Aspx,
    }
}
