/*
 * Runs a manual-operation window. It shows live product-station values bound to a shared
 * MStationsRealTime object, checks operator input and turns each button press into a call for
 * whoever subscribes. Station commands go out through EMStationOperation, per-station values
 * through EMStationParamSave, material feed-in through the EMStationFeedIn delegate, and
 * material-station commands through EBStationOperation. The child dialogs it opens are relayed to
 * these same outlets. The constructor wires bindings and loads the parts table; Window_Loaded then
 * builds the station grid for the configured function type. Choosing a material fills the
 * StationNo field and the door boxes, which btnStart_Click reads later, and every close attempt is
 * cancelled and reported through EFormClose.
 */
using AutoScale.Business.PropertyUI;
using Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AutoScale.BLL.Forms;
using System.Data;
using LogType = Common.Log.LogType;

namespace AutoScale
{
    /// <summary>
    /// SemiScaleManual.xaml 的交互逻辑
    /// </summary>
    public partial class SemiScaleManual : Window
    {
        /// <summary>
        /// 产品工位参数改变的委托事件
        /// </summary>
        /// <param name="dic">key:Mkey value:Mvalue</param>
        public delegate void StationParamArgs(Dictionary<int, int> dic);

        /// <summary>
        /// 产品工位参数改变的委托事件
        /// </summary>
        public event StationParamArgs EMStationParamSave;

        /// <summary>
        /// 手动操作产品工位的委托事件
        /// </summary>
        /// <param name="stationOperationEnum">枚举</param>
        /// <param name="obj">对象</param>
        public delegate void MStationOperationEventArgs(MStationOperationEnum stationOperationEnum, object obj);

        /// <summary>
        /// 手动操作产品工位的委托事件
        /// </summary>
        public event MStationOperationEventArgs EMStationOperation;

        /// <summary>
        /// 材料位开始投入机器时触发的委托事件
        /// </summary>
        public delegate void MStationFeedInEventArgs(int StationNo, int BucketDoor);

        /// <summary>
        /// 材料位开始投入机器时触发的委托事件
        /// </summary>
        public MStationFeedInEventArgs EMStationFeedIn;

        /// <summary>
        /// 手动操作材料工位的委托事件
        /// </summary>
        /// <param name="stationOperationEnum">枚举</param>
        /// <param name="obj">对象</param>
        public delegate void BStationOperationEventArgs(BStationOperationEnum stationOperationEnum, object obj);

        /// <summary>
        /// 手动操作材料工位的委托事件
        /// </summary>
        public event BStationOperationEventArgs EBStationOperation;

        /// <summary>
        /// 窗口包含的透明画布关闭时的委托事件
        /// </summary>
        public delegate void FormClose();

        /// <summary>
        /// 窗口包含的透明画布关闭时的委托事件
        /// </summary>
        public event FormClose EFormClose;

        /// <summary>
        /// 产品工位的动态数据
        /// </summary>
        private MStationsNotify MStationsRealTime;

