/*
 * Assembly attributes: the embedded stylesheet, script and page-border images that MasterPage
 * hands out through WebResource.axd, and the test assembly's access to the highlighters.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web.UI;

[assembly: AssemblyTitle("Samples.Precompiled")]
[assembly: WebResource("Samples.Precompiled.Main.css", "text/css")]
[assembly: WebResource("Samples.Precompiled.Main.js", "text/javascript", PerformSubstitution = true)]
[assembly: WebResource("Samples.Precompiled.images.border_top.gif", "image/gif")]
[assembly: WebResource("Samples.Precompiled.images.border_bottom.gif", "image/gif")]
[assembly: InternalsVisibleTo("Samples.Precompiled.Tests")]

namespace Samples.Precompiled
{
}
