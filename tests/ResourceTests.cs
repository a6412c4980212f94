/*
 * J1: the built assembly holds the embedded stylesheet, script and images with their
 * WebResource attributes, and the build put it into the site's bin folder.
 */
using System.IO;
using System.Linq;
using System.Web.UI;
using Xunit;

namespace Samples.Precompiled.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void BuiltAssemblyEmbedsEachWebResource()
        {
            var assembly = typeof(MasterPage).Assembly;
            var attributes = assembly.GetCustomAttributes(typeof(WebResourceAttribute), false)
                .Cast<WebResourceAttribute>().ToDictionary(a => a.WebResource, a => a.ContentType);
            var expected = new[] {
                new[] { "Samples.Precompiled.Main.css", "text/css" },
                new[] { "Samples.Precompiled.Main.js", "text/javascript" },
                new[] { "Samples.Precompiled.images.border_top.gif", "image/gif" },
                new[] { "Samples.Precompiled.images.border_bottom.gif", "image/gif" },
            };
            foreach (var resource in expected)
            {
                Assert.Contains(resource[0], assembly.GetManifestResourceNames());
                Assert.Equal(resource[1], attributes[resource[0]]);
            }
            Assert.True(File.Exists(Path.Combine(Site.Root, "bin", "Samples.Precompiled.dll")));
        }
    }
}
