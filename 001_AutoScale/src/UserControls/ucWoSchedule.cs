using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AutoScale.UserControls
{
    /// <summary>
    /// 工单进度行: one row of the work-order list (sequence, order, batches, formula), coloured by
    /// the order's state. The texts show after BindData.
    /// </summary>
    public class ucWoSchedule : UserControl
    {
        private readonly TextBlock[] cells = new TextBlock[4];
        private readonly Border border = new Border { BorderBrush = Brushes.Gray };

        /// <summary>
        /// Set the four texts and TbColor, then call BindData. Later changes show nothing until
        /// BindData runs again.
        /// </summary>
        public string C0Text { get; set; }
        public string C1Text { get; set; }
        public string C2Text { get; set; }
        public string C3Text { get; set; }

        private uc.UserControlStyles tbStyle = uc.UserControlStyles.Normal;
        /// <summary>
        /// 控制样式
        /// </summary>
        public uc.UserControlStyles TbStyle
        {
            get { return tbStyle; }
            set { tbStyle = value; border.BorderThickness = uc.BorderOf(value); }
        }

        /// <summary>
        /// 工单状态颜色
        /// </summary>
        public uc.WoScheduleColor TbColor { get; set; }

        public ucWoSchedule()
        {
            Grid grid = new Grid();
            for (int i = 0; i < cells.Length; i++)
            {
                // Column 0 takes one star and the other three take three each, so widths are 1/10,
                // 3/10, 3/10 and 3/10.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(i == 0 ? 1 : 3, GridUnitType.Star) });
                cells[i] = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 2, 0) };
                Grid.SetColumn(cells[i], i);
                grid.Children.Add(cells[i]);
            }
            border.BorderThickness = uc.BorderOf(tbStyle);
            border.Child = grid;
            Content = border;
        }

        /// <summary>
        /// Shows the texts and the state colour.
        /// </summary>
        public void BindData()
        {
            cells[0].Text = C0Text;
            cells[1].Text = C1Text;
            cells[2].Text = C2Text;
            cells[3].Text = C3Text;
            // A row with an empty C1Text stays transparent whatever TbColor is. States other than
            // Finished and Running show white.
            border.Background = string.IsNullOrEmpty(C1Text) ? Brushes.Transparent
                : TbColor == uc.WoScheduleColor.Finished ? Brushes.LightGreen
                : TbColor == uc.WoScheduleColor.Running ? Brushes.Yellow : Brushes.White;
        }
    }
}
