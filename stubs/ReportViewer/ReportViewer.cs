// Stand-in for Microsoft.Reporting.WinForms, the ReportViewer control with its local (RDLC) report: not
// the report renderer. It takes the report definition, data sources and parameters the program hands it,
// checks them against the definition (each parameter declared, each data set supplied) and shows them
// plainly: the parameters as a list, the first data source as a grid. Only the members 001's report forms call.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public enum DisplayMode { Normal, PrintLayout }

    public enum ZoomMode { Percent }

    public class ReportViewer : UserControl
    {
        private readonly ListBox parameterList = new ListBox { Dock = DockStyle.Top, Height = 120 };
        private readonly DataGridView dataGrid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };

        public ReportViewer()
        {
            LocalReport = new LocalReport();
            Controls.Add(dataGrid);
            Controls.Add(parameterList);
        }

        public LocalReport LocalReport { get; private set; }

        public ZoomMode ZoomMode { get; set; }

        public int ZoomPercent { get; set; }

        /// <summary>Both modes show the same plain view.</summary>
        public void SetDisplayMode(DisplayMode mode)
        {
        }

        /// <summary>Shows the report's parameters and data; throws as the report would when a data set has no data source.</summary>
        public void RefreshReport()
        {
            LocalReport.CheckDataSources();
            parameterList.Items.Clear();
            foreach (ReportParameter p in LocalReport.Parameters)
                parameterList.Items.Add(p.Name + ": " + string.Join(", ", p.Values));
            dataGrid.DataSource = LocalReport.DataSources.Count > 0 ? LocalReport.DataSources[0].Value : null;
        }
    }

    public class LocalReport
    {
        private XDocument definition;
        private string reportPath;
        private readonly List<ReportParameter> parameters = new List<ReportParameter>();

        public string DisplayName { get; set; }

        public Collection<ReportDataSource> DataSources { get; } = new Collection<ReportDataSource>();

        /// <summary>The .rdlc file the report is read from.</summary>
        public string ReportPath
        {
            get { return reportPath; }
            set { reportPath = value; definition = null; }
        }

        internal IList<ReportParameter> Parameters { get { return parameters; } }

        public void LoadReportDefinition(Stream report)
        {
            definition = XDocument.Load(report);
            reportPath = null;
        }

        /// <summary>Sets the values of parameters the report declares; an undeclared name throws.</summary>
        public void SetParameters(IEnumerable<ReportParameter> values)
        {
            HashSet<string> declared = new HashSet<string>(Elements("ReportParameter").Select(e => (string)e.Attribute("Name")));
            foreach (ReportParameter p in values)
            {
                if (!declared.Contains(p.Name))
                    throw new ArgumentException("The report parameter '" + p.Name + "' is not declared in the report.");
                parameters.RemoveAll(o => o.Name == p.Name);
                parameters.Add(p);
            }
        }

        internal void CheckDataSources()
        {
            foreach (XElement ds in Elements("DataSet"))
                if (!DataSources.Any(d => d.Name == (string)ds.Attribute("Name")))
                    throw new InvalidOperationException("A data source instance has not been supplied for the data source '" + (string)ds.Attribute("Name") + "'.");
        }

        private IEnumerable<XElement> Elements(string localName)
        {
            if (definition == null)
            {
                if (reportPath == null)
                    throw new InvalidOperationException("The report definition has not been specified.");
                definition = XDocument.Load(reportPath);
            }
            return definition.Descendants().Where(e => e.Name.LocalName == localName);
        }
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, System.Data.DataTable dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values = new List<string> { value };
        }

        public string Name { get; set; }

        public List<string> Values { get; private set; }
    }
}
