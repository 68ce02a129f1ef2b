using System;

namespace AutoScale.Model.PELBENOR.Line
{
    /// <summary>
    /// 数据采集实体
    /// </summary>
    public class DataCollectionModel
    {
        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkOrderNo { get; set; }

        /// <summary>
        /// 产线号
        /// </summary>
        public int LineID { get; set; }

        /// <summary>
        /// 生产批次
        /// </summary>
        public int Batch { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        public int MachineType { get; set; }

        /// <summary>
        /// 属性编码  A1001称重模拟量传感器数字量 A2001合液罐液位 A2002合液罐压力 A2003合液罐温度 A3001增压油压 A3002润滑油温 A3003润滑油压 A3004物料温度 A4001引泡空气压力（instrument air pressure） A4002主控箱温度 A5001蒸汽减压调节阀温度传感器1 A5002蒸汽减压调节阀温度传感器2 A5003蒸汽减压调节阀压力传感器1 A5004蒸汽减压调节阀压力传感器2
        /// </summary>
        public string AttributeID { get; set; }

        /// <summary>
        /// 属性名称            A1001称重模拟量传感器数字量 A2001合液罐液位 A2002合液罐压力 A2003合液罐温度 A3001增压油压 A3002润滑油温 A3003润滑油压 A3004物料温度 A4001引泡空气压力（instrument air pressure） A4002主控箱温度 A5001蒸汽减压调节阀温度传感器1 A5002蒸汽减压调节阀温度传感器2 A5003蒸汽减压调节阀压力传感器1 A5004蒸汽减压调节阀压力传感器2
        /// </summary>
        public string AttributeName { get; set; }

        /// <summary>
        /// 属性值
        /// </summary>
        public string AttributeValue { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
