using System;
using System.Windows;
using System.Windows.Controls;

namespace CustomControl
{
    /// <summary>
    /// 系统运行按钮状态. EStart and EReset are the names the manual scale station uses for Start
    /// and Reset.
    /// </summary>
    public enum SRunEnum
    {
        Stop,
        Start,
        Run,
        Pause,
        Abort,
        Continue,
        Reset,
        EStart = Start,
        EReset = Reset
    }

    /// <summary>
    /// 系统运行按钮: shows RunState and reports it on each click. A click from Stop or Reset moves
    /// the button to Start first; other states are set by the host through RunState.
    /// </summary>
    [TemplatePart(Name = "PART_Button", Type = typeof(Button))]
    public class ccSRun : Control
    {
        public delegate void OnRunEventArgs(SRunEnum sRun);
        public event OnRunEventArgs ccClick;
        public event OnRunEventArgs ccRunStateChange;

        public static readonly DependencyProperty RunStateProperty;
        public static readonly DependencyProperty FontSizeValueProperty;

        Button p_Button;

        static ccSRun()
        {
            RunStateProperty = DependencyProperty.Register("RunState", typeof(SRunEnum), typeof(ccSRun), new FrameworkPropertyMetadata(SRunEnum.Stop, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRunStateChanged));
            FontSizeValueProperty = DependencyProperty.Register("FontSizeValue", typeof(double), typeof(ccSRun), new UIPropertyMetadata(26.0));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ccSRun), new FrameworkPropertyMetadata(typeof(ccSRun)));
        }

        public SRunEnum RunState
        {
            get { return (SRunEnum)GetValue(RunStateProperty); }
            set { SetValue(RunStateProperty, value); }
        }

        public double FontSizeValue
        {
            get { return (double)GetValue(FontSizeValueProperty); }
            set { SetValue(FontSizeValueProperty, value); }
        }

        private static void OnRunStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ccSRun)d).ccRunStateChange?.Invoke((SRunEnum)e.NewValue);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            p_Button = this.GetTemplateChild("PART_Button") as Button;
            if (null != p_Button)
            {
                p_Button.Click += new RoutedEventHandler(P_Button_Click);
            }
        }

        private void P_Button_Click(object sender, RoutedEventArgs e)
        {
            OnRunClick();
        }

        /// <summary>
        /// 按钮点击: Stop or Reset becomes Start, then the current state is reported.
        /// </summary>
        public void OnRunClick()
        {
            if (RunState == SRunEnum.Stop || RunState == SRunEnum.Reset)
                RunState = SRunEnum.Start;
            ccClick?.Invoke(RunState);
        }
    }
}
