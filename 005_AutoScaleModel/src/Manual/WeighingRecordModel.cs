/*
 * Carries one weighing entry as a mutable set of properties: order, batch, channel and material
 * identifiers, a set value beside a weighed value, and integer flags. Each property reads and
 * writes its own private field with no checks or conversions, so whatever a caller assigns is
 * returned unchanged. WorkOrderCompletionBarcodeModel keeps these entries in a list.
 */
using System;

namespace AutoScale.Model.Manual
{
    public class WeighingRecordModel
    {
        /// <summary>
        /// String fields start as null and the Int32 and decimal fields start at zero. A fresh
        /// instance therefore reports Batch 0 and SetValue 0 rather than a missing value.
        /// </summary>
        private string _WorkOrderNo;
        private Int32 _Batch;
        private string _FormulaType;
        private string _ChannelNo;
        /// <summary>
        /// This field is kept apart from the string ChannelNo. Nothing here derives one from the
        /// other, so a caller that changes one must update the other itself.
        /// </summary>
        private Int32 _ChannelNo_Sort;
        private string _MaterialNo;
        private string _MaterialName;
        /// <summary>
        /// SetValue and WeighingValue are independent decimals. Any difference between them has to
        /// be worked out by the caller: for example, 10.00 set against 9.85 weighed gives 0.15.
        /// </summary>
        private decimal _SetValue;
        private decimal _WeighingValue;
        /// <summary>
        /// IsError and PrintError are Int32 rather than bool. Any integer is accepted, and no range
        /// of values is enforced here.
        /// </summary>
        private Int32 _IsError;
        private Int32 _PrintError;
        private Int32 _ScaleStation;


        public string WorkOrderNo
        {
            get
            {
                return _WorkOrderNo;
            }
            set
            {
                _WorkOrderNo = value;
            }
        }

        public Int32 Batch
        {
            get
            {
                return _Batch;
            }
            set
            {
                _Batch = value;
            }
        }

        public string FormulaType
        {
            get
            {
                return _FormulaType;
            }
            set
            {
                _FormulaType = value;
            }
        }

        public string ChannelNo
        {
            get
            {
                return _ChannelNo;
            }
            set
            {
                _ChannelNo = value;
            }
        }
        public Int32 ChannelNo_Sort
        {
            get
            {
                return _ChannelNo_Sort;
            }
            set
            {
                _ChannelNo_Sort = value;
            }
        }

        public string MaterialNo
        {
            get
            {
                return _MaterialNo;
            }
            set
            {
                _MaterialNo = value;
            }
        }
        public string MaterialName
        {
            get
            {
                return _MaterialName;
            }
            set
            {
                _MaterialName = value;
            }
        }



        public decimal SetValue
        {
            get
            {
                return _SetValue;
            }
            set
            {
                _SetValue = value;
            }
        }

        public decimal WeighingValue
        {
            get
            {
                return _WeighingValue;
            }
            set
            {
                _WeighingValue = value;
            }
        }

        public Int32 IsError
        {
            get
            {
                return _IsError;
            }
            set
            {
                _IsError = value;
            }
        }
        public Int32 PrintError
        {
            get
            {
                return _PrintError;
            }
            set
            {
                _PrintError = value;
            }
        }




        public Int32 ScaleStation
        {
            get
            {
                return _ScaleStation;
            }
            set
            {
                _ScaleStation = value;
            }
        }





    }
}
