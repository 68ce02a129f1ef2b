using System.Windows;
using System.Windows.Controls;

namespace AutoScale.UserControls
{
    /// <summary>
    /// 工单进度表头: the titles over the ucWoSchedule rows (a language dictionary entry of the same
    /// key replaces a title).
    /// </summary>
    public class ucWoScheduleHead : UserControl
    {
        protected readonly Grid grid = new Grid();
        protected virtual string[] Keys { get { return new[] { "序号", "工单号", "批次", "配方" }; } }

        public ucWoScheduleHead()
        {
            Content = grid;
            Loaded += (s, e) => BindResource();
        }

        /// <summary>
        /// Shows the titles again, after a language change.
        /// </summary>
        public void BindResource()
        {
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();
            string[] keys = Keys;
            for (int i = 0; i < keys.Length; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(i == 0 ? 1 : 3, GridUnitType.Star) });
                TextBlock t = new TextBlock { Text = (TryFindResource(keys[i]) ?? keys[i]).ToString(), Margin = new Thickness(2, 0, 2, 0) };
                Grid.SetColumn(t, i);
                grid.Children.Add(t);
            }
        }
    }

    /// <summary>
    /// 工单表头 over the batch panels.
    /// </summary>
    public class ucWorkingOrderHead : ucWoScheduleHead
    {
        protected override string[] Keys { get { return new[] { "批次", "设定重量", "实际重量" }; } }
    }
}
