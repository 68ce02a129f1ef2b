using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Xunit;

namespace AutoScale.Tests.Templates
{
    /// <summary>
    /// The station templates of 007 (CustomScale) and 016 (MODBUS) are WPF controls, which do not
    /// run under Mono. What starts a batch is their PART_ButtonStart: OnApplyTemplate wires its
    /// click to the licence-gated start and binds it to the run state. WPF finds the control's
    /// template in themes/generic.baml of the control's own assembly.
    /// </summary>
    public class TemplateThemeTests
    {
        private static readonly XNamespace wpf = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";

        [Theory]
        [InlineData("CustomScale", "007_CustomScale")]
        [InlineData("MODBUS", "016_MODBUS")]
        public void The_template_holds_the_start_button_where_wpf_looks_for_it(string assembly, string part)
        {
            Assembly a = Assembly.Load(assembly);
            using (var reader = new ResourceReader(a.GetManifestResourceStream(assembly + ".g.resources")))
            {
                Assert.Contains("themes/generic.baml", reader.Cast<DictionaryEntry>().Select(e => (string)e.Key));
            }
            string dir = System.AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, part))) dir = Path.GetDirectoryName(dir);
            XDocument theme = XDocument.Load(Path.Combine(dir, part, "src", "Themes", "Generic.xaml"));
            XElement style = theme.Root.Elements(wpf + "Style").Single(s => (string)s.Attribute("TargetType") == "{x:Type local:CustomTemplate}");
            Assert.Contains(style.Descendants(wpf + "Button"), e => (string)e.Attribute(x + "Name") == "PART_ButtonStart");
        }
    }
}
