namespace AutoScale
{
    /// <summary>
    /// FunctionType in App.config: the station's mode, in the order App_Startup's switch takes them
    /// (3 with MachineType 99 is the PC manual scale, as the label printer and the reports test it).
    /// </summary>
    public enum ActionType
    {
        自动PLC正常 = 0,
        自动PLC拨盘 = 1,
        手动 = 2,
        手动一体机PC01 = 3,
        试验 = 4,
        自动_流体称测试 = 5
    }

    /// <summary>
    /// MachineType in App.config: the machine model, numbered by the last two digits of its code
    /// (M0399 is 99).
    /// </summary>
    public enum MachineTypeName
    {
        无名手动电商设备 = 0,
        M0399手动智慧小屋PC01 = 99,
        M0402立邦ABS高效混涂料提取机 = 2,
        M0404中研MRO高温配混称量系统 = 4,
        M0406立邦PVC_TiO2静电纺丝制粉 = 6,
        M0408中研HMC高温配混称量系统 = 8,
        M0409东莞乔士多层高速高扭矩混色机 = 9,
        M0410富巨三异型材填充母粒生产线 = 10,
        M0411东莞乔士双锥倒料配混料混合机组 = 11,
        M0412台虹PVC自动上料系统 = 12,
        M0804一体式电商设备 = 4,
        M2412中研PVC高速高混捏合机 = 12
    }

    /// <summary>
    /// CommType in App.config: 0 the PLC on a serial/TCP link, 1 the OPC PC, 2 an OPC server.
    /// </summary>
    public enum CommTypeName
    {
        COM口 = 0,
        OPC工控机 = 1,
        OPCServer = 2
    }

    /// <summary>
    /// OnLineManualScaleType in App.config: up to 1 no online manual scale; 2 the manual scale weighs
    /// a batch after its bucket leaves, 3 once its bucket has entered.
    /// </summary>
    public enum OnLineManualScaleType
    {
        单缸手动 = 1,
        VirtualManualScale = 1,
        BatchCompleteMetering = 2,
        BatchStartMetering = 3
    }

    /// <summary>
    /// MachineNum in App.config: the number of machines the station drives.
    /// </summary>
    public enum MachineNumName
    {
        单机 = 1,
        双机双机架 = 2
    }
}