        /// <summary>
        /// 产品工位参数设置
        /// </summary>
        public SemiScaleManual(MStationsNotify mStationsRealTime)
        {
            // InitializeComponent must run first: every named control used below (gStation, the
            // buttons, cmbMaterial) is created by it.
            InitializeComponent();

            // The same notify object is later passed to the station dialogs opened from this
            // window, so they all read one live state.
            MStationsRealTime = mStationsRealTime;

            //设定产品工位位置数据
            gStation.DataContext = MStationsRealTime;

            //设定产品工位按钮状态数据
            btnReverse.DataContext = MStationsRealTime;
            // Each button gets the notify object as its own DataContext because the SetBinding
            // calls below give only a path, and a path-only binding resolves against the target
            // element's DataContext.
            btnPositive.DataContext = MStationsRealTime;
            btnHighSpeed.DataContext = MStationsRealTime;
            btnMiddleSpeed.DataContext = MStationsRealTime;
            btnLowSpeed.DataContext = MStationsRealTime;
            txtRealDistance.DataContext = MStationsRealTime;
            btnBackOrigin.DataContext = MStationsRealTime;
            btnRunStart.DataContext = MStationsRealTime;
            btnPositStart.DataContext = MStationsRealTime;
            btnStationTo.DataContext = MStationsRealTime;
            btnStationSave.DataContext = MStationsRealTime;

            // Direction and speed buttons bind xBtnState to the matching flag of
            // mStationMachineNotify; for example, btnHighSpeed follows
            // mStationMachineNotify.HighSpeed on MStationsRealTime.
            btnReverse.SetBinding(AutoScale.UserControls.ucButton.xBtnState, "mStationMachineNotify.Reverse");
            btnPositive.SetBinding(AutoScale.UserControls.ucButton.xBtnState, "mStationMachineNotify.Positive");
            btnHighSpeed.SetBinding(AutoScale.UserControls.ucButton.xBtnState, "mStationMachineNotify.HighSpeed");
            btnMiddleSpeed.SetBinding(AutoScale.UserControls.ucButton.xBtnState, "mStationMachineNotify.MiddleSpeed");
            btnLowSpeed.SetBinding(AutoScale.UserControls.ucButton.xBtnState, "mStationMachineNotify.LowSpeed");

            // All five station command buttons bind xBtnEnabled to the single NoOperation flag, so
            // they all follow one value.
            btnBackOrigin.SetBinding(AutoScale.UserControls.ucButton.xBtnEnabled, "mStationMachineNotify.NoOperation");
            btnRunStart.SetBinding(AutoScale.UserControls.ucButton.xBtnEnabled, "mStationMachineNotify.NoOperation");
            btnPositStart.SetBinding(AutoScale.UserControls.ucButton.xBtnEnabled, "mStationMachineNotify.NoOperation");
            btnStationTo.SetBinding(AutoScale.UserControls.ucButton.xBtnEnabled, "mStationMachineNotify.NoOperation");
            btnStationSave.SetBinding(AutoScale.UserControls.ucButton.xBtnEnabled, "mStationMachineNotify.NoOperation");

            //设定开始按钮数据
            btnStart.DataContext = MStationsRealTime;
            // The feed-in Start button binds to the same NoOperation flag as the station command
            // buttons.
            btnStart.SetBinding(AutoScale.UserControls.ucButton.xBtnEnabled, "mStationMachineNotify.NoOperation");

            //加载下拉框
            dtBucketParts = bMaterialAndBucket.GetBucketParts();
            // dtBucketParts now holds the table from GetBucketParts. With zero rows the combo gets
            // no items, nothing is selected and StationNo stays 0, so Start does nothing.
            if (dtBucketParts.Rows.Count > 0)
            {
                Dictionary<string, string> cmbResource = new Dictionary<string, string>();
                foreach (DataRow dr in dtBucketParts.Rows)
                {
                    // PartNo values must be unique: Dictionary.Add throws on a repeated key, and
                    // the constructor has no try block to catch it.
                    cmbResource.Add(dr["PartNo"].ToString(), dr["PartName"].ToString());
                }
                cmbMaterial.ItemsSource = cmbResource;
                // Items are KeyValuePair entries, so the list shows PartName (Value) while
                // SelectedValue yields PartNo (Key), which the selection handler uses to find the
                // row again.
                cmbMaterial.DisplayMemberPath = "Value";
                cmbMaterial.SelectedValuePath = "Key";
                // Selecting index 0 raises SelectionChanged, so the first part's station and door
                // are loaded before the user touches the combo.
                cmbMaterial.SelectedIndex = 0;
            }
        }

        #region 其它变量

        /// <summary>
        /// Field initializers run before the constructor body, so this helper already exists when
        /// the constructor calls GetBucketParts.
        /// </summary>
        private B_MaterialAndBucket bMaterialAndBucket = new B_MaterialAndBucket();
        /// <summary>
        /// The empty table set here is replaced in the constructor; the loaded table is the lookup
        /// source for every material selection.
        /// </summary>
        private DataTable dtBucketParts = new DataTable();//材料位料号

        #endregion

