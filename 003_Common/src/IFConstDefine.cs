using System;

namespace Common
{
    /// <summary>
    /// 二平台定义
    /// </summary>
    public enum EquipType
    {
        /// <summary>
        /// BELLATIA
        /// </summary>
        BELLATIA = 0,

        /// <summary>
        ///  混炼称量
        /// </summary>
        MWS = 1,

        /// <summary>
        /// The other equipment kinds the interface checks name
        /// </summary>
        Mixing = 2,
        BatchMixer = 3,
        WMSPS = 4,
        DWS = 5,
        All = 6,
        NULL = 7,
    }

    /// <summary>
    /// 机台功能类型 (MachineAttribute.FunctionType, Mtd.FunctionType)
    /// </summary>
    public enum FunctionType
    {
        /// <summary>
        /// 全部
        /// </summary>
        All = 0,
        /// <summary>
        /// 配料
        /// </summary>
        Add = 1,
        /// <summary>
        /// 人工配料
        /// </summary>
        Discharging = 2,
        /// <summary>
        /// 抓取
        /// </summary>
        Grab = 3,
    }

    /// <summary>
    /// Values are static fields, not const, so they can be reassigned at run time and every reader
    /// sees the change.
    /// </summary>
    public struct IFType
    {
        /// <summary>
        /// 写入数据
        /// </summary>
        public static string WriteData = "WriteData";
        /// <summary>
        /// 查询数据
        /// </summary>
        public static string SearchData = "SearchData";
        /// <summary>
        /// 报告数据
        /// </summary>
        public static string ReportData = "ReportData";
    }

    /// <summary>
    /// Codes sent with IFType.WriteData; both ends must use exactly these spellings.
    /// </summary>
    public struct WriteDataIFCode
    {
        /// <summary>
        /// 增加物料信息
        /// </summary>
        public static string AddParts = "AddParts";
        /// <summary>
        /// 更新物料信息
        /// </summary>
        public static string UpdateParts = "UpdateParts";
        /// <summary>
        /// 删除物料信息
        /// </summary>
        public static string DeleteParts = "DeleteParts";
        /// <summary>
        /// 增加物料条码信息
        /// </summary>
        public static string AddMaterialBarcode = "AddMaterialBarcode";
        /// <summary>
        /// 更新物料条码信息
        /// </summary>
        public static string UpdateMaterialBarcode = "UpdateMaterialBarcode";
        /// <summary>
        /// 删除物料条码信息
        /// </summary>
        public static string DeleteMaterialBarcode = "DeleteMaterialBarcode";
        /// <summary>
        /// 增加配方信息
        /// </summary>
        public static string AddFormula = "AddFormula";
        /// <summary>
        /// 更新配方信息
        /// </summary>
        public static string UpdateFormula = "UpdateFormula";
        /// <summary>
        /// 删除配方信息
        /// </summary>
        public static string DeleteFormula = "DeleteFormula";
        /// <summary>
        /// 增加工单
        /// </summary>
        public static string AddWorkOrder = "AddWorkOrder";
        /// <summary>
        /// 更新工单
        /// </summary>
        public static string UpdateWorkOrder = "UpdateWorkOrder";
        /// <summary>
        /// 删除工单
        /// </summary>
        public static string DeleteWorkOrder = "DeleteWorkOrder";

    }

    /// <summary>
    /// Codes sent with IFType.SearchData; these are plain strings and are matched as such.
    /// </summary>
    public struct SearchDataIFCode
    {
        /// <summary>
        /// 取得所有工单列表
        /// </summary>
        public static string GetWorkOrder = "GetWorkOrder";
        /// <summary>
        /// 取得回称记录
        /// </summary>
        public static string GetWeighingRecord = "GetWeighingRecord";
        /// <summary>
        /// 取得追溯数据接口
        /// </summary>
        public static string GetTraceBackData = "GetTraceBackData";
        /// <summary>
        /// 获得所有报警记录
        /// </summary>
        public static string GetAlarmLog = "GetAlarmLog";
        /// <summary>
        /// 获得物料消耗数据
        /// </summary>
        public static string GetMaterialConsumption = "GetMaterialConsumption";
        /// <summary>
        /// 获得工单的混炼过程数据
        /// </summary>
        public static string GetProcessData = "GetProcessData";
    }

    /// <summary>
    /// Status values are the strings "1", "0" and "-1" rather than numbers, so comparisons must be
    /// string comparisons.
    /// </summary>
    public struct IFState
    {
        public static string Suc = "1";

        public static string Fail = "0";

        public static string Exception = "-1";
    }

    /// <summary>
    /// Each value must equal a column name in the machine XML, because GetMachineAttributeValue
    /// uses it directly as the column name.
    /// </summary>
    public struct MachineAttribute
    {
        public static string BU_Code = "BU_Code";
        public static string MachineID = "MachineID";
        public static string IP = "IP";
        public static string DBIP = "DBIP";
        public static string MachineType = "MachineType";
        public static string FunctionType = "FunctionType";
        public static string OnLineManualScaleType = "OnLineManualScaleType";
        public static string MSBucketNum = "MSBucketNum";
        public static string LineNo = "LineNo";

        /// <summary>
        /// 是否有可能有橡胶称
        /// </summary>
        public static string RubberScaleExist = "RubberScaleExist";
        /// <summary>
        /// 1是补料称  2是手送
        /// </summary>
        public static string ScaleType = "ScaleType";
        /// <summary>
        /// 己称自动中不称油的开关
        /// </summary>
        public static string UseAutomaticControl = "UseAutomaticControl";
    }

    /// <summary>
    /// States are numeric strings that run in order from 1 to 3.
    /// </summary>
    public struct WorkOrderState
    {
        /// <summary>
        /// 未生产
        /// </summary>
        public static string UnProd = "1";
        /// <summary>
        /// 生产中
        /// </summary>
        public static string Proding = "2";
        /// <summary>
        /// 完成生产
        /// </summary>
        public static string ProdEnd = "3";
    }

    /// <summary>
    /// Short codes for the operation type; a receiver must compare them exactly as written.
    /// </summary>
    public struct OperateMode
    {
        public static string Add = "Add";

        public static string Upt = "Upt";

        public static string Del = "Del";
    }

    /// <summary>
    /// Unlike the other groups, these are int constants, so they are compiled into callers; value 5
    /// follows 2 with no 3 or 4 defined.
    /// </summary>
    public struct PartClass
    {
        /// <summary>
        /// 原料
        /// </summary>
        public const int P = 1;
        /// <summary>
        /// 辅料
        /// </summary>
        public const int S = 2;
        /// <summary>
        /// 混合物料
        /// </summary>
        public const int M = 5;
    }
}
