using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using AutoScale.Business.PropertyUI;
using Common;

namespace AutoScale.UserControls
{
    /// <summary>
    /// 功能按钮: start/pause, reset, parameters and auto/manual. Its DataContext is the machine's
    /// MachineNotify; runningState follows it and names what the start button does now.
    /// </summary>
    public class ucFuncButton : UserControl
    {
        public enum FunctionType
        {
            START,
            RESET,
            PARAM,
            AM,
        }

        public delegate void FuntionButtonClickEventArgs(object obj);
        /// <summary>
        /// Raised with the FunctionType of the button pressed.
        /// </summary>
        public event FuntionButtonClickEventArgs FuntionButtonClick;

        public Button btnStart { get; private set; }
        public Button btnReset { get; private set; }
        public Button btnSetting { get; private set; }
        public Button btnAM { get; private set; }
        public Button ImgReset { get { return btnReset; } }
        /// <summary>
        /// 插单 and 完成 (insert order, finish): added to the row when a window first asks for them,
        /// and raised as "button.ChaDan" / "button.Finished".
        /// </summary>
        public Button ImgChaDan { get { return btnChaDan ?? (btnChaDan = Add(panel, "插单", "button.ChaDan")); } }
        public Button ImgEnd { get { return btnEnd ?? (btnEnd = Add(panel, "完成", "button.Finished")); } }
        private Button btnChaDan, btnEnd;
        private readonly StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };

        /// <summary>
        /// 运行状态
        /// </summary>
        public RunState runningState { get; private set; }

        public ucFuncButton()
        {
            runningState = RunState.INITIALIZING;
            btnStart = Add(panel, "启动", FunctionType.START);
            btnReset = Add(panel, "复位", FunctionType.RESET);
            btnSetting = Add(panel, "参数", FunctionType.PARAM);
            btnAM = Add(panel, "自动/手动", FunctionType.AM);
            Content = panel;
            DataContextChanged += (s, e) =>
            {
                INotifyPropertyChanged old = e.OldValue as INotifyPropertyChanged;
                if (old != null) old.PropertyChanged -= Machine_PropertyChanged;
                INotifyPropertyChanged now = e.NewValue as INotifyPropertyChanged;
                if (now != null) now.PropertyChanged += Machine_PropertyChanged;
                SetButtonStatus();
            };
        }

        private Button Add(StackPanel panel, string text, object type)
        {
            Button b = new Button { Content = text, Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) };
            b.Click += (s, e) => { if (FuntionButtonClick != null) FuntionButtonClick(type); };
            panel.Children.Add(b);
            return b;
        }

        private void Machine_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(SetButtonStatus));
        }

        /// <summary>
        /// Works out runningState from the machine: manual unless in auto; in auto, configured
        /// until a work order is ready, then start, running or paused.
        /// </summary>
        public void SetButtonStatus()
        {
            MachineNotify machine = DataContext as MachineNotify;
            if (machine == null)
                runningState = RunState.INITIALIZING;
            else if (!machine.Auto)
                runningState = RunState.AT_MANUAL;
            else if (machine.Running)
                runningState = machine.Pause ? RunState.AT_STOP : RunState.AT_RUNNING;
            else if (machine.Ready)
                runningState = RunState.AT_START;
            else
                runningState = RunState.AT_CONFIGURED;
            btnStart.Content = runningState == RunState.AT_RUNNING ? "暂停" : runningState == RunState.AT_STOP ? "继续" : runningState == RunState.AT_MANUAL ? "手动" : "启动";
        }
    }
}
