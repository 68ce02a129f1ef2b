/*
 * Groups one batch of a work order with its barcode, product and material details and the list of
 * WeighingRecordModel entries behind it. Every property is a plain get/set over a private field,
 * with no validation and no link between the fields. The weighing list is held by reference, so
 * the code that builds it and this object share the same list.
 */
using System;
using System.Collections.Generic;

namespace AutoScale.Model.Manual
{
    public class WorkOrderCompletionBarcodeModel
    {
        /// <summary>
        /// WorkOrderNo and Batch also exist on each WeighingRecordModel in the list. This class
        /// does not check that the two copies agree.
        /// </summary>
        private string _WorkOrderNo;
        private string _ProductNo;
        private Int32 _Batch;
        /// <summary>
        /// Batch and CurrentBatch are unrelated integers here. Neither is checked against the
        /// other, so a pair such as CurrentBatch 3 with Batch 2 is stored as given.
        /// </summary>
        private Int32 _CurrentBatch;
        private string _FormulaType;
        private string _Barcode;
        /// <summary>
        /// BatchWeight is not computed from the weighing list. If it should equal the sum of
        /// WeighingValue over the records, the caller must add them up and assign the total.
        /// </summary>
        private decimal _BatchWeight;
        private string _MaterialNo;
        private string _MaterialName;
        /// <summary>
        /// This field is not initialised, so listWeighingRecordModels is null until a list is
        /// assigned. Code that adds records must create the list first.
        /// </summary>
        private List<WeighingRecordModel> _listWeighingRecordModels;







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
        public string ProductNo
        {
            get
            {
                return _ProductNo;
            }
            set
            {
                _ProductNo = value;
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
        public Int32 CurrentBatch
        {
            get
            {
                return _CurrentBatch;
            }
            set
            {
                _CurrentBatch = value;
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
        public string Barcode
        {
            get
            {
                return _Barcode;
            }
            set
            {
                _Barcode = value;
            }
        }

        public decimal BatchWeight
        {
            get
            {
                return _BatchWeight;
            }
            set
            {
                _BatchWeight = value;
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

        public List<WeighingRecordModel> listWeighingRecordModels
        {
            get
            {
                // Returns the stored list itself, so Add or Remove on the result changes this
                // object's contents.
                return _listWeighingRecordModels;
            }
            set
            {
                _listWeighingRecordModels = value;
            }
        }

    }
}
