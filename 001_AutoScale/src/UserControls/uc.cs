namespace AutoScale.UserControls
{
    /// <summary>
    /// 控件公共定义 shared by the station windows' user controls.
    /// </summary>
    public class uc
    {
        /// <summary>
        /// 控制样式: which borders and corners a tile in a grid of tiles draws.
        /// </summary>
        public enum UserControlStyles
        {
            Normal,
            NoCorner,
            Middle,
            Right,
            RightSide,
            RightBoss,
            DownSide,
            LeftSide,
            LeftUpCorner,
            LeftDownCorner,
        }

        /// <summary>
        /// 单元格字体颜色
        /// </summary>
        public enum CellFontColor
        {
            Black,
            Red,
            Green,
        }

        /// <summary>
        /// 工单进度颜色 (OrderState 1, 2, 3)
        /// </summary>
        public enum WoScheduleColor
        {
            Waiting,
            Running,
            Finished,
        }

        /// <summary>
        /// The border thickness a tile with the given style draws.
        /// </summary>
        public static System.Windows.Thickness BorderOf(UserControlStyles style)
        {
            switch (style)
            {
                case UserControlStyles.RightBoss:
                case UserControlStyles.RightSide:
                case UserControlStyles.Right:
                    return new System.Windows.Thickness(1, 1, 2, 1);
                case UserControlStyles.DownSide:
                case UserControlStyles.LeftDownCorner:
                    return new System.Windows.Thickness(1, 1, 1, 2);
                case UserControlStyles.NoCorner:
                    return new System.Windows.Thickness(0);
                default:
                    return new System.Windows.Thickness(1);
            }
        }
    }
}