        /// <summary>
        /// Station of the currently selected material, set by cmbMaterial_SelectionChanged; 0 means
        /// there is no usable selection and makes btnStart_Click do nothing.
        /// </summary>
        private int StationNo = 0;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Errors in this method are both shown in a message box and logged, unlike the button
            // handlers, which only log.
            try
            {
                //加载标题
                this.Title =string.Format(Application.Current.FindResource("W1085").ToString(), Common.Mtd.MachineType);
                // Both tab captions are resource strings formatted with MachineType, the same way
                // as the window title.
                btnMStationSet.BtnContent = string.Format(Application.Current.FindResource("W1088").ToString(), Common.Mtd.MachineType);
                btnMStationFeedin.BtnContent = string.Format(Application.Current.FindResource("W1089").ToString(), Common.Mtd.MachineType);

                // SixtyDozen builds cells for MachineType / 2 stations; every other function type
                // builds one cell per station.
                if (Common.Mtd.FunctionType == (int)FormulaFunctionTypeEnum.SixtyDozen)
                {
                    InitLoadGridLayoutSixty();
                }
                else
                {
                    InitLoadGridLayout();
                }
                //小称
                if (Common.Mtd.FunctionType == (int)FormulaFunctionTypeEnum.SmallB)
                {
                    // For SmallB the save and feed-in tabs are hidden and the settings tab is
                    // selected, so a visible tab is shown.
                    tiMStationSave.Visibility = Visibility.Collapsed;
                    tiMStationFeedin.Visibility = Visibility.Collapsed;
                    tiMStationSet.IsSelected = true;

                    // Zero-star heights collapse rows 1, 3, 7 and 9 of gStationSet, and row 15
                    // takes 5.5 stars of the freed space; these indexes must match the grid's row
                    // order in the XAML.
                    gStationSet.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Star);
                    gStationSet.RowDefinitions[3].Height = new GridLength(0, GridUnitType.Star);
                    gStationSet.RowDefinitions[7].Height = new GridLength(0, GridUnitType.Star);
                    gStationSet.RowDefinitions[9].Height = new GridLength(0, GridUnitType.Star);
                    gStationSet.RowDefinitions[15].Height = new GridLength(5.5, GridUnitType.Star);
                    btnStationSave.Visibility = Visibility.Collapsed;
                }

