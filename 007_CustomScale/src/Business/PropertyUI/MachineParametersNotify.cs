/*
 * Holds the machine's run mode, platform, conveyor jog, connection and barcode-print state for WPF
 * bindings, and turns some of these changes into events for other code. Unlike the bucket class,
 * these setters raise PropertyChanged only when the value actually changes. Pause and Manual also
 * raise AttributeChange with the matching enum member, and a false-to-true change of PrintBarcode
 * raises BarcodePrintEvent. PlatformUp, PlatformDn and ConveyorJogLight keep the image properties
 * PlatformState and ConveyorJog in step, so the view shows a matching icon. The two connection
 * flags are plain storage with no notification.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using CustomScale.Business.BIZ;
using CustomScale.Business.Common.SystemManage;
using SystemEnum = VELRINIX.MicroScale.Business.Common.SystemManage.SystemEnum;

namespace CustomScale.Business.PropertyUI
{
    /// <summary>
    /// 启动，暂停，运行，工作状态 信息通知类
    /// </summary>
    public class MachineParametersNotify:INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// 泵送属性委托
        /// </summary>
        /// <param name="MachineParametersType">泵送属性枚举</param>
        /// <param name="Flag">属性值</param>
        public delegate void AttributeChangeEventArgs(SystemEnum.MachineParametersChangeEnum MachineParametersType, bool Flag);
        /// <summary>
        /// 泵送属性改变事件
        /// </summary>
        public event AttributeChangeEventArgs AttributeChange;

        /// <summary>
        /// The delegate carries no data, so handlers get only the signal that a print was
        /// requested.
        /// </summary>
        public delegate void PrintBarcodeEventArgs();

        public event PrintBarcodeEventArgs BarcodePrintEvent;

        /// <summary>
        /// 属性改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性改变事件处理方法
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(string propertyName)
        {
            // The call is skipped when nothing is bound, so the setters still store values and
            // raise their own custom events.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region "PLC信号量 - 按钮状态"
        private bool _Pause = false;
        /// <summary>
        /// PC --> PLC 暂停 False,停止True 
        /// </summary>
        public bool Pause
        {
            get
            {
                return _Pause;
            }
            set
            {
                // An equal value does nothing: there is no store, no AttributeChange and no
                // PropertyChanged, so writing the same state again raises nothing.
                if (this._Pause != value)
                {
                    this._Pause = value;
                    // AttributeChange is raised before PropertyChanged, so its handlers run while
                    // bound views have not yet been told of the new Pause value.
                    if (AttributeChange != null)
                    {
                        AttributeChange(SystemEnum.MachineParametersChangeEnum.Pause, value);
                    }
                    OnPropertyChanged("Pause");
                }
            }
        }

        /// <summary>
        /// Auto starts true while _Manual starts false. Nothing here keeps the two opposite, so
        /// callers set both.
        /// </summary>
        private bool _Auto = true;
        /// <summary>
        /// PC --> PLC 自动
        /// </summary>
        public bool Auto
        {
            get
            {
                return _Auto;
            }
            set
            {
                // Auto raises no AttributeChange, unlike Pause and Manual, so only bindings learn
                // of the change.
                if (this._Auto != value)
                {
                    this._Auto = value;
                    OnPropertyChanged("Auto");
                }
            }
        }

        private bool _Manual = false;
        /// <summary>
        /// PC --> PLC 手动
        /// </summary>
        public bool Manual
        {
            get
            {
                return _Manual;
            }
            set
            {
                if (this._Manual != value)
                {
                    this._Manual = value;
                    if (AttributeChange != null)
                    {
                        AttributeChange(SystemEnum.MachineParametersChangeEnum.Manual, value);
                    }
                    OnPropertyChanged("Manual");
                }
            }
        }

        private bool _PlatformUp = false;
        /// <summary>
        /// 平台提升
        /// </summary>
        public bool PlatformUp
        {
            get
            {
                return _PlatformUp;
            }
            set
            {
                if (this._PlatformUp != value)
                {
                    this._PlatformUp = value;
                    // Only a change to true swaps the icon. Setting PlatformUp to false leaves
                    // PlatformState on the up image until PlatformDn becomes true. For example, Up
                    // true followed by Up false still shows the up image.
                    if (value)
                    {
                        // PlatformState raises its own PropertyChanged here, before the one for
                        // PlatformUp below.
                        this.PlatformState = UpPlatformState;
                    }
                    OnPropertyChanged("PlatformUp");
                }
            }
        }

        private bool _PlatformDn = false;
        /// <summary>
        /// 平台下降
        /// </summary>
        public bool PlatformDn
        {
            get
            {
                return _PlatformDn;
            }
            set
            {
                if (this._PlatformDn != value)
                {
                    this._PlatformDn = value;
                    if (value)
                    {
                        this.PlatformState = DnPlatformState;
                    }
                    OnPropertyChanged("PlatformDn");
                }
            }
        }

        private bool _ConveyorJogLight = false;
        /// <summary>
        /// PC --> PLC 输送机点动 True启动，False停止 
        /// </summary>
        public bool ConveyorJogLight
        {
            get
            {
                return _ConveyorJogLight;
            }
            set
            {
                if (this._ConveyorJogLight != value)
                {
                    this._ConveyorJogLight = value;
                    // True selects ConveyorJogg and false selects ConveyorJogw. Each is a single
                    // instance created once per object, so the reference check in ConveyorJog sees
                    // a change on every toggle.
                    ConveyorJog = value ? ConveyorJogg : ConveyorJogw;
                    OnPropertyChanged("ConveyorJogLight");
                }
            }
        }
        private bool _ManualMeasurement = false;
        /// <summary>
        /// 手动称量 
        /// </summary>
        public bool ManualMeasurement
        {
            get
            {
                return _ManualMeasurement;
            }
            set
            {
                if (this._ManualMeasurement != value)
                {
                    this._ManualMeasurement = value;
                    OnPropertyChanged("ManualMeasurement");
                }
            }
        }

        #region ICO
        /// <summary>
        /// The platform and jog images are built once per object from relative URIs and reused, so
        /// each assignment to PlatformState or ConveyorJog only swaps references.
        /// </summary>
        private BitmapImage UpPlatformState = new BitmapImage(new System.Uri("../../Images/PlatUp.png", UriKind.Relative));
        private BitmapImage DnPlatformState = new BitmapImage(new System.Uri("../../Images/PlatDown.png", UriKind.Relative));
        /// <summary>
        /// 下降
        /// </summary>
        public ImageSource _PlatformState = new BitmapImage(new System.Uri("../../Images/PlatDown.png", UriKind.Relative));
        /// <summary>
        /// The starting image is its own instance, separate from DnPlatformState even though it
        /// loads the same file. Images are DependencyObjects and compare by reference, so the first
        /// PlatformDn true still counts as a change and notifies. Writing the public field directly
        /// skips PropertyChanged.
        /// </summary>
        public ImageSource PlatformState
        {
            get
            {
                return _PlatformState;
            }
            set
            {
                if (_PlatformState != value)
                {
                    _PlatformState = value;
                    OnPropertyChanged("PlatformState");
                }
            }
        }

        private BitmapImage ConveyorJogg = new BitmapImage(new System.Uri("../../Images/Arrow9g.png", UriKind.Relative));
        private BitmapImage ConveyorJogw = new BitmapImage(new System.Uri("../../Images/Arrow9w.png", UriKind.Relative));
        public ImageSource _ConveyorJog = new BitmapImage(new System.Uri("../../Images/Arrow9w.png", UriKind.Relative));
        public ImageSource ConveyorJog
        {
            get
            {
                return _ConveyorJog;
            }
            set
            {
                if (_ConveyorJog != value)
                {
                    _ConveyorJog = value;
                    OnPropertyChanged("ConveyorJog");
                }
            }
        }

        #endregion

        #endregion
        #region PLC连接状况

        private bool MI_isConnection = false;
        /// <summary>
        /// PLC连接状况
        /// </summary>
        public bool isConnection
        {
            // isConnection is plain storage, so its setter raises no PropertyChanged and views
            // bound to it do not update. isNetPingConnection below behaves the same way.
            get
            {
                return MI_isConnection;
            }
            set
            {
                MI_isConnection = value;
            }
        }

        private bool MI_isNetPingConnection = false;
        /// <summary>
        /// PLC连接状况
        /// </summary>
        public bool isNetPingConnection
        {
            get
            {
                return MI_isNetPingConnection;
            }
            set
            {
                MI_isNetPingConnection = value;
            }
        }

        #endregion

        #region 打印物料条码
        private bool _PrintBarcode = false;
        /// <summary>
        /// 打印物料条码
        /// </summary>
        public bool PrintBarcode
        {
            get
            {
                return _PrintBarcode;
            }
            set
            {
                if (this._PrintBarcode != value)
                {
                    this._PrintBarcode = value;
                    // BarcodePrintEvent fires only on the false-to-true edge, and setting true
                    // while already true does nothing. Another print needs PrintBarcode set to
                    // false first, then true again. Setting it to false raises PropertyChanged but
                    // no print.
                    if (value)
                    {
                        // The print handlers run before PropertyChanged for PrintBarcode is
                        // raised, and they already see the stored value as true.
                        if (BarcodePrintEvent != null)
                            BarcodePrintEvent();
                    }
                    OnPropertyChanged("PrintBarcode");
                }
            }
        }
        #endregion

        #region 配称称属性
        private bool _MScaleConnection = false;
        /// <summary>
        /// 配称连接状况
        /// </summary>
        public bool MScaleConnection
        {
            get
            {
                return _MScaleConnection;
            }
            set
            {
                // The MScale properties here only mirror state for bindings; none of them raises
                // AttributeChange or another custom event.
                if (this._MScaleConnection != value)
                {
                    this._MScaleConnection = value;
                    OnPropertyChanged("MScaleConnection");
                }
            }
        }

        private bool _MScaleAuto = true;
        /// <summary>
        /// 配秤自动状况
        /// </summary>
        public bool MScaleAuto
        {
            get
            {
                return _MScaleAuto;
            }
            set
            {
                if (this._MScaleAuto != value)
                {
                    this._MScaleAuto = value;
                    OnPropertyChanged("MScaleAuto");
                }
            }
        }

        private bool _MScaleManual = false;
        /// <summary>
        /// 配秤手动状况
        /// </summary>
        public bool MScaleManual
        {
            get
            {
                return _MScaleManual;
            }
            set
            {
                if (this._MScaleManual != value)
                {
                    this._MScaleManual = value;
                    OnPropertyChanged("MScaleManual");
                }
            }
        }

        private bool _MScaleBucketRuning = false;
        /// <summary>
        /// 配秤配料状况
        /// </summary>
        public bool MScaleBucketRuning
        {
            get
            {
                return _MScaleBucketRuning;
            }
            set
            {
                if (this._MScaleBucketRuning != value)
                {
                    this._MScaleBucketRuning = value;
                    OnPropertyChanged("MScaleBucketRuning");
                }
            }
        }

        /// <summary>
        /// 释放资源，恢复默认化
        /// </summary>
        public void Dispose()
        {
            // Only MScaleBucketRuning is reset, so run mode, platform, jog, connection and print
            // flags keep their values. PropertyChanged fires only if it was true.
            this.MScaleBucketRuning = false;
        }
        #endregion
    }
}
