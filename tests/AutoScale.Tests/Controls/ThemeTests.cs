using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Xunit;

namespace AutoScale.Tests.Controls
{
    /// <summary>
    /// WPF does not run here, so the theme is checked as WPF finds it: the dictionary at
    /// themes/generic.baml in the CustomControl assembly, and in it a template for each control
    /// that the stations place, holding the parts that the control wires in OnApplyTemplate.
    /// </summary>
    public class ThemeTests
    {
        private static readonly XNamespace wpf = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";

        [Fact]
        public void ThemeDictionaryIsWhereWpfLooksForIt()
        {
            Assembly cc = Assembly.Load("CustomControl");
            using (var reader = new ResourceReader(cc.GetManifestResourceStream("CustomControl.g.resources")))
            {
                var keys = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
                Assert.Contains("themes/generic.baml", keys);
            }
        }

        [Fact]
        public void EachStationControlHasATemplateWithItsParts()
        {
            string dir = System.AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "017_CustomControl"))) dir = Path.GetDirectoryName(dir);
            XDocument theme = XDocument.Load(Path.Combine(dir, "017_CustomControl", "src", "Themes", "Generic.xaml"));
            var parts = new[] { "ccSRun:PART_Button", "ccButton:PART_Button", "ccBucket:PART_BucketTitle", "ccBucket:PART_BucketType" };
            foreach (string[] cp in parts.Select(p => p.Split(':')))
            {
                XElement style = theme.Root.Elements(wpf + "Style").Single(s => (string)s.Attribute("TargetType") == "{x:Type local:" + cp[0] + "}");
                Assert.Contains(style.Descendants(wpf + "ControlTemplate").Single().Descendants(), e => (string)e.Attribute(x + "Name") == cp[1]);
            }
        }
    }
}
