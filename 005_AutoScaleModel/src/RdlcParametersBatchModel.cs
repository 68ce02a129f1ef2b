/*
 * Holds one batch's printable values as strings: machine, print time, user, formula, work order,
 * batch number, weights, start, finish and elapsed time, barcode and operator. Each property only
 * stores and returns its own field, so numbers and times must already be formatted by whoever
 * fills it. The text is passed on exactly as assigned, and unset properties are null.
 */
namespace AutoScale.Model
{
    public class RdlcParametersBatchModel
    {
        /// <summary>
        /// MachineID is a string here, while WorkOrderModel keeps MachineID as int?. A value such
        /// as 2 has to be turned into "2" when copied across, and a null int? needs its own
        /// handling.
        /// </summary>
        private string _machineid;
        private string _printtime;
        private string _loginuser;
        private string _formulacode;
        private string _formulaname;
        private string _workorderno;
        /// <summary>
        /// Batch is a string here, unlike the Int32 Batch on the manual models. A number must be
        /// converted before assignment, for example 3 to "3".
        /// </summary>
        private string _batch;
        private string _formulaweight;
        /// <summary>
        /// Both weights are held as text. Comparing FormulaWeight with ActualWeight means parsing
        /// both back to numbers first.
        /// </summary>
        private string _actualweight;
        private string _starttime;
        private string _finishtime;
        /// <summary>
        /// Elapsed time is not worked out from the start and finish strings. With a start of
        /// 08:00:00 and a finish of 08:05:30, the caller must assign the 00:05:30 itself.
        /// </summary>
        private string _usetime;
        private string _barcode;
        private string _operator;

        public string MachineID
        {
            get
            {
                return _machineid;
            }
            set
            {
                _machineid = value;
            }
        }
        public string PrintTime
        {
            get
            {
                return _printtime;
            }
            set
            {
                _printtime = value;
            }
        }

        public string LoginUser
        {
            get
            {
                return _loginuser;
            }
            set
            {
                _loginuser = value;
            }
        }

        public string FormulaCode
        {
            get
            {
                return _formulacode;
            }
            set
            {
                _formulacode = value;
            }
        }

        public string FormulaName
        {
            get
            {
                return _formulaname;
            }
            set
            {
                _formulaname = value;
            }
        }

        public string WorkOrderNo
        {
            get
            {
                return _workorderno;
            }
            set
            {
                _workorderno = value;
            }
        }

        public string Batch
        {
            get
            {
                return _batch;
            }
            set
            {
                _batch = value;
            }
        }
        public string FormulaWeight
        {
            get
            {
                return _formulaweight;
            }
            set
            {
                _formulaweight = value;
            }
        }

        public string ActualWeight
        {
            get
            {
                return _actualweight;
            }
            set
            {
                _actualweight = value;
            }
        }

        /// <summary>
        /// This property is exposed as BatchStartTime but backed by _starttime; BatchFinishTime and
        /// BatchUseTime follow the same pattern. A search for the property name will not find the
        /// field.
        /// </summary>
        public string BatchStartTime
        {
            get
            {
                return _starttime;
            }
            set
            {
                _starttime = value;
            }
        }
        public string BatchFinishTime
        {
            get
            {
                return _finishtime;
            }
            set
            {
                _finishtime = value;
            }
        }
        public string BatchUseTime
        {
            get
            {
                return _usetime;
            }
            set
            {
                _usetime = value;
            }
        }

        public string Barcode
        {
            get
            {
                return _barcode;
            }
            set
            {
                _barcode = value;
            }
        }
        /// <summary>
        /// Operator and LoginUser are separate fields. Nothing here fills one from the other, so
        /// each must be assigned on its own.
        /// </summary>
        public string Operator
        {
            get
            {
                return _operator;
            }
            set
            {
                _operator = value;
            }
        }




    }
}
