namespace MBDeviceService.Operation
{
    /// <summary>
    /// 错误码
    /// </summary>
    public enum CommandError
    {
        /// <summary>
        /// 02H读离散量输入
        /// </summary>
        ReadDiscreteInputsError = (int)CommandCode.ReadInputs + 128,

        /// <summary>
        /// 01H读离散量输出
        /// </summary>
        ReadCoilsError = (int)CommandCode.ReadCoils + 128,

        /// <summary>
        /// 05H写单个离散量输出
        /// </summary>
        WriteSingleCoilError = (int)CommandCode.WriteSingleCoil + 128,

        /// <summary>
        /// 0FH写多个离散量输出
        /// </summary>
        WriteMultipleCoilsError = (int)CommandCode.WriteMultipleCoils + 128,

        /// <summary>
        /// 04H读取输入寄存器
        /// </summary>
        ReadInputRegisterError = (int)CommandCode.ReadInputRegisters + 128,

        /// <summary>
        /// 03H读取保持寄存器
        /// </summary>
        ReadHoldingRegistersError = (int)CommandCode.ReadHoldingRegisters + 128,

        /// <summary>
        /// 06H写单个PLC寄存器
        /// </summary>
        WriteSingleRegisterError = (int)CommandCode.WriteSingleRegister + 128,

        /// <summary>
        /// 10H写多个PLC寄存器
        /// </summary>
        WriteMultipleRegistersError = (int)CommandCode.WriteMultipleRegisters + 128,

        /// <summary>
        /// 17H读/写多个PLC寄存器
        /// </summary>
        ReadWriteMultipleRegistersError = (int)CommandCode.ReadWriteMultipleRegisters + 128,

        /// <summary>
        /// 16H屏蔽写PLC_4X寄存器
        /// </summary>
        MaskWriteRegisterError = (int)CommandCode.MaskWriteRegister + 128,

        /// <summary>
        /// 14H读通用参考
        /// </summary>
        ReadFileRecordError = (int)CommandCode.ReadFileRecord + 128,

        /// <summary>
        /// 15H写通用参考
        /// </summary>
        WriteFileRecordError = (int)CommandCode.WriteFileRecord + 128
    }

}
