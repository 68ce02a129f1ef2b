/*
 * Models a work order reply from the MES API. MesApi wraps a success flag, a message and one
 * ApiWorkOrder, and that work order lists its material lines as ApiFormula entries in boms. The
 * work order stores plant, machine, order number, date, formula code and batch. It computes its
 * two weight totals from boms on every read instead of storing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AutoScale.Model
{
    /// <summary>
    /// Mes API格式
    /// </summary>
    public class MesApi
    {
        private bool _success;
        private string _msgcontent;
        private ApiWorkOrder _data;

        public bool success { get => _success; set => _success = value; }
        /// <summary>
        /// 返回描述信息
        /// </summary>		
        public string MsgContent { get => _msgcontent; set => _msgcontent = value; }
        /// <summary>
        /// 工单数据
        /// </summary>		
        public ApiWorkOrder data { get => _data; set => _data = value; }
    }
    public class ApiWorkOrder
    {
        private string _plant;
        private int _machineid;
        private string _workorderno, _workorderdate, _formulacode;

        private int _batch;
        private List<ApiFormula> _boms;

        /// <summary>
        /// 工厂ID
        /// </summary>		
        public string plant { get => _plant; set => _plant = value; }

        public int machineId { get => _machineid; set => _machineid = value; }

        public string workOrderNo { get => _workorderno; set => _workorderno = value; }

        public string workOrderDate { get => _workorderdate; set => _workorderdate = value; }

        /// <summary>
        /// 配方编号
        /// </summary>		
        public string formulaCode { get => _formulacode; set => _formulacode = value; }

        /// <summary>
        /// Sums MaterialWeight over every entry in boms each time it is read. When boms is null or
        /// empty it returns 0; for example, entries of 12.5 and 7.5 give 20.
        /// </summary>
        public decimal formulaWeight
        {
            get
            {
                // The null check runs before Count(), so a missing list returns 0 instead of
                // throwing.
                if (boms != null && boms.Count() > 0)
                {
                    return boms.Sum(s => s.MaterialWeight);
                }
                return 0;
            }

        }

        public int batch { get => _batch; set => _batch = value; }

        /// <summary>
        /// Returns the same bom sum multiplied by batch. With a sum of 20 and a batch of 3 it
        /// returns 60. A batch of 0, or boms that are null or empty, gives 0.
        /// </summary>
        public decimal woWeight
        {
            get
            {
                if (boms != null && boms.Count() > 0)
                {
                    return boms.Sum(s => s.MaterialWeight) * batch;
                }
                return 0;
            }
        }

        public List<ApiFormula> boms { get => _boms; set => _boms = value; }
    }

    /// <summary>
    /// One material line of a work order: material number, name and weight, the bucket it is dosed
    /// from, and the same speed, inching, drop and tolerance values that BucketParamsModel holds.
    /// </summary>
    public class ApiFormula
    {
        private string _materialno;
        private decimal _materialweight;
        public string MaterialNo { get => _materialno; set => _materialno = value; }

        public decimal MaterialWeight { get => _materialweight; set => _materialweight = value; }

        /// <summary>
        /// 料斗号
        /// </summary>		
        public string BucketNo { get => _BucketNo; set => _BucketNo = value; }

        public string MaterialName { get => _materialname; set => _materialname = value; }

        public decimal Speed2 { get => _speed2; set => _speed2 = value; }

        public decimal Speed3 { get => _speed3; set => _speed3 = value; }

        public decimal Inching { get => _inching; set => _inching = value; }

        public decimal DropDiff { get => _dropdiff; set => _dropdiff = value; }

        public decimal Tolerance { get => _Tolerance; set => _Tolerance = value; }

        /// <summary>
        /// Unlike the other string fields, which start null, _BucketNo starts as an empty string,
        /// so BucketNo reads "" until it is set. The field is public and can also be written
        /// directly.
        /// </summary>
        public string _BucketNo = "";
        private decimal _Tolerance = 0;
        private string _materialname;
        private decimal _speed2;
        private decimal _speed3;
        private decimal _inching;
        private decimal _dropdiff;
    }
}
