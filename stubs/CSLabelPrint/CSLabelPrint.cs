// Stand-in for the labeling-machine print helper that 014's Printer uses when FactoryCode is CSP and
// CreateBarcode is on (the labeling machine is a device, not here). It is compiled into 014 under the
// two namespaces Printer imports and nothing else defines. Print hands nothing to a machine: it writes
// each variable as "CSLabel name=value" to System.Diagnostics.Trace, so a listener can read them back.
using System.Collections.Generic;
using System.Diagnostics;
using AutoScale.Model.SystemSettings;

namespace AutoScale.Model.SystemSettings
{
    /// <summary>One named field of the label: its name, its caption and the value to print.</summary>
    public class CSLabelVariables
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public string Value { get; set; }

        public CSLabelVariables(string name, string caption, string value)
        {
            Name = name;
            Caption = caption;
            Value = value;
        }
    }
}

namespace AutoScale.BLL.SystemSettings
{
    public class CSLabelPrintHelper
    {
        private readonly List<CSLabelVariables> variables;

        public CSLabelPrintHelper(List<CSLabelVariables> variables)
        {
            this.variables = variables;
        }

        /// <summary>Printer passes false for the error label and nothing for the batch label.</summary>
        public void Print(bool normalLabel = true)
        {
            Trace.WriteLine("CSLabel " + (normalLabel ? "label" : "error label"));
            foreach (CSLabelVariables v in variables)
            {
                Trace.WriteLine("CSLabel " + v.Name + "=" + v.Value);
            }
        }
    }
}