                if (!(Common.Mtd.FunctionType == (int)FormulaFunctionTypeEnum.SixtyDozen))
                {
                    // Column 5 of gManual keeps its width only for SixtyDozen; every other type
                    // gets zero width.
                    gManual.ColumnDefinitions[5].Width = new GridLength(0, GridUnitType.Star);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The owner is told through EFormClose, and the close is always cancelled, so this
            // window instance stays alive; the Close() call from Escape also ends up here.
            if (EFormClose != null) EFormClose();
            e.Cancel = true;
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Key.Escape.ToString() is "Escape", which upper-cases to the compared text; any
                // other key is ignored.
                if (e.Key.ToString().ToUpper() == "ESCAPE")
                    this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 加载界面元素
        /// </summary>
        private void InitLoadGridLayout()
        {
            // Rows are added in pairs, so both columns get the same row count, ceil(MachineType /
            // 2). For example, MachineType 15 gives ceil(7.5) = 8 rows each; the decimal cast
            // keeps the half that integer division would drop.
            try
            {
                //根据机种动态添加工位
                while (gMStation1.RowDefinitions.Count < Convert.ToInt32(Math.Ceiling((decimal)Common.Mtd.MachineType / 2)))
                {
                    RowDefinition row = new RowDefinition();
                    row.Height = new GridLength(1, GridUnitType.Star);
                    gMStation1.RowDefinitions.Add(row);

                    RowDefinition row1 = new RowDefinition();
                    row1.Height = new GridLength(1, GridUnitType.Star);
                    gMStation2.RowDefinitions.Add(row1);
                }

                int stationNo = 0;
                // The left column holds stations 1 to the row count, so with 8 rows it holds 1 to
                // 8.
                for (int i = 0; i < gMStation1.RowDefinitions.Count; i++)
                {
                    stationNo = i + 1;
                    UserControls.ucStationCell ucStationCell = new UserControls.ucStationCell();
                    ucStationCell.StationNo = stationNo.ToString();
                    // Station numbers are padded to two digits in the binding path: station 3
                    // binds to MStationNotify_NO_03.StationValue, resolved against the cell's
                    // DataContext.
                    ucStationCell.SetBinding(UserControls.ucStationCell.StationValueProperty, "MStationNotify_NO_" + string.Format("{0:00}", stationNo) + ".StationValue");
                    gMStation1.Children.Add(ucStationCell);
                    Grid.SetRow(ucStationCell, i);
                }

                for (int i = 0; i < gMStation1.RowDefinitions.Count; i++)
                {
                    // The right column continues numbering after the left one and stops at
                    // MachineType. With 15 and 8 rows, i = 7 would give station 16, so the loop
                    // breaks and the right column holds 9 to 15.
                    if (i + 1 + gMStation1.RowDefinitions.Count > Common.Mtd.MachineType) break;

                    stationNo = i + 1 + gMStation1.RowDefinitions.Count;
                    UserControls.ucStationCell ucStationCell = new UserControls.ucStationCell();
                    ucStationCell.StationNo = stationNo.ToString();
                    ucStationCell.SetBinding(UserControls.ucStationCell.StationValueProperty, "MStationNotify_NO_" + string.Format("{0:00}", stationNo) + ".StationValue");
                    gMStation2.Children.Add(ucStationCell);
                    Grid.SetRow(ucStationCell, i);
                }

            }
            catch (Exception ex)
            {
                // Errors are only logged, and a partly built grid is left as it is.
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        /// <summary>
        /// 加载界面元素（工位数为机种的一半）
        /// </summary>
        private void InitLoadGridLayoutSixty()
        {
            // This builds the same two columns as InitLoadGridLayout, but over MachineType / 2
            // stations. The inner division is integer: MachineType 30 gives 15, then ceil(7.5) = 8
            // rows, and 31 also gives 15.
            try
            {
                //根据机种动态添加工位
                while (gMStation1.RowDefinitions.Count < Convert.ToInt32(Math.Ceiling((decimal)(Common.Mtd.MachineType / 2) / 2)))
                {
                    RowDefinition row = new RowDefinition();
                    row.Height = new GridLength(1, GridUnitType.Star);
                    gMStation1.RowDefinitions.Add(row);

                    RowDefinition row1 = new RowDefinition();
                    row1.Height = new GridLength(1, GridUnitType.Star);
                    gMStation2.RowDefinitions.Add(row1);
                }

                int stationNo = 0;
                for (int i = 0; i < gMStation1.RowDefinitions.Count; i++)
                {
                    stationNo = i + 1;
                    UserControls.ucStationCell ucStationCell = new UserControls.ucStationCell();
                    ucStationCell.StationNo = stationNo.ToString();
                    ucStationCell.SetBinding(UserControls.ucStationCell.StationValueProperty, "MStationNotify_NO_" + string.Format("{0:00}", stationNo) + ".StationValue");
                    gMStation1.Children.Add(ucStationCell);
                    Grid.SetRow(ucStationCell, i);
                }

                for (int i = 0; i < gMStation1.RowDefinitions.Count; i++)
                {
                    // This limit is MachineType / 2, so with 30 and 8 rows the right column holds
                    // stations 9 to 15.
                    if (i + 1 + gMStation1.RowDefinitions.Count > Common.Mtd.MachineType / 2) break;

                    stationNo = i + 1 + gMStation1.RowDefinitions.Count;
                    UserControls.ucStationCell ucStationCell = new UserControls.ucStationCell();
                    ucStationCell.StationNo = stationNo.ToString();
                    ucStationCell.SetBinding(UserControls.ucStationCell.StationValueProperty, "MStationNotify_NO_" + string.Format("{0:00}", stationNo) + ".StationValue");
                    gMStation2.Children.Add(ucStationCell);
                    Grid.SetRow(ucStationCell, i);
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        #region 按钮事件

        private void btnMStationSave_Click(object sender)
        {
            try
            {
                // Collects a station-number-to-value map from both columns. The first invalid cell
                // stops the save with a message naming its station, and no event is raised.
                string sVal = string.Empty;

                Dictionary<int, int> dic = new Dictionary<int, int>();
                UserControls.ucStationCell child;

                for (int i = 0; i < gMStation1.Children.Count; i++)
                {
                    // The station number is the child's position plus one, so the children must
                    // stay in the order the layout builder added them.
                    child = (UserControls.ucStationCell)(gMStation1.Children[i]);
                    if (child != null)
                    {
                        if (string.IsNullOrEmpty(child.txtStation.Text) || !new Mtd().isPosNum(child.txtStation.Text))
                        {
                            sVal = string.Format(Application.Current.FindResource("A0063").ToString(), i + 1);
                            break;
                        }
                        else
                        {
                            dic.Add(i + 1, Convert.ToInt32(child.txtStation.Text));
                        }
                    }
                }
                if (!string.IsNullOrWhiteSpace(sVal))
                {
                    MessageBox.Show(sVal);
                    return;
                }

                for (int i = 0; i < gMStation2.Children.Count; i++)
                {
                    child = (UserControls.ucStationCell)(gMStation2.Children[i]);
                    if (child != null)
                    {
                        if (string.IsNullOrEmpty(child.txtStation.Text) || !new Mtd().isPosNum(child.txtStation.Text))
                        {
                            // Right-column stations are numbered after all left-column children;
                            // for example, with 8 left cells, the first right cell is station 9.
                            sVal = string.Format(Application.Current.FindResource("A0063").ToString(), gMStation1.Children.Count + (i + 1));
                            break;
                        }
                        else
                        {
                            dic.Add(gMStation1.Children.Count + (i + 1), Convert.ToInt32(child.txtStation.Text));
                        }
                    }
                }
                if (!string.IsNullOrWhiteSpace(sVal))
                {
                    MessageBox.Show(sVal);
                    return;
                }

                // The full map is handed to EMStationParamSave only after both columns pass; the
                // success message appears whether or not anyone subscribed.
                if (EMStationParamSave != null) EMStationParamSave(dic);
                MessageBox.Show("执行成功");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnMStationSet_Click(object sender)
        {
            try
            {
                // The positioning dialog gets the shared notify object, and its EStationOperation
                // is relayed through MSetPosit_EStationOperation; ShowDialog blocks until it
                // closes.
                SemiScaleMStationSetPosit frmSemiScaleMStationSetPosit = new SemiScaleMStationSetPosit(MStationsRealTime);
                frmSemiScaleMStationSetPosit.EStationOperation += new SemiScaleMStationSetPosit.StationOperationEventArgs(MSetPosit_EStationOperation);
                frmSemiScaleMStationSetPosit.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void MSetPosit_EStationOperation(MStationOperationEnum stationOperationEnum, object obj)
        {
            try
            {
                // Passes the dialog's operation and payload unchanged to this window's own
                // subscribers.
                if (EMStationOperation != null) EMStationOperation(stationOperationEnum, obj);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnReverse_Click(object sender)
        {
            try
            {
                // Rotation commands send a StationRotateEnum payload; with no subscriber the click
                // does nothing.
                if (EMStationOperation != null) EMStationOperation(MStationOperationEnum.操作产品工位_产品工位旋转, StationRotateEnum.REVERSE);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnPositive_Click(object sender)
        {
            try
            {
                if (EMStationOperation != null) EMStationOperation(MStationOperationEnum.操作产品工位_产品工位旋转, StationRotateEnum.POSITIVE);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnHighSpeed_Click(object sender)
        {

            try
            {
                // The three speed buttons send one operation value and differ only in the
                // StationSpeedEnum payload.
                if (EMStationOperation != null) EMStationOperation(MStationOperationEnum.操作产品工位_产品工位速度, StationSpeedEnum.HIGH);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnMiddleSpeed_Click(object sender)
        {
            try
            {
                if (EMStationOperation != null) EMStationOperation(MStationOperationEnum.操作产品工位_产品工位速度, StationSpeedEnum.MIDDLE);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnLowSpeed_Click(object sender)
        {
            try
            {
                if (EMStationOperation != null) EMStationOperation(MStationOperationEnum.操作产品工位_产品工位速度, StationSpeedEnum.LOW);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnPositStart_Click(object sender)
        {
            try
            {
                // The distance must pass isPosNum and be at most 2950; for example, 3000 is
                // refused, while 2950 is sent as a decimal payload.
                if (string.IsNullOrEmpty(txtRunDistance.Text) || !new Mtd().isPosNum(txtRunDistance.Text))
                {
                    MessageBox.Show(string.Format(Application.Current.FindResource("A0027").ToString(), lblRunDistance.Content));
                    return;
                }
                else if (Convert.ToDecimal(txtRunDistance.Text) > 2950)
                {
                    MessageBox.Show("定位位置最大只能输入2950");
                    return;
                }
                else
                {
                    if (EMStationOperation != null) EMStationOperation(MStationOperationEnum.操作产品工位_产品工位定位, Convert.ToDecimal(txtRunDistance.Text));
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnRunStart_Click(object sender)
        {
            try
            {
                // Start and stop carry no payload; the operation value alone selects the action.
                if (EMStationOperation != null) EMStationOperation(MStationOperationEnum.操作产品工位_产品工位吸嘴运转开始, null);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnRunStop_Click(object sender)
        {
            try
            {
                if (EMStationOperation != null) EMStationOperation(MStationOperationEnum.操作产品工位_产品工位吸嘴运转停止, null);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnStationTo_Click(object sender)
        {
            try
            {
                // The target station must pass isPosNum and must not exceed MachineType; it is
                // then sent as a decimal payload, not an int.
                if (string.IsNullOrEmpty(txtRunStation.Text) || !new Mtd().isPosNum(txtRunStation.Text))
                {
                    MessageBox.Show(string.Format(Application.Current.FindResource("A0027").ToString(), lblRunStation.Content));
                    return;
                }
                else if (Convert.ToInt32(txtRunStation.Text) > Common.Mtd.MachineType)
                {
                    MessageBox.Show("工位最大只能输入" + Common.Mtd.MachineType.ToString());
                    return;
                }
                else
                {
                    if (EMStationOperation != null) EMStationOperation(MStationOperationEnum.操作产品工位_工位位置, Convert.ToDecimal(txtRunStation.Text));
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnStationSave_Click(object sender)
        {
            try
            {
                // Uses the same checks as btnStationTo_Click, but raises the 工位位置记忆 operation and
                // shows the A0047 message after the subscribers return.
                if (string.IsNullOrEmpty(txtRunStation.Text) || !new Mtd().isPosNum(txtRunStation.Text))
                {
                    MessageBox.Show(string.Format(Application.Current.FindResource("A0027").ToString(), lblRunStation.Content));
                    return;
                }
                else if (Convert.ToInt32(txtRunStation.Text) > Common.Mtd.MachineType)
                {
                    MessageBox.Show("工位最大只能输入" + Common.Mtd.MachineType.ToString());
                    return;
                }
                else
                {
                    if (EMStationOperation != null) EMStationOperation(MStationOperationEnum.操作产品工位_工位位置记忆, Convert.ToDecimal(txtRunStation.Text));
                    MessageBox.Show(Application.Current.FindResource("A0047").ToString());
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnBackOrigin_Click(object sender)
        {
            try
            {
                // Homing carries no payload.
                if (EMStationOperation != null) EMStationOperation(MStationOperationEnum.操作产品工位_产品工位原点手动回归, null);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }

        }



        private void btnMStationFeedin_Click(object sender)
        {
            try
            {
                // The feed-in dialog also gets the shared notify object; its feed-in calls come
                // back through FeedIn_EMStationFeedIn.
                SemiScaleMStationFeedIn frmSemiScaleMStationFeedIn = new SemiScaleMStationFeedIn(MStationsRealTime);
                frmSemiScaleMStationFeedIn.EMStationFeedIn += new SemiScaleMStationFeedIn.MStationFeedInEventArgs(FeedIn_EMStationFeedIn);
                frmSemiScaleMStationFeedIn.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void FeedIn_EMStationFeedIn(int StationNo, int BucketDoor)
        {
            try
            {
                // The StationNo parameter hides the field of the same name, so this relay leaves
                // the material selection state unchanged.
                if (EMStationFeedIn != null) EMStationFeedIn(StationNo, BucketDoor);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void cmbMaterial_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // StationNo is reset first, so any failure below (no selection, no matching row, a
                // station value Convert.ToInt32 rejects) leaves it 0 and keeps Start inactive.
                StationNo = 0;
                string materialNo = cmbMaterial.SelectedValue.ToString();

                // Single quotes are doubled so a part number containing ' stays a valid filter
                // literal. Indexing [0] throws when no row matches, and the catch logs it.
                DataRow drResult = dtBucketParts.Select(" PartNo ='" + materialNo.Replace("'", "''") + "'")[0];
                if (drResult != null)
                {
                    //料桶号
                    string bucketNo = drResult["BucketNo"].ToString();
                    bucketNo = string.IsNullOrWhiteSpace(bucketNo) ? "" : bucketNo.Replace("NO.", "");
                    //料桶工站
                    StationNo = Convert.ToInt32(drResult["BucketStation"].ToString());
                    //料桶门号
                    string bucketDoor = drResult["BucketDoor"].ToString();

                    // A door value of 1 or 2 checks exactly one box; any other value leaves both
                    // boxes as the previous selection set them.
                    if (bucketDoor == "1")
                    {
                        ck1.IsChecked = true;
                        ck2.IsChecked = false;
                    }
                    else if (bucketDoor == "2")
                    {
                        ck1.IsChecked = false;
                        ck2.IsChecked = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnStart_Click(object sender)
        {
            try
            {
                // Feed-in needs a selected material station and at least one door box checked.
                // Door 1 is sent when ck1 is checked, even if ck2 is too; otherwise door 2 is
                // sent.
                if (StationNo > 0 && (ck1.IsChecked.Value || ck2.IsChecked.Value))
                {
                    if (EMStationFeedIn != null) EMStationFeedIn(StationNo, ck1.IsChecked.Value ? 1 : 2);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnBStationSet_Click(object sender)
        {
            try
            {
                // The material-station dialog gets no shared data; its operations are relayed
                // through BSetPosit_EStationOperation.
                SemiScaleBStationSetPosit frmSemiScaleBStationSetPosit = new SemiScaleBStationSetPosit();
                frmSemiScaleBStationSetPosit.EStationOperation += new SemiScaleBStationSetPosit.StationOperationEventArgs(BSetPosit_EStationOperation);
                frmSemiScaleBStationSetPosit.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void BSetPosit_EStationOperation(BStationOperationEnum stationOperationEnum, object obj)
        {
            try
            {
                // Passes the dialog's operation and payload unchanged to EBStationOperation
                // subscribers.
                if (EBStationOperation != null) EBStationOperation(stationOperationEnum, obj);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnBBackOrigin_Click(object sender)
        {
            try
            {
                // The three material-station buttons here raise EBStationOperation directly with
                // no payload.
                if (EBStationOperation != null) EBStationOperation(BStationOperationEnum.操作小称工位_小称工位原点手动回归, null);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnBRunStart_Click(object sender)
        {
            try
            {
                if (EBStationOperation != null) EBStationOperation(BStationOperationEnum.操作小称工位_小称工位开始运转, null);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        private void btnBRunStop_Click(object sender)
        {
            try
            {
                if (EBStationOperation != null) EBStationOperation(BStationOperationEnum.操作小称工位_小称工位停止运转, null);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, LogType.ManualOperation);
            }
        }

        #endregion

  
    }
}
