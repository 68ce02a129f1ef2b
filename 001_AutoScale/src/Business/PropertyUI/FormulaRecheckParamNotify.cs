/*
 * Holds one production line's recheck state for data binding: the formula the line is set to
 * (GUID, code, name, weight) and the batch barcode last accepted for it (barcode, batch, weight).
 * Each setter stores the value and then raises PropertyChanged with the property's name. This lets
 * bound views refresh whenever ManualScalePC02 clears or fills the barcode fields on a scan, or
 * reads FormulaCode to compare it with a scanned batch.
 */
using System.ComponentModel;
using AutoScale.BLL.Forms;
using Common;

namespace AutoScale.Business.PropertyUI
{
    public class FormulaRecheckParamNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when something has subscribed; the name passed must match
        /// the property name exactly, because bindings match on that string.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Every setter in this class raises the event on each assignment, even when the new value
        /// equals the old one, so clearing an already empty field still notifies.
        /// </summary>
        private string _LineNo;
        public string LineNo
        {
            get { return _LineNo; }
            set
            {
                _LineNo = value;
                OnPropertyChanged("LineNo");
            }
        }

        /// <summary>
        /// The three formula strings start as empty strings, while LineNo, Barcode and BarcodeBatch
        /// start as null and the two decimals start as zero.
        /// </summary>
        private string _FormulaGUID = "";
        public string FormulaGUID
        {
            get { return _FormulaGUID; }
            set
            {
                _FormulaGUID = value;
                OnPropertyChanged("FormulaGUID");
            }
        }

        private string _FormulaCode = "";
        public string FormulaCode
        {
            get { return _FormulaCode; }
            set
            {
                _FormulaCode = value;
                OnPropertyChanged("FormulaCode");
            }
        }

        private string _FormulaName = "";
        public string FormulaName
        {
            get { return _FormulaName; }
            set
            {
                _FormulaName = value;
                OnPropertyChanged("FormulaName");
            }
        }

        private decimal _FormulaWeight;
        public decimal FormulaWeight
        {
            get { return _FormulaWeight; }
            set
            {
                _FormulaWeight = value;
                OnPropertyChanged("FormulaWeight");
            }
        }

        private string _Barcode;
        public string Barcode
        {
            get { return _Barcode; }
            set
            {
                _Barcode = value;
                OnPropertyChanged("Barcode");
            }
        }

        private string _BarcodeBatch;
        public string BarcodeBatch
        {
            get { return _BarcodeBatch; }
            set
            {
                _BarcodeBatch = value;
                OnPropertyChanged("BarcodeBatch");
            }
        }

        private decimal _BarcodeWeight;
        public decimal BarcodeWeight
        {
            get { return _BarcodeWeight; }
            set
            {
                _BarcodeWeight = value;
                OnPropertyChanged("BarcodeWeight");
            }
        }
    }
}
