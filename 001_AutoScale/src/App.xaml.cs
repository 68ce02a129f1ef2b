/*
 * Sets up the process when WPF raises the Startup event, and chooses which main window opens. A
 * named mutex keeps a second copy from running. The code then copies appSettings into static Mtd
 * fields and, when DBIP points at the local machine, starts the matching SQL Server service and
 * waits for it to run. After that it loads the language resources, clears logs and runs the
 * EncryptDogMtd check. It then sets StartupUri from FunctionType, CommType, MachineType,
 * MachineNum and OnLineManualScaleType, and calls the database and config checks before the window
 * opens. The later steps read the Mtd fields, so the config reads must come first.
 */
using Common;
using RS4In4Out;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using AutoScaleEncryptDogMtd;
using AutoScale.Business.Common.SystemClass;

namespace AutoScale
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : System.Windows.Application
    {
        //互斥量
        private Mutex mutex;       

        /// <summary>
        /// WPF opens the window named by StartupUri only after the Startup handlers return, so
        /// App_Startup can still pick the main window.
        /// </summary>
        public App()
        {           
            this.Startup += new StartupEventHandler(App_Startup);
        }
        //程序启动时
        void App_Startup(object sender, StartupEventArgs e)
        { 
            // Any exception thrown before a window is chosen comes to the final catch, which shows
            // the message and shuts the application down. This includes a missing key, a bad
            // number and a missing resource file.
            try
            {
                //互斥锁
                mutex = new Mutex(true, "AutoScale", out bool ret_MuteX);
                // The mutex is created as owned under the name "AutoScale". ret_MuteX is false
                // when another process already holds that name. The field keeps the Mutex object
                // referenced for as long as the App lives.
                if (!ret_MuteX)
                {                      
                    // The Hand icon marks this as a stop message; after OK the process ends at the
                    // next line.
                    System.Windows.MessageBox.Show("程序已打开", "", MessageBoxButton.OK, MessageBoxImage.Hand);                      
                    // Environment.Exit ends the process at once, so none of the later startup
                    // steps run for the second copy.
                    System.Environment.Exit(0);
                }                   
                //读配置文件
                Mtd.BU_Code = String.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["BU_Code"].ToString()) ? "A1" : ConfigurationManager.AppSettings["BU_Code"].ToString();
                // The default is used only when the key exists and is blank or whitespace. A
                // missing key makes ToString throw, which aborts startup through the outer catch.
                Mtd.MachineID = String.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["MachineID"].ToString()) ? "1" : ConfigurationManager.AppSettings["MachineID"].ToString();
                // Decimal.Parse runs before the culture lines below, so it uses the thread's
                // current culture at this point. A value such as "1.5" therefore depends on the
                // decimal separator of that culture.
                Mtd.BucketLowGaugeValue = String.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["BucketLowGaugeValue"].ToString()) ? 0 : Decimal.Parse(ConfigurationManager.AppSettings["BucketLowGaugeValue"].ToString());
                // A blank MachineType falls back to 20 and a blank FunctionType to 0. Text that
                // isn't a number makes int.Parse throw and ends startup.
                Mtd.MachineType = String.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["MachineType"].ToString()) ? 20 : int.Parse(ConfigurationManager.AppSettings["MachineType"].ToString());
                Mtd.FunctionType = String.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["FunctionType"].ToString()) ? 0 : int.Parse(ConfigurationManager.AppSettings["FunctionType"].ToString());
                Mtd.Language = ConfigurationManager.AppSettings["Language"].ToString();
                Mtd.BarcodeCheckingType = String.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["BarcodeCheckingType"].ToString()) ? "1" : ConfigurationManager.AppSettings["BarcodeCheckingType"].ToString();
                // These flags are true only for the exact text "Y". Values such as "y" or "Yes"
                // give false.
                Mtd.MESExist = ConfigurationManager.AppSettings["MESExist"].ToString() == "Y";
                Mtd.FormulaNeedVerify = ConfigurationManager.AppSettings["FormulaNeedVerify"].ToString() == "Y";
                Mtd.AllowDeleteFormula = ConfigurationManager.AppSettings["AllowDeleteFormula"].ToString() == "Y";
                Mtd.FoolProofing = ConfigurationManager.AppSettings["FoolProofing"].ToString() == "Y";
                Mtd.CompletionBarcodeUpload = ConfigurationManager.AppSettings["CompletionBarcodeUpload"].ToString() == "Y";
                // CommType, OnLineManualScaleType, BStationNum and MSCommType have no default. A
                // blank value fails int.Parse and stops startup through the outer catch.
                Mtd.CommType = int.Parse(ConfigurationManager.AppSettings["CommType"].ToString());
                Mtd.OnLineManualScaleType = int.Parse(ConfigurationManager.AppSettings["OnLineManualScaleType"].ToString());
                Mtd.ISOpenCHM = ConfigurationManager.AppSettings["ISOpenCHM"].ToString() == "Y";
                // ImportPath is the only key here that is tested for null first. It may be absent;
                // a missing or blank value falls back to the fixed path text, and any other value
                // is trimmed.
                Mtd.ImportPath = null != ConfigurationManager.AppSettings["ImportPath"] && !String.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["ImportPath"].ToString()) ? ConfigurationManager.AppSettings["ImportPath"].ToString().Trim() : "D\\File";
                Mtd.IntegratedDbMode = ConfigurationManager.AppSettings["IntegratedDbMode"].ToString() == "Y";
                Mtd.EmptyBucketCheckScaleMode = ConfigurationManager.AppSettings["EmptyBucketCheckScaleMode"].ToString();
                Mtd.ManualScaleConfig = ConfigurationManager.AppSettings["ManualScaleConfig"].ToString();
                Mtd.ScaleCOM = ConfigurationManager.AppSettings["ScaleCOM"].ToString();
                Mtd.FoolProofingCOM = ConfigurationManager.AppSettings["FoolProofingCOM"].ToString();
                Mtd.BStationNum = int.Parse(ConfigurationManager.AppSettings["BStationNum"].ToString());
                Mtd.MSCommType = int.Parse(ConfigurationManager.AppSettings["MSCommType"].ToString());
                // UseModbusInterface is optional. When the key is absent, Mtd.UseModbusInterface
                // keeps whatever value it already had.
                if (ConfigurationManager.AppSettings["UseModbusInterface"] != null)
                {
                    Mtd.UseModbusInterface = ConfigurationManager.AppSettings["UseModbusInterface"].ToString() == "Y";
                }
                if (ConfigurationManager.AppSettings["ManualScaleConfig"] != null)
                {
                    try
                    {
                        Mtd.ManualScaleConfig = ConfigurationManager.AppSettings["ManualScaleConfig"].ToString();
                        // The value is expected as six hyphen-separated fields. For example,
                        // "1-2-0-1-3-1" gives MSBucket true, MSBucketNum 2, MSDischargeLock false,
                        // MSEntryLock true, MSScaleType 3 and MSCommunicationType 1.
                        List<string> ls_cinf = Mtd.ManualScaleConfig.Split('-').ToList();
                        // Split returns at least one element, so this test passes even for a short
                        // value. A value with fewer than six fields throws an index error partway
                        // through the assignments below.
                        if (ls_cinf.Count > 0)
                        {
                            Mtd.MSBucket = ls_cinf[0] == "1";
                            Mtd.MSBucketNum = Convert.ToInt32(ls_cinf[1]);
                            Mtd.MSDischargeLock = ls_cinf[2] == "1";
                            Mtd.MSEntryLock = ls_cinf[3] == "1";
                            Mtd.MSScaleType = Convert.ToInt32(ls_cinf[4]);
                            Mtd.MSCommunicationType = Convert.ToInt32(ls_cinf[5]);
                        }
                    }
                    catch
                    {
                        // A failed parse only shows this message and startup goes on. Any MS
                        // fields assigned before the failing field keep their new values.
                        System.Windows.MessageBox.Show($"AppConfig->ManualScaleConfig Error!");
                    }
                }
                //数据库启动判断
                string ls_DbIp = ConfigurationManager.AppSettings["DBIP"].ToString();
                if (ls_DbIp.IndexOf('.') == 0 || ls_DbIp.IndexOf("127.0.0.1") == 0)
                {
                    Action act_s = null;               
                    ServiceController Controller = new ServiceController();               
                    Controller.MachineName = "localhost";
                    //.  或  .\实例名
                    int DbIpSPL = ls_DbIp.IndexOf("\\");
                    if (DbIpSPL > 0)
                    {
                        //非默认实例，带\表明                    
                        Controller.ServiceName = $"MSSQL${ls_DbIp.Substring(DbIpSPL + 1).ToUpper()}";
                    }
                    else
                    {
                        Controller.ServiceName = "MSSQLSERVER";
                    }                    
                    bool Ret_Service = false;
                    // The installed services are scanned first so that Refresh and Status are only
                    // touched for a service that exists on this machine.
                    foreach (ServiceController csi in ServiceController.GetServices())
                    {
                        if (csi.ServiceName == Controller.ServiceName)
                        {
                            Ret_Service = true;
                            break;
                        }
                    }
                    if (Ret_Service)
                    {
                        //避免当前实例是activity状态，或者实例错误
                        Controller.Refresh();
                        // Start only sends the start request. The task below polls every 500 ms
                        // until the service reports Running. Wait blocks the startup thread, with
                        // no time limit, until that happens.
                        if (Controller.Status != ServiceControllerStatus.Running)
                        {
                            Controller.Start();
                            // act_s is still null here, so the polling action is always assigned
                            // on this path.
                            act_s ??= () => { while (Controller.Status != ServiceControllerStatus.Running) { Thread.Sleep(500); Controller.Refresh(); } };
                            var sqlStatusTask = new Task(act_s);
                            sqlStatusTask.Start();
                            sqlStatusTask.Wait();
                            sqlStatusTask.Dispose();
                        }                        
                    }
                    else
                    {
                        // Returning here skips the language, log, check and window-selection
                        // steps, so no StartupUri is set and no main window opens.
                        System.Windows.MessageBox.Show("Database service does not exist. Please contact your system administrator.");
                        return;
                    }
                }
                //语言设置
                if (!string.IsNullOrEmpty(Mtd.Language))
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(Mtd.Language);
                // The file name is built from Language even when it is empty. For example, "zh-CN"
                // gives "Resources/Resources.zh-CN.xaml". If no such resource exists, loading it
                // throws and startup ends in the outer catch.
                string filestring = $"Resources/Resources.{Mtd.Language}.xaml";
                Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(filestring, UriKind.RelativeOrAbsolute) });
                //清理Logs
                new Mtd().ClearLogs();                    
                //验证加密狗状态                                 
                if (Mtd.FunctionType != (int)ActionType.手动一体机PC01
                || Mtd.MachineType != (int)MachineTypeName.M0399手动智慧小屋PC01)
                { 
                    // The check is skipped only when FunctionType is 手动一体机PC01 and MachineType is
                    // M0399手动智慧小屋PC01 together. Every other combination runs it.
                    EncryptDogMtd.AppEncryptDogCheck(); 
                }
                //对不同的设备型号，启动不同的主窗体
                int functionType = Mtd.FunctionType;
                // The configured FunctionType picks the case; a value with no case opens no window.
                switch (functionType)
                {
                    // In this case the window depends on CommType. COM口 and OPC工控机 can start the
                    // Modbus TCP server before the window is chosen. A failure to start it only
                    // shows a message and the window is still selected.
                    case (int)ActionType.自动PLC正常:
                        if (Mtd.CommType == (int)CommTypeName.COM口)
                        {
                            try
                            {
                                //上料工控机接Modbus Server，让别人取得某些暂存变量或状态
                                if (Mtd.UseModbusInterface) Business.ModbusServer.StartModbusTcpServer((int)Business.ModbusServer.PointType.寄存器模式);
                            }
                            catch (Exception ex)
                            {
                                System.Windows.MessageBox.Show(ex.Message);
                            }
                            // OnLineManualScaleType values up to 单缸手动 choose the plain automatic
                            // windows, and higher values choose the AotoManualScale variants. The
                            // M2412 machine type gets its own file in each branch.
                            if (Mtd.OnLineManualScaleType <= (int)OnLineManualScaleType.单缸手动)
                            {
                                if (Mtd.MachineType != (int)MachineTypeName.M2412中研PVC高速高混捏合机)
                                {
                                    Current.StartupUri = new Uri("FT0CT0MT0.xaml", UriKind.RelativeOrAbsolute); 
                                }
                                else 
                                { 
                                    Current.StartupUri = new Uri("M2412.xaml", UriKind.RelativeOrAbsolute); 
                                }
                            }
                            else
                            {
                                if (Mtd.MachineType != (int)MachineTypeName.M2412中研PVC高速高混捏合机)
                                {
                                    Current.StartupUri = new Uri("AotoManualScale.xaml", UriKind.RelativeOrAbsolute);
                                }
                                else
                                {
                                    Current.StartupUri = new Uri("AotoManualScale2412.xaml", UriKind.RelativeOrAbsolute);
                                }
                            }
                        }
                        else if (Mtd.CommType == (int)CommTypeName.OPC工控机)
                        {
                            // Only 单机 and 双机双机架 are handled. Any other MachineNum leaves
                            // StartupUri unset, so no main window opens.
                            if (SysteSetting.MachineNum == (int)MachineNumName.单机)
                            {
                                try
                                {
                                    //上料工控机接Modbus Server，让别人取得某些暂存变量或状态
                                    if (Mtd.UseModbusInterface) Business.ModbusServer.StartModbusTcpServer((int)Business.ModbusServer.PointType.OPCCOM口模式);
                                }
                                catch (Exception ex)
                                {
                                    System.Windows.MessageBox.Show(ex.Message);
                                }
                                
                                if (Mtd.OnLineManualScaleType <= (int)OnLineManualScaleType.单缸手动)
                                {
                                    Current.StartupUri = new Uri("AutoMachine.xaml", UriKind.RelativeOrAbsolute);
                                }
                                else
                                {
                                    Current.StartupUri = new Uri("AutoMachine_MS.xaml", UriKind.RelativeOrAbsolute);
                                }
                            }
                            else if (SysteSetting.MachineNum == (int)MachineNumName.双机双机架)
                            {
                                Current.StartupUri = new Uri("AutoDAMachine.xaml", UriKind.RelativeOrAbsolute);
                            }                           
                        }
                        else if (Mtd.CommType == (int)CommTypeName.OPCServer)
                        {
                            // For OPCServer, MachineNum is not checked and AutoSingleMachine.xaml
                            // is always chosen.
                            Current.StartupUri = new Uri("AutoSingleMachine.xaml", UriKind.RelativeOrAbsolute);
                        }
                        break;
                    case (int)ActionType.自动PLC拨盘:
                        // With COM口, only the listed machine types open M1010.xaml. Any other
                        // MachineType ends the process with no message.
                        if (Mtd.CommType == (int)CommTypeName.COM口)
                        {
                            switch (Mtd.MachineType)
                            {
                                case (int)MachineTypeName.M0404中研MRO高温配混称量系统:
                                case (int)MachineTypeName.M0406立邦PVC_TiO2静电纺丝制粉:
                                case (int)MachineTypeName.M0408中研HMC高温配混称量系统:
                                case (int)MachineTypeName.M0409东莞乔士多层高速高扭矩混色机:
                                case (int)MachineTypeName.M0410富巨三异型材填充母粒生产线:
                                case (int)MachineTypeName.M0411东莞乔士双锥倒料配混料混合机组:
                                case (int)MachineTypeName.M0412台虹PVC自动上料系统:
                                    Current.StartupUri = new Uri("M1010.xaml", UriKind.RelativeOrAbsolute);
                                    break;
                                default:
                                    // Environment.Exit stops the process right away, so the
                                    // empty-bucket step and the database checks below never run.
                                    Environment.Exit(0);
                                    return;
                            }
                        }
                        else if (Mtd.CommType == (int)CommTypeName.OPC工控机)
                        {
                            // As in the 自动PLC正常 case, a MachineNum other than 单机 or 双机双机架 leaves
                            // no window chosen.
                            if (SysteSetting.MachineNum == (int)MachineNumName.单机)
                            {
                                Current.StartupUri = new Uri("AutoSingleMachine.xaml", UriKind.RelativeOrAbsolute);
                            }
                            else if (SysteSetting.MachineNum == (int)MachineNumName.双机双机架)
                            {
                                Current.StartupUri = new Uri("AutoDAMachine.xaml", UriKind.RelativeOrAbsolute);
                            }
                        }
                        break;
                    case (int)ActionType.手动:
                        // Under COM口, the manual mode supports only M0804一体式电商设备. The OPC工控机 path
                        // opens ManualScaleSWS_OPC.xaml whatever the MachineType is.
                        if (Mtd.CommType == (int)CommTypeName.COM口)
                        {
                            switch (Mtd.MachineType)
                            {
                                case (int)MachineTypeName.M0804一体式电商设备:
                                    Current.StartupUri = new Uri("ManualScaleSWS.xaml", UriKind.RelativeOrAbsolute);
                                    break;
                                default:
                                    Environment.Exit(0);
                                    return;
                            }
                        }
                        else if (Mtd.CommType == (int)CommTypeName.OPC工控机)
                        {
                            Current.StartupUri = new Uri("ManualScaleSWS_OPC.xaml", UriKind.RelativeOrAbsolute);
                        }
                        break;
                    case (int)ActionType.手动一体机PC01:
                        // With the PC01 function type, only the M0399 machine type opens a window.
                        // Any other type ends the process.
                        switch (Mtd.MachineType)
                        {
                            case (int)MachineTypeName.M0399手动智慧小屋PC01:
                                Current.StartupUri = new Uri("ManualScalePC01.xaml", UriKind.RelativeOrAbsolute);
                                break;
                            default:
                                Environment.Exit(0);
                                return;
                        }
                        break;
                    case (int)ActionType.试验:                       
                        // The 试验 case maps three specific machine types to their own windows. Any
                        // other type exits.
                        switch (Mtd.MachineType)
                        {
                            case (int)MachineTypeName.无名手动电商设备:
                                Current.StartupUri = new Uri("ManualScaleSWS_test.xaml", UriKind.RelativeOrAbsolute);
                                break;
                            case (int)MachineTypeName.M0402立邦ABS高效混涂料提取机:
                                Current.StartupUri = new Uri("M0402_test.xaml", UriKind.RelativeOrAbsolute);
                                break;
                            case (int)MachineTypeName.M0804一体式电商设备:
                                Current.StartupUri = new Uri("M0804.xaml", UriKind.RelativeOrAbsolute);
                                break;
                            default:
                                Environment.Exit(0);
                                return;
                        }
                        break; 
                    case (int)ActionType.自动_流体称测试:
                        // This case starts the Modbus server in the same register mode as the COM口
                        // path, then always opens AutoFlowMachine.xaml.
                        try
                        {
                            //上料工控机接Modbus Server，让别人取得某些暂存变量或状态
                            if (Mtd.UseModbusInterface) Business.ModbusServer.StartModbusTcpServer((int)Business.ModbusServer.PointType.寄存器模式);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                        Current.StartupUri = new Uri("AutoFlowMachine.xaml", UriKind.RelativeOrAbsolute);
                        break;
                }
                //备份空桶判断disable 改enable
                if (Mtd.EmptyBucketCheckScaleMode.StartsWith("1"))
                {
                    // SaveEmptyBucketCheckScaleMode(false) runs only when the mode text starts
                    // with "1" and the XML file exists under the XML folder next to the
                    // executable.
                    if (File.Exists(System.Windows.Forms.Application.StartupPath + "/XML/EmptyBucketCheckScaleMode.xml"))
                    {
                        ConfigJudge.SaveEmptyBucketCheckScaleMode(false);
                    }
                }
                //中转数据库运行状态检查
                new BLL.B_MainForm().TestDBConn();
                //配置文件应用
                new BLL.Forms.B_AppConfig().GetAppConfigList();
            }
            catch (Exception ex) 
            { 
                // Shutdown is called from inside the Startup handler, so the application ends
                // without running the remaining steps. This happens even if a StartupUri was
                // already chosen.
                System.Windows.MessageBox.Show(ex.Message); 
                System.Windows.Application.Current.Shutdown(); 
            }
        }
    }

}
