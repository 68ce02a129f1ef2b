using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AutoScale.UserControls
{
    /// <summary>
    /// 料槽行头: the title cell in front of a row of bucket tiles.
    /// </summary>
    public class ucBucketHead : UserControl
    {
        private readonly Border border = new Border { BorderBrush = Brushes.Gray, Child = new TextBlock { Text = "料槽", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) } };

        private uc.UserControlStyles tbStyle = uc.UserControlStyles.Normal;
        public uc.UserControlStyles TbStyle
        {
            get { return tbStyle; }
            set { tbStyle = value; border.BorderThickness = uc.BorderOf(value); }
        }

        public ucBucketHead()
        {
            // The TbStyle setter runs only on assignment, so the default Normal thickness is
            // applied here.
            border.BorderThickness = uc.BorderOf(tbStyle);
            Content = border;
        }
    }
}
