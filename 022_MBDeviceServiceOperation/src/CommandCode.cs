namespace MBDeviceService
{

    /// <summary>
    /// 命令码
    /// </summary>
    public enum CommandCode
    {

        /// <summary>
        /// 02H读离散量输入
        /// </summary>
        ReadInputs = 2,

        /// <summary>
        /// 01H读离散量输出
        /// </summary>
        ReadCoils = 1,

        /// <summary>
        /// 05H写单个离散量输出
        /// </summary>
        WriteSingleCoil = 5,

        /// <summary>
        /// 0FH写多个离散量输出
        /// </summary>
        WriteMultipleCoils = 0x0F,

        /// <summary>
        /// 04H读取输入寄存器
        /// </summary>
        ReadInputRegisters = 4,

        /// <summary>
        /// 03H读取保持寄存器
        /// </summary>
        ReadHoldingRegisters = 3,

        /// <summary>
        /// 06H写单个PLC寄存器
        /// </summary>
        WriteSingleRegister = 6,

        /// <summary>
        /// 10H写多个PLC寄存器
        /// </summary>
        WriteMultipleRegisters = 0x10,

        /// <summary>
        /// 17H读/写多个PLC寄存器
        /// </summary>
        ReadWriteMultipleRegisters = 0x17,

        /// <summary>
        /// 16H屏蔽写PLC_4X寄存器
        /// </summary>
        MaskWriteRegister = 0x16,

        /// <summary>
        /// 14H读通用参考
        /// </summary>
        ReadFileRecord = 0x14,

        /// <summary>
        /// 15H写通用参考
        /// </summary>
        WriteFileRecord = 0x15,

        /// <summary>
        /// 自定义功能码41H
        /// </summary>
        CustomFunCode65 = 0x41,

        /// <summary>
        /// 回送
        /// </summary>
        LoopBack = 0x42,

        /// <summary>
        /// 读取Mettler数据
        /// </summary>
        ReadMettlerData = 0x43,

        /// <summary>
        /// The names ModbusProtocol_2 and its callers use for the same function codes
        /// </summary>
        None = 0,
        ReadBool = ReadCoils,
        ReadBoolInput = ReadInputs,
        ReadInt16 = ReadHoldingRegisters,
        WriteMixed = WriteSingleCoil,
        WriteDataInMixed = WriteSingleRegister,
        FoceCoil = WriteMultipleCoils,
        WirteInt16 = WriteMultipleRegisters,
        CustomFunctionCode = CustomFunCode65,
        ReadCoilStatus = ReadCoils,
        WriteMultCoils = WriteMultipleCoils,
        ForceMultCoils = WriteSingleCoil,

        /// <summary>
        /// The names the BLL sends the custom function code 41H under (YHModbusProtocol)
        /// </summary>
        YHAck = CustomFunCode65,
        CNMD_WT_FORMULA_AUTH = CustomFunCode65,
        命令0X41_顷倒允许或顷倒复位允许或PAUSE允许 = CustomFunCode65,
    }
}
