using System.Collections.Generic;
using System.Drawing;

namespace Common
{
    /// <summary>
    /// 印刷行
    /// </summary>
    public class PrintRow
    {
        /// <summary>
        /// 上罫線の種類
        /// </summary>
        private LineStye _topLine;

        /// <summary>
        /// 下罫線の種類
        /// </summary>
        private LineStye _bottomtLine;

        /// <summary>
        /// 左罫線の種類
        /// </summary>
        private LineStye _leftLine;

        /// <summary>
        /// 右罫線の種類
        /// </summary>
        private LineStye _rightLine;

        /// <summary>
        /// 印刷列リスト
        /// </summary>
        private List<PrintColumn> _columns;

        /// <summary>
        /// 印刷行の行高さ
        /// </summary>
        /// <value>印刷行の行高さ(未指定の場合は40、単位は1/100インチ)</value>
        public int Height { get; set; }

        /// <summary>
        /// 背景色のブラシを取得または設定します。
        /// </summary>
        /// <value>背景色を指示するブラシ(未指定の場合は黒い色)</value>
        public Brush Brush { get; set; }

        /// <summary>
        /// 上罫線を取得または設定します。
        /// </summary>
        /// <value>上罫線の種類</value>
        public LineStye TopLine { get { return _topLine; } set { _topLine = value; } }

        /// <summary>
        /// 下罫線を取得または設定します。
        /// </summary>
        /// <value>下罫線の種類</value>
        public LineStye BottomLine { get { return _bottomtLine; } set { _bottomtLine = value; } }

        /// <summary>
        /// 左罫線を取得または設定します。
        /// </summary>
        /// <value>左罫線の種類</value>
        public LineStye LeftLine { get { return _leftLine; } set { _leftLine = value; } }

        /// <summary>
        /// 右罫線を取得または設定します。
        /// </summary>
        /// <value>右罫線の種類</value>
        public LineStye RightLine { get { return _rightLine; } set { _rightLine = value; } }

        /// <summary>
        /// 印刷列リストを取得または設定します。
        /// </summary>
        /// <value>印刷列リスト</value>
        public List<PrintColumn> Columns { get { return _columns; } set { _columns = value; } }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public PrintRow()
        {
            // 既定の印刷行の行高さは40
            Height = 40;

            // 既定の背景色は黒い色
            Brush = Brushes.Black;

            // 印刷列リストのインスタンスを生成
            Columns = new List<PrintColumn>();
        }

        /// <summary>
        /// 印刷列を追加します。
        /// </summary>
        /// <param name="printColumn">印刷列の値</param>
        public void Add(PrintColumn printColumn)
        {
            // Appends to whatever list Columns holds at the moment, so a list assigned through the
            // Columns setter receives the column, and the constructor's own list no longer does.
            // If Columns has been set to null, this line throws NullReferenceException. List<T>
            // accepts null and repeated entries, so the same column added twice is stored twice.
            // Columns keep the order in which they were added.
            this.Columns.Add(printColumn);
        }
    }
}
