using System.Windows;
using System.Windows.Controls;
using AutoScale.Business.PropertyUI;
using AutoScale.UserControls;
using Common;

namespace AutoScale
{
    /// <summary>
    /// 物料工位定位: moves the material-station carousel by a set distance and stops or pauses its
    /// fixed-speed feed; each button is raised as EStationOperation with the value typed in.
    /// </summary>
    public class SemiScaleMStationSetPosit : Window
    {
        public delegate void StationOperationEventArgs(MStationOperationEnum stationOperationEnum, object obj);
        public event StationOperationEventArgs EStationOperation;

        private readonly TextBox txtValue = new TextBox { MinWidth = 80, Margin = new Thickness(5), Text = "0" };

        public SemiScaleMStationSetPosit(MStationsNotify mStationsRealTime)
        {
            Title = "MStation";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, DataContext = mStationsRealTime };
            panel.Children.Add(txtValue);
            // There is one button per operation, each captioned with the enum name.
            foreach (MStationOperationEnum operation in new[] { MStationOperationEnum.PositRun, MStationOperationEnum.PauseFixRunSpeedFeed, MStationOperationEnum.StopFixRunSpeedFeed })
            {
                ucButton button = new ucButton { BtnContent = operation.ToString(), Margin = new Thickness(5) };
                // Each button's enabled state is bound to mStationMachineNotify.NoOperation of the
                // MStationsNotify passed in, so all three follow that value.
                button.SetBinding(ucButton.xBtnEnabled, "mStationMachineNotify.NoOperation");
                // Each handler gets its own copy of the loop value, so every button raises its own
                // operation whatever the compiler's closure rules.
                MStationOperationEnum op = operation;
                // The typed text goes out unparsed as obj; the receiver has to convert it and cope
                // with non-numbers.
                button.Click += s => { if (EStationOperation != null) EStationOperation(op, txtValue.Text); };
                panel.Children.Add(button);
            }
            Content = panel;
        }
    }

    /// <summary>
    /// 批次工位定位: tells the batch station that a batch is ready or completed (with or without
    /// silica), raised as EStationOperation.
    /// </summary>
    public class SemiScaleBStationSetPosit : Window
    {
        public delegate void StationOperationEventArgs(BStationOperationEnum stationOperationEnum, object obj);
        public event StationOperationEventArgs EStationOperation;

        public SemiScaleBStationSetPosit()
        {
            Title = "BStation";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (BStationOperationEnum operation in new[] { BStationOperationEnum.ReadyCompleted, BStationOperationEnum.CompletedNoSilica, BStationOperationEnum.CompletedWithSilica })
            {
                ucButton button = new ucButton { BtnContent = operation.ToString(), Margin = new Thickness(5) };
                BStationOperationEnum op = operation;
                // These buttons always send 1 as obj and, unlike the material-station window, are
                // bound to no state.
                button.Click += s => { if (EStationOperation != null) EStationOperation(op, 1); };
                panel.Children.Add(button);
            }
            Content = panel;
        }
    }
}
