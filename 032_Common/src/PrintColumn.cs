/*
 * Describes one cell for printing: its size, text styling, borders and alignment, with defaults
 * for any value left unset.
 */
using System.Drawing.Printing;
using System.Drawing;

namespace Common
{
    public class PrintColumn
    {
        public int Width { get; set; } =100;
        public Font Font { get; set; } = new Font("宋体", 12);
        public Brush Brush { get; set; } = Brushes.Black;
        /// <summary>
        /// Borders have no initializer, so each starts at the LineStye default.
        /// </summary>
        public LineStye TopLine { get; set; }
        public LineStye BottomLine { get; set; }
        public LineStye LeftLine { get; set; }
        public LineStye RightLine { get; set; }
        public string Value { get; set; } = "";
        public TextAlignment TextAlignment { get; set; }
    }
}
