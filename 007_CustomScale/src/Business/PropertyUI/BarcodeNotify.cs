/*
 * Holds the barcode being checked, the last three rejected barcodes and an auto-print switch as
 * bindable properties, and raises PropertyChanged on every write so a bound view refreshes.
 * AddErrorBarcode appends to listErrorBaroces, trims it to three entries and copies them into
 * ErrorBarcode1 to ErrorBarcode3, oldest first. Dispose blanks the four barcode texts but leaves
 * the list and AutoPrint as they are.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Common;

namespace CustomScale.Business.PropertyUI
{
    /// <summary>
    /// 绑定条码
    /// </summary>
    public class BarcodeNotify : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name; nothing happens when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 当前检测的条码
        /// </summary>
        private string _Barcode = "";
        public string Barcode
        {
            get { return _Barcode; }
            set
            {
                if (_Barcode != value)
                {
                    _Barcode = value;
                }
                // Raised even when the value is unchanged, so assigning the same barcode again
                // still makes bindings re-read it.
                OnPropertyChanged("Barcode");
            }
        }

        /// <summary>
        /// 错误条码1
        /// </summary>
        private string _ErrorBarcode1 = "";
        public string ErrorBarcode1
        {
            get { return _ErrorBarcode1; }
            set
            {
                if (_ErrorBarcode1 != value)
                {
                    _ErrorBarcode1 = value;
                }
                OnPropertyChanged("ErrorBarcode1");
            }
        }

        /// <summary>
        /// 错误条码2
        /// </summary>
        private string _ErrorBarcode2 = "";
        public string ErrorBarcode2
        {
            get { return _ErrorBarcode2; }
            set
            {
                if (_ErrorBarcode2 != value)
                {
                    _ErrorBarcode2 = value;
                }
                OnPropertyChanged("ErrorBarcode2");
            }
        }

        /// <summary>
        /// 错误条码3
        /// </summary>
        private string _ErrorBarcode3 = "";
        public string ErrorBarcode3
        {
            get { return _ErrorBarcode3; }
            set
            {
                if (_ErrorBarcode3 != value)
                {
                    _ErrorBarcode3 = value;
                }
                OnPropertyChanged("ErrorBarcode3");
            }
        }

        private bool _AutoPrint = false;
        /// <summary>
        /// 自动打印
        /// </summary>
        public bool AutoPrint
        {
            get { return _AutoPrint; }
            set
            {
                if (_AutoPrint != value)
                {
                    _AutoPrint = value;
                }
                OnPropertyChanged("AutoPrint");
            }
        }
        /// <summary>
        /// 错误条码列表
        /// </summary>
        public List<string> listErrorBaroces = new List<string>();
        /// <summary>
        /// 加入到错误条码列表
        /// </summary>
        /// <param name="Barcode">条码</param>
        public void AddErrorBarcode(string Barcode)
        {
            try
            {
                listErrorBaroces.Add(Barcode);
                // The three slots are blanked first, so a slot with no list entry behind it shows
                // empty rather than a stale barcode.
                ErrorBarcode1 = "";
                ErrorBarcode2 = "";
                ErrorBarcode3 = "";
                // Only one entry is dropped per call, which keeps the list at three when it only
                // grows through this method: with A, B and C already held, adding D removes A and
                // leaves B, C and D.
                if (listErrorBaroces.Count > 3)
                    listErrorBaroces.RemoveAt(0);
                // Slots are filled by list position with the oldest in ErrorBarcode1, so B, C, D
                // fill the slots in that order; indexes past 2 match no case and are ignored.
                for (int i = 0; i < listErrorBaroces.Count; i++)
                {
                    switch (i)
                    {
                        case 0:
                            ErrorBarcode1 = listErrorBaroces[i];
                            break;
                        case 1:
                            ErrorBarcode2 = listErrorBaroces[i];
                            break;
                        case 2:
                            ErrorBarcode3 = listErrorBaroces[i];
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers never see an exception and the
                // slots may be left part-filled.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DateTime);
            }
        }

        #region 构造函数
        /// <summary>
        /// Each write below raises PropertyChanged; because listErrorBaroces is kept, the next
        /// AddErrorBarcode call shows earlier entries again.
        /// </summary>
        public void Dispose()
        {
            Barcode = "";
            ErrorBarcode1 = "";
            ErrorBarcode2 = "";
            ErrorBarcode3 = "";
        }

        public BarcodeNotify()
        {
        }
        #endregion
    }
}
