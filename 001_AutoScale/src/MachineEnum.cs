namespace AutoScale
{
    /// <summary>
    /// FunctionType in App.config: the station's mode, valued as the code tests it: SemiScale and
    /// SemiAutoScale take 6 and 60, the packing reports 2, and 3 with MachineType 99 is the PC manual
    /// scale (the label printer and the reports).
    /// </summary>
    public enum ActionType
    {
        自动PLC正常 = 6,
        自动PLC拨盘 = 60,
        手动 = 2,
        手动一体机PC01 = 3,
        试验 = 4,
        自动_流体称测试 = 5
    }

    /// <summary>
    /// MachineType in App.config: the tank count of the station windows that lay out tanks by it, or the
    /// machine model. The turntable models (M1010, SemiScaleSixty) count tanks in sixes up to 60, as it
    /// lays out MachineType/2/3 columns and turns (MachineType/2)*100; M0804's manual station counts 4;
    /// M0399 is 99 as the printer and reports test it; M2412 is above the 60 tanks a station holds, so
    /// no tank count opens its window.
    /// </summary>
    public enum MachineTypeName
    {
        无名手动电商设备 = 0,
        M0399手动智慧小屋PC01 = 99,
        M0402立邦ABS高效混涂料提取机 = 2,
        M0404中研MRO高温配混称量系统 = 24,
        M0406立邦PVC_TiO2静电纺丝制粉 = 30,
        M0408中研HMC高温配混称量系统 = 36,
        M0409东莞乔士多层高速高扭矩混色机 = 42,
        M0410富巨三异型材填充母粒生产线 = 48,
        M0411东莞乔士双锥倒料配混料混合机组 = 54,
        M0412台虹PVC自动上料系统 = 60,
        M0804一体式电商设备 = 4,
        M2412中研PVC高速高混捏合机 = 2412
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
