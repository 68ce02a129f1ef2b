/*
 * Lays out and prints a paginated table of rows through a PrintDocument, with header and footer
 * bands repeated on every page. Callers fill HeaderRows, Rows and FooterRows, either directly or
 * through the Add methods, and then call Print or PrintPreview. Both hand control to the document,
 * which raises BeginPrint once, PrintPage once per page and EndPrint once. OnBeginPrint applies
 * the paper size, margins and printer name. OnPrintPage draws the header down from the top margin
 * and the footer up from the bottom margin, then draws body rows between them. The index of the
 * next body row, _LastPrintRowPosition, carries the position from one PrintPage call to the next.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// One instance owns one PrintDocument whose events are wired to this instance's handlers in
    /// the constructor, so repeated Print or PrintPreview calls reuse the same document and the
    /// same three row lists.
    /// </summary>
    public class PrintHelper
    {
        #region Privates Variables
        /// <summary>
        /// Index into Rows of the next body row to draw. It survives between PrintPage events, so a
        /// page that breaks early lets the next page resume at this row. It is set back to 0 after
        /// the final page and again in OnEndPrint.
        /// </summary>
        private int _LastPrintRowPosition = 0;

        /// <summary>
        /// The single document whose BeginPrint, PrintPage and EndPrint events drive all drawing;
        /// both Print and the preview dialog render through it.
        /// </summary>
        private PrintDocument _PrintDocument;
        /// <summary>
        /// Recreated in every OnBeginPrint and bound to the document; OnPrintPage adds one to its
        /// Rows count for each page break.
        /// </summary>
        private PrintPreviewControl _PrintPreviewControl;
        /// <summary>
        /// Created once in the constructor and bound to _PrintDocument, so ShowDialog renders the
        /// pages through the same handlers a printed job uses.
        /// </summary>
        private PrintPreviewDialog _PrintPreviewDialog;
        /// <summary>
        /// Recreated in OnBeginPrint with metric units enabled and bound to the document.
        /// </summary>
        private PageSetupDialog _PageSetup;

        #endregion

        #region Pulbicas Properties
        public bool Landscape { get; set; }

        /// <summary>
        /// Margins in hundredths of an inch, assigned to the document's default page settings in
        /// OnBeginPrint; they define e.MarginBounds, which bounds the header, the body and the
        /// footer.
        /// </summary>
        public Margins Margins { get; set; }

        /// <summary>
        /// Paper width in hundredths of an inch, used with Height to build the custom PaperSize in
        /// OnBeginPrint; the default 900 is 9 inches.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Paper height in hundredths of an inch. With the default 550 and margins of 25,
        /// e.MarginBounds is 500 tall, and header, body rows and footer share that space on each
        /// page.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Name of the printer that OnBeginPrint sets on the document; the constructor fills it
        /// with the name from a new document's PrinterSettings.
        /// </summary>
        public string PrinterName { get; set; }

        /// <summary>
        /// Drawn on every page, stacked downward from the top margin in list order; their summed
        /// Height pushes the first body row of each page down.
        /// </summary>
        public List<PrintRow> HeaderRows { get; set; }

        /// <summary>
        /// Drawn on every page, stacked upward from the bottom margin so the last item sits lowest;
        /// their summed Height is subtracted from the body's page limit.
        /// </summary>
        public List<PrintRow> FooterRows { get; set; }

        #endregion

        /// <summary>
        /// Body rows, drawn in list order and split across pages by OnPrintPage; Print and
        /// PrintPreview do nothing if this list is null.
        /// </summary>
        public List<PrintRow> Rows { get; set; }

        #region Construct

        /// <summary>
        /// Sets the defaults (quarter-inch margins and a 9 x 5.5 inch sheet) and wires the three
        /// print events to this instance's handlers. It also creates empty row lists, so the Add
        /// methods work at once. PrinterName is first set empty and then overwritten at the end
        /// with the printer named in the new document's PrinterSettings.
        /// </summary>
        public PrintHelper()
        {
            _LastPrintRowPosition = 0;
            Landscape = false;
            Margins = new Margins(25, 25, 25, 25);
            Width = 900;
            Height = 550;
            PrinterName = "";
            _PrintDocument = new PrintDocument();
            // The handlers are wired only here. Each Print or preview run raises BeginPrint, then
            // PrintPage repeatedly while HasMorePages is true, then EndPrint.
            _PrintDocument.BeginPrint += new PrintEventHandler(this.OnBeginPrint);
            _PrintDocument.PrintPage += new PrintPageEventHandler(this.OnPrintPage);
            _PrintDocument.EndPrint += new PrintEventHandler(this.OnEndPrint);

            _PrintPreviewDialog = new PrintPreviewDialog();
            _PrintPreviewDialog.Document = _PrintDocument;

            HeaderRows = new List<PrintRow>();
            FooterRows = new List<PrintRow>();
            Rows = new List<PrintRow>();

            // The document has just been created, so this reads the printer its fresh
            // PrinterSettings name, which is the system default printer.
            PrinterName = _PrintDocument.PrinterSettings.PrinterName;
        }

        #endregion

        #region Privates Methods

        /// <summary>
        /// Builds a list of installed printer names in the order PrinterSettings.InstalledPrinters
        /// reports them. Each name is added only the first time it appears, so the result holds no
        /// duplicates. With no printers installed it returns an empty list.
        /// </summary>
        private List<string> GetInstalledPrinters()
        {
            List<string> lstPrinters = new List<string>();

            foreach (string sPrinter in PrinterSettings.InstalledPrinters)
            {
                if (!lstPrinters.Contains(sPrinter))
                {
                    lstPrinters.Add(sPrinter);
                }
            }

            return lstPrinters;
        }

        #endregion

        #region Publics Methods

        /// <summary>
        /// Função para fazer a adição de uma linha nas linhas principais que vão ser printadas
        /// </summary>
        /// <param name="printRow">Linha que será printada</param>
        public void AddRows(PrintRow printRow)
        {
            // Appends to the end, so body rows print in the order added; adding the same PrintRow
            // twice prints it twice.
            Rows.Add(printRow);
        }

        /// <summary>
        /// Função para fazer a adição de uma linha nas linhas do cabeçalho que vão ser printadas
        /// </summary>
        /// <param name="printRow">Linha do cabeçalho que será printada</param>
        public void AddHeaderRows(PrintRow printRow)
        {
            // Header rows stack in insertion order, with the first one at the top margin.
            HeaderRows.Add(printRow);
        }

        /// <summary>
        /// Função para fazer a adição de uma linha nas linhas do rodapé que vão ser printadas
        /// </summary>
        /// <param name="printRow">Linha do rodapé que será printada</param>
        public void AddFooterRows(PrintRow printRow)
        {
            // PrintFooter walks this list backwards from the bottom margin, so on the page the
            // first row added ends up topmost and the last row added sits on the bottom margin.
            FooterRows.Add(printRow);
        }

        /// <summary>
        /// Função para imprimir os dados
        /// </summary>
        public void Print()
        {
            try
            {
                // A null list makes the call return silently without printing anything. Empty
                // lists are allowed: an empty Rows list still produces one page carrying only the
                // header and footer.
                if (Rows == null)
                    return;

                if (HeaderRows == null)
                    return;

                if (FooterRows == null)
                    return;

                // Runs the whole job inside this call. The document raises BeginPrint, then
                // PrintPage until HasMorePages is false, then EndPrint, so all layout happens
                // before Print returns.
                _PrintDocument.Print();
            }
            catch (Exception excpetion)
            {
                throw excpetion;
            }
        }

        /// <summary>
        /// Applies the same null checks as Print, then shows the modal preview. The dialog renders
        /// its pages by raising the same document events, so the preview and a printed copy come
        /// from the same layout code.
        /// </summary>
        public void PrintPreview()
        {
            try
            {
                if (Rows == null)
                    return;

                if (HeaderRows == null)
                    return;

                if (FooterRows == null)
                    return;

                // Blocks until the user closes the preview window.
                _PrintPreviewDialog.ShowDialog();
            }
            catch (Exception excpetion)
            {
                throw excpetion;
            }
        }
        
        #endregion

        #region Printer Events

        /// <summary>
        /// Evento para iniciar as configurações de impressão
        /// </summary>
        /// <param name="sender">O objeto que originou o evento.</param>
        /// <param name="e">Um objeto PrintEventArgs.</param>
        private void OnBeginPrint(object sender, PrintEventArgs e)
        {
            // Forces portrait orientation on every job, so the sheet is Width wide and Height
            // tall.
            _PrintDocument.DefaultPageSettings.Landscape = false;

            // Print.Document refers to _PrintDocument, so the printer name, paper size and margins
            // set through it below change the document's own default page settings.
            PrintDialog Print = new PrintDialog();
            Print.Document = _PrintDocument;
            Print.Document.DefaultPageSettings.PrinterSettings.PrinterName = this.PrinterName;
            // PaperSize takes hundredths of an inch, so the defaults 900 x 550 give a 9 x 5.5 inch
            // custom sheet. BeginPrint is raised before the first PrintPage, so the pages of this
            // job are laid out on this size.
            Print.Document.DefaultPageSettings.PaperSize = new PaperSize(PaperKind.Custom.ToString(), this.Width, this.Height);
            // e.MarginBounds in PrintPage is derived from these margins. For example, 25 on each
            // side of a 900 x 550 page gives an 850 x 500 area whose corner is at (25, 25).
            Print.Document.DefaultPageSettings.Margins = this.Margins;
            Print.AllowCurrentPage = true;
            Print.AllowPrintToFile = true;
            Print.AllowSomePages = true;

            // A fresh preview control per job starts with its default single row of pages;
            // OnPrintPage increments its Rows for each page break.
            _PrintPreviewControl = new PrintPreviewControl();
            _PrintPreviewControl.Document = _PrintDocument;

            // With OriginAtMargins cleared, the Graphics origin in PrintPage stays at the page
            // corner, matching the MarginBounds positions used when drawing.
            _PrintDocument.OriginAtMargins = false;

            // Page setup dialog bound to the same document, with metric units enabled for its
            // fields.
            _PageSetup = new PageSetupDialog();
            _PageSetup.Document = _PrintDocument;
            _PageSetup.EnableMetric = true;
        }

        /// <summary>
        /// Draws one page. The header and footer are drawn first, then body rows from
        /// _LastPrintRowPosition onward, starting below the header band. After each row the method
        /// checks whether the next row's bottom edge would pass the limit. If it would, the method
        /// sets HasMorePages and returns, leaving the index on that row for the next call. When
        /// every row is drawn, it resets the index and ends the job.
        /// </summary>
        private void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            // Starts at the top-left corner of the margin area; Y is then moved below the header
            // band.
            int nPositionX = Convert.ToInt32(e.MarginBounds.Left);
            int nPositionY = Convert.ToInt32(e.MarginBounds.Top);

            // The header and footer are drawn on every page before any body row, and neither
            // depends on _LastPrintRowPosition.
            PrintHeader(e);
            PrintFooter(e);


            // The vertical limit for body rows is the margin area's height minus the footer
            // heights, and it is compared with absolute Y positions that start at MarginBounds.Top
            // plus the header height. Example: a 500-tall area, 40 of footer, 60 of header, a 25
            // top margin and rows 20 tall. The limit is 460 and rows start at Y 85. The page holds
            // 18 rows, because after the 18th row Y is 445, and 445 + 20 exceeds 460.
            int nLinesPerPage = e.MarginBounds.Height;

            // A sum over an empty list is 0, so with no header rows the body starts at the top
            // margin, and with no footer rows the limit is the full margin-area height.
            if (HeaderRows != null)
                nPositionY = nPositionY + HeaderRows.Sum(f => f.Height);

            if (FooterRows != null)
                nLinesPerPage = nLinesPerPage - FooterRows.Sum(f => f.Height);


            // Resumes at the row where the previous page stopped; with an empty Rows list the loop
            // is skipped and the page holds only the header and footer.
            while (_LastPrintRowPosition < Rows.Count)
            {
                // X returns to the left margin at the start of each row. A row with null Columns
                // draws no cells, but it still gets its row borders and still advances Y by its
                // Height.
                nPositionX = Convert.ToInt32(e.MarginBounds.Left);

                //Pega o texto da row para en seguida printar
                if (Rows[_LastPrintRowPosition].Columns != null)
                {
                    // Columns sit side by side from the left margin in list order, and nothing
                    // wraps. A row whose column widths add up to more than the margin width keeps
                    // drawing past the right margin.
                    foreach (PrintColumn X in Rows[_LastPrintRowPosition].Columns)
                    {
                        // Values are measured as formatted with "{0}", so a null Value measures as
                        // an empty string. The float sizes are truncated to whole units, so 13.8
                        // becomes 13.
                        int nTextHeight = (int)e.Graphics.MeasureString(string.Format("{0}", X.Value), X.Font).Height;
                        int nTextWidth = (int)e.Graphics.MeasureString(string.Format("{0}", X.Value), X.Font).Width;

                        //Printa as linhas do text
                        if (X.TopLine != LineStye.None)
                        {
                            // Cell borders use a pen made from the column's own brush. Solid and
                            // Dot get width 1, and Bold gets a solid line of width 4. Any other
                            // value that is not None keeps the pen's default solid, width-1 line.
                            // The top border runs along the row top for the column's width.
                            Pen Pen = new Pen(X.Brush);

                            if (X.TopLine == LineStye.Solid)
                            {
                                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                Pen.Width = 1;
                            }

                            if (X.TopLine == LineStye.Dot)
                            {
                                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                                Pen.Width = 1;
                            }

                            if (X.TopLine == LineStye.Bold)
                            {
                                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                Pen.Width = 4;
                            }

                            e.Graphics.DrawLine(Pen, nPositionX, nPositionY, nPositionX + X.Width, nPositionY);
                        }
                        if (X.BottomLine != LineStye.None)
                        {
                            // The bottom border sits at the row top plus the body row's Height,
                            // whatever the measured text height is.
                            Pen Pen = new Pen(X.Brush);

                            if (X.BottomLine == LineStye.Solid)
                            {
                                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                Pen.Width = 1;
                            }

                            if (X.BottomLine == LineStye.Dot)
                            {
                                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                                Pen.Width = 1;
                            }

                            if (X.BottomLine == LineStye.Bold)
                            {
                                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                Pen.Width = 4;
                            }

                            e.Graphics.DrawLine(Pen, nPositionX, nPositionY + Rows[_LastPrintRowPosition].Height, nPositionX + X.Width, nPositionY + Rows[_LastPrintRowPosition].Height);
                        }
                        if (X.LeftLine != LineStye.None)
                        {
                            // The left and right borders span the row's full Height, at the
                            // column's start X and at start plus Width. Two adjacent columns that
                            // both set the shared edge draw two lines on the same X.
                            Pen Pen = new Pen(X.Brush);

                            if (X.LeftLine == LineStye.Solid)
                            {
                                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                Pen.Width = 1;
                            }

                            if (X.LeftLine == LineStye.Dot)
                            {
                                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                                Pen.Width = 1;
                            }

                            if (X.LeftLine == LineStye.Bold)
                            {
                                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                Pen.Width = 4;
                            }

                            // The vertical line runs from the row top to the row top plus the
                            // row's Height.
                            e.Graphics.DrawLine(Pen, nPositionX, nPositionY, nPositionX, nPositionY + Rows[_LastPrintRowPosition].Height);
                        }
                        if (X.RightLine != LineStye.None)
                        {
                            Pen Pen = new Pen(X.Brush);

                            if (X.RightLine == LineStye.Solid)
                            {
                                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                Pen.Width = 1;
                            }

                            if (X.RightLine == LineStye.Dot)
                            {
                                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                                Pen.Width = 1;
                            }

                            if (X.RightLine == LineStye.Bold)
                            {
                                Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                                Pen.Width = 4;
                            }

                            // The right edge is the column's start plus its Width, which is also
                            // where the next column begins.
                            e.Graphics.DrawLine(Pen, nPositionX + X.Width, nPositionY, nPositionX + X.Width, nPositionY + Rows[_LastPrintRowPosition].Height);
                        }

                        //Printa o texto
                        if (nTextHeight >= Rows[_LastPrintRowPosition].Height)
                        {
                            // When the text is at least as tall as the row, it is drawn at the row
                            // top with no vertical offset.
                            switch (X.TextAlignment)
                            {
                                case TextAlignment.Left:
                                    e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionX, nPositionY, new StringFormat());
                                    break;
                                case TextAlignment.Center:
                                    // Centering applies only while the text is narrower than the
                                    // column; text as wide as the column or wider falls back to
                                    // the column's left edge.
                                    if (nTextWidth >= X.Width)
                                    {
                                        e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionX, nPositionY, new StringFormat());
                                    }
                                    else
                                    {
                                        // The string round trip computes floor((Width - text
                                        // width) / 2). For a 100-wide column and 37-wide text, 63
                                        // / 2 = 31.5 is floored to 31.
                                        int nMiddle = int.Parse(Math.Floor(double.Parse((X.Width - nTextWidth).ToString()) / double.Parse(2.ToString())).ToString());

                                        e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionX + nMiddle, nPositionY, new StringFormat());
                                    }
                                    break;
                                case TextAlignment.Right:
                                    // Right alignment puts the end of the text on the column's
                                    // right edge. Text wider than the column gets a negative
                                    // offset and starts left of the column.
                                    e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionX + (X.Width - nTextWidth), nPositionY, new StringFormat());
                                    break;
                            }
                        }
                        else
                        {
                            // For text shorter than the row, the drawing Y moves down by half the
                            // text's own measured height, floored. A 15-tall text in a 30-tall row
                            // is drawn 7 below the row top.
                            int nMarginY = int.Parse(Math.Floor(double.Parse(nTextHeight.ToString()) / double.Parse(2.ToString())).ToString());

                            switch (X.TextAlignment)
                            {
                                case TextAlignment.Left:
                                    e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionX, nPositionY + nMarginY, new StringFormat());
                                    break;
                                case TextAlignment.Center:
                                    // Uses the same width test and centering offset as the
                                    // taller-text branch, now combined with the vertical offset.
                                    if (nTextWidth >= X.Width)
                                    {
                                        e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionX, nPositionY + nMarginY, new StringFormat());
                                    }
                                    else
                                    {
                                        int nWidthMiddle = X.Width - nTextWidth;
                                        int nMiddle = int.Parse(Math.Floor(double.Parse(nWidthMiddle.ToString()) / double.Parse(2.ToString())).ToString());

                                        e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionX + nMiddle, nPositionY + nMarginY, new StringFormat());
                                    }
                                    break;
                                case TextAlignment.Right:
                                    // The same right-edge placement as above, shifted down by the
                                    // vertical offset.
                                    e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionX + (X.Width - nTextWidth), nPositionY + nMarginY, new StringFormat());
                                    break;
                            }
                        }

                        //Incrementa a posição X no final de printar a coluna
                        nPositionX = nPositionX + X.Width;
                    }
                }

                // Row borders are drawn after the cells, so they lie on top of any cell border at
                // the same place. They span the full margin width from MarginBounds.Left to Right,
                // however wide the columns are, and use the row's brush with the same width rules
                // as cell borders.
                if (Rows[_LastPrintRowPosition].TopLine != LineStye.None)
                {
                    Pen Pen = new Pen(Rows[_LastPrintRowPosition].Brush);

                    if (Rows[_LastPrintRowPosition].TopLine == LineStye.Solid)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 1;
                    }

                    if (Rows[_LastPrintRowPosition].TopLine == LineStye.Dot)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        Pen.Width = 1;
                    }

                    if (Rows[_LastPrintRowPosition].TopLine == LineStye.Bold)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 4;
                    }

                    e.Graphics.DrawLine(Pen, e.MarginBounds.Left, nPositionY, e.MarginBounds.Right, nPositionY);
                }
                // The row's bottom border and the next row's top border fall on the same Y,
                // because the next row starts exactly at this row's top plus its Height.
                if (Rows[_LastPrintRowPosition].BottomLine != LineStye.None)
                {
                    Pen Pen = new Pen(Rows[_LastPrintRowPosition].Brush);

                    if (Rows[_LastPrintRowPosition].BottomLine == LineStye.Solid)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 1;
                    }

                    if (Rows[_LastPrintRowPosition].BottomLine == LineStye.Dot)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        Pen.Width = 1;
                    }

                    if (Rows[_LastPrintRowPosition].BottomLine == LineStye.Bold)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 4;
                    }

                    e.Graphics.DrawLine(Pen, e.MarginBounds.Left, nPositionY + Rows[_LastPrintRowPosition].Height, e.MarginBounds.Right, nPositionY + Rows[_LastPrintRowPosition].Height);
                }
                // Row-level side borders sit on the margin edges, not on the first or last column
                // edge.
                if (Rows[_LastPrintRowPosition].LeftLine != LineStye.None)
                {
                    Pen Pen = new Pen(Rows[_LastPrintRowPosition].Brush);

                    if (Rows[_LastPrintRowPosition].LeftLine == LineStye.Solid)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 1;
                    }

                    if (Rows[_LastPrintRowPosition].LeftLine == LineStye.Dot)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        Pen.Width = 1;
                    }

                    if (Rows[_LastPrintRowPosition].LeftLine == LineStye.Bold)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 4;
                    }

                    e.Graphics.DrawLine(Pen, e.MarginBounds.Left, nPositionY, e.MarginBounds.Left, nPositionY + Rows[_LastPrintRowPosition].Height);
                }
                if (Rows[_LastPrintRowPosition].RightLine != LineStye.None)
                {
                    Pen Pen = new Pen(Rows[_LastPrintRowPosition].Brush);

                    if (Rows[_LastPrintRowPosition].RightLine == LineStye.Solid)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 1;
                    }

                    if (Rows[_LastPrintRowPosition].RightLine == LineStye.Dot)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        Pen.Width = 1;
                    }

                    if (Rows[_LastPrintRowPosition].RightLine == LineStye.Bold)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 4;
                    }

                    e.Graphics.DrawLine(Pen, e.MarginBounds.Right, nPositionY, e.MarginBounds.Right, nPositionY + Rows[_LastPrintRowPosition].Height);
                }

                // The post-increment makes Y advance by the height of the row just drawn before
                // the index moves on, so the break test below looks at the next row, which has not
                // been drawn yet.
                nPositionY = nPositionY + Rows[_LastPrintRowPosition++].Height;

                // The break test runs only after a row has been drawn, so every page gets at least
                // one body row, even one taller than the space left. When the next row would end
                // past the limit, the page breaks before it, so no row runs into the footer band.
                if (_LastPrintRowPosition < Rows.Count && nPositionY + Rows[_LastPrintRowPosition].Height > nLinesPerPage)
                {
                    // Returning with HasMorePages set to true makes the document raise PrintPage
                    // again. The index stays on the undrawn row, so that row becomes the first
                    // body row of the next page.
                    e.HasMorePages = true;
                    // Adds one more row of pages in the preview control for each page break. The
                    // control is recreated in OnBeginPrint, so the count does not carry over from
                    // one job to the next.
                    _PrintPreviewControl.Rows++;
                    return;
                }
            }

            // All rows are drawn. The index is reset so that a later Print or preview starts from
            // the first row, and the job ends.
            _LastPrintRowPosition = 0;
            e.HasMorePages = false;
        }

        /// <summary>
        /// Resets the index again at the end of every job. This also covers a job that stops before
        /// its last page, so the next run starts at row 0.
        /// </summary>
        private void OnEndPrint(object sender, PrintEventArgs e)
        {
            _LastPrintRowPosition = 0;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Draws every header row on the current page, stacked downward from the top margin. Each
        /// row's Y is the top margin plus the heights of the rows before it, and OnPrintPage starts
        /// the body at the same total. Cell borders, text placement and row borders follow the same
        /// rules as body rows.
        /// </summary>
        private void PrintHeader(PrintPageEventArgs e)
        {
            int nPositionX = Convert.ToInt32(e.MarginBounds.Left);
            int nPositionY = Convert.ToInt32(e.MarginBounds.Top);

            // Unlike body rows, every header row is drawn on every page, and none is checked
            // against a page limit.
            foreach (PrintRow R1 in HeaderRows)
            {
                // Column X restarts at the left margin for each header row, while nPositionX keeps
                // the margin for the row borders.
                int nPositionHeaderX = nPositionX;

                //Pega o texto da row para en seguida printar
                foreach (PrintColumn X in R1.Columns)
                {
                    // Header values are measured the same way as body values: formatted with "{0}"
                    // and truncated to whole units.
                    int nTextHeight = (int)e.Graphics.MeasureString(string.Format("{0}", X.Value), X.Font).Height;
                    int nTextWidth = (int)e.Graphics.MeasureString(string.Format("{0}", X.Value), X.Font).Width;

                    //Printa as linhas do text
                    if (X.TopLine != LineStye.None)
                    {
                        Pen Pen = new Pen(X.Brush);

                        if (X.TopLine == LineStye.Solid)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 1;
                        }

                        if (X.TopLine == LineStye.Dot)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            Pen.Width = 1;
                        }

                        if (X.TopLine == LineStye.Bold)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 4;
                        }

                        // The cell's top border lies on the header row's top Y.
                        e.Graphics.DrawLine(Pen, nPositionHeaderX, nPositionY, nPositionHeaderX + X.Width, nPositionY);
                    }
                    if (X.BottomLine != LineStye.None)
                    {
                        Pen Pen = new Pen(X.Brush);

                        if (X.BottomLine == LineStye.Solid)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 1;
                        }

                        if (X.BottomLine == LineStye.Dot)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            Pen.Width = 1;
                        }

                        if (X.BottomLine == LineStye.Bold)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 4;
                        }

                        // The cell's bottom border lies at the row top plus the header row's
                        // Height.
                        e.Graphics.DrawLine(Pen, nPositionHeaderX, nPositionY + R1.Height, nPositionHeaderX + X.Width, nPositionY + R1.Height);
                    }
                    if (X.LeftLine != LineStye.None)
                    {
                        Pen Pen = new Pen(X.Brush);

                        if (X.LeftLine == LineStye.Solid)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 1;
                        }

                        if (X.LeftLine == LineStye.Dot)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            Pen.Width = 1;
                        }

                        if (X.LeftLine == LineStye.Bold)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 4;
                        }

                        e.Graphics.DrawLine(Pen, nPositionHeaderX, nPositionY, nPositionHeaderX, nPositionY + R1.Height);
                    }
                    if (X.RightLine != LineStye.None)
                    {
                        Pen Pen = new Pen(X.Brush);

                        if (X.RightLine == LineStye.Solid)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 1;
                        }

                        if (X.RightLine == LineStye.Dot)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            Pen.Width = 1;
                        }

                        if (X.RightLine == LineStye.Bold)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 4;
                        }

                        e.Graphics.DrawLine(Pen, nPositionHeaderX + X.Width, nPositionY, nPositionHeaderX + X.Width, nPositionY + R1.Height);
                    }

                    //Printa o texto
                    if (nTextHeight >= R1.Height)
                    {
                        switch (X.TextAlignment)
                        {
                            case TextAlignment.Left:
                                e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionHeaderX, nPositionY, new StringFormat());
                                break;
                            case TextAlignment.Center:
                                // Centering again applies only when the text is narrower than the
                                // column.
                                if (nTextWidth >= X.Width)
                                {
                                    e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionHeaderX, nPositionY, new StringFormat());
                                }
                                else
                                {
                                    int nMiddle = int.Parse(Math.Floor(double.Parse((X.Width - nTextWidth).ToString()) / double.Parse(2.ToString())).ToString());

                                    e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionHeaderX + nMiddle, nPositionY, new StringFormat());
                                }
                                break;
                            case TextAlignment.Right:
                                e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionHeaderX + (X.Width - nTextWidth), nPositionY, new StringFormat());
                                break;
                        }
                    }
                    else
                    {
                        // Uses the same vertical offset as body rows: half the measured text
                        // height, floored.
                        int nMarginY = int.Parse(Math.Floor(double.Parse(nTextHeight.ToString()) / double.Parse(2.ToString())).ToString());

                        switch (X.TextAlignment)
                        {
                            case TextAlignment.Left:
                                e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionHeaderX, nPositionY + nMarginY, new StringFormat());
                                break;
                            case TextAlignment.Center:
                                if (nTextWidth >= X.Width)
                                {
                                    e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionHeaderX, nPositionY + nMarginY, new StringFormat());
                                }
                                else
                                {
                                    int nMiddle = int.Parse(Math.Floor(double.Parse((X.Width - nTextWidth).ToString()) / double.Parse(2.ToString())).ToString());

                                    e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionHeaderX + nMiddle, nPositionY + nMarginY, new StringFormat());
                                }
                                break;
                            case TextAlignment.Right:
                                e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionHeaderX + (X.Width - nTextWidth), nPositionY + nMarginY, new StringFormat());
                                break;
                        }
                    }

                    //Incrementa a posição X no final de printar a coluna
                    nPositionHeaderX = nPositionHeaderX + X.Width;
                }

                // Header row borders span from the left margin to MarginBounds.Right, independent
                // of the column widths.
                if (R1.TopLine != LineStye.None)
                {
                    Pen Pen = new Pen(R1.Brush);

                    if (R1.TopLine == LineStye.Solid)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 1;
                    }

                    if (R1.TopLine == LineStye.Dot)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        Pen.Width = 1;
                    }

                    if (R1.TopLine == LineStye.Bold)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 4;
                    }

                    e.Graphics.DrawLine(Pen, nPositionX, nPositionY, e.MarginBounds.Right, nPositionY);
                }
                if (R1.BottomLine != LineStye.None)
                {
                    Pen Pen = new Pen(R1.Brush);

                    if (R1.BottomLine == LineStye.Solid)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 1;
                    }

                    if (R1.BottomLine == LineStye.Dot)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        Pen.Width = 1;
                    }

                    if (R1.BottomLine == LineStye.Bold)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 4;
                    }

                    e.Graphics.DrawLine(Pen, nPositionX, nPositionY + R1.Height, e.MarginBounds.Right, nPositionY + R1.Height);
                }
                if (R1.LeftLine != LineStye.None)
                {
                    Pen Pen = new Pen(R1.Brush);

                    if (R1.LeftLine == LineStye.Solid)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 1;
                    }

                    if (R1.LeftLine == LineStye.Dot)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        Pen.Width = 1;
                    }

                    if (R1.LeftLine == LineStye.Bold)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 4;
                    }

                    e.Graphics.DrawLine(Pen, nPositionX, nPositionY, nPositionX, nPositionY + R1.Height);
                }
                if (R1.RightLine != LineStye.None)
                {
                    Pen Pen = new Pen(R1.Brush);

                    if (R1.RightLine == LineStye.Solid)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 1;
                    }

                    if (R1.RightLine == LineStye.Dot)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        Pen.Width = 1;
                    }

                    if (R1.RightLine == LineStye.Bold)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 4;
                    }

                    // The right border of the header row sits on the right margin edge.
                    e.Graphics.DrawLine(Pen, e.MarginBounds.Right, nPositionY, e.MarginBounds.Right, nPositionY + R1.Height);
                }

                //Incrementa a posição Y no final de printar a row
                nPositionY = nPositionY + R1.Height;
            }
        }

        /// <summary>
        /// Draws footer rows upward from the bottom margin. Y starts at MarginBounds.Bottom, and
        /// each row occupies the band from Y minus its Height down to Y, after which Y moves up by
        /// that Height. Walking the list from the end keeps list order reading top to bottom on the
        /// page. Example: a bottom of 525 with footer heights 15 and 25 gives the last row 500 to
        /// 525 and the first row 485 to 500.
        /// </summary>
        private void PrintFooter(PrintPageEventArgs e)
        {
            int nPositionX = Convert.ToInt32(e.MarginBounds.Left);
            int nPositionY = Convert.ToInt32(e.MarginBounds.Bottom);

            // The index runs from Count - 1 down to 0, so an empty list draws nothing.
            for (int nIndex = FooterRows.Count - 1; nIndex >= 0; nIndex--)
            {
                int nPositionFooterX = nPositionX;

                //Pega o texto da row para en seguida printar
                foreach (PrintColumn X in FooterRows[nIndex].Columns)
                {
                    // Footer values are measured the same way as body and header values.
                    int nTextHeight = (int)e.Graphics.MeasureString(string.Format("{0}", X.Value), X.Font).Height;
                    int nTextWidth = (int)e.Graphics.MeasureString(string.Format("{0}", X.Value), X.Font).Width;

                    //Printa as linhas do text
                    if (X.TopLine != LineStye.None)
                    {
                        Pen Pen = new Pen(X.Brush);

                        if (X.TopLine == LineStye.Solid)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 1;
                        }

                        if (X.TopLine == LineStye.Dot)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            Pen.Width = 1;
                        }

                        if (X.TopLine == LineStye.Bold)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 4;
                        }

                        // In the footer the row top is Y minus the row's Height, so top borders
                        // sit there and bottom borders sit at Y itself.
                        e.Graphics.DrawLine(Pen, nPositionFooterX, nPositionY - FooterRows[nIndex].Height, nPositionFooterX + X.Width, nPositionY - FooterRows[nIndex].Height);
                    }
                    if (X.BottomLine != LineStye.None)
                    {
                        Pen Pen = new Pen(X.Brush);

                        if (X.BottomLine == LineStye.Solid)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 1;
                        }

                        if (X.BottomLine == LineStye.Dot)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            Pen.Width = 1;
                        }

                        if (X.BottomLine == LineStye.Bold)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 4;
                        }

                        // Y is the bottom edge of this footer row's band; for the last row in the
                        // list it is the bottom margin.
                        e.Graphics.DrawLine(Pen, nPositionFooterX, nPositionY, nPositionFooterX + X.Width, nPositionY);
                    }
                    if (X.LeftLine != LineStye.None)
                    {
                        Pen Pen = new Pen(X.Brush);

                        if (X.LeftLine == LineStye.Solid)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 1;
                        }

                        if (X.LeftLine == LineStye.Dot)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            Pen.Width = 1;
                        }

                        if (X.LeftLine == LineStye.Bold)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 4;
                        }

                        // Side borders span the band from Y minus Height to Y.
                        e.Graphics.DrawLine(Pen, nPositionFooterX, nPositionY - FooterRows[nIndex].Height, nPositionFooterX, nPositionY);
                    }
                    if (X.RightLine != LineStye.None)
                    {
                        Pen Pen = new Pen(X.Brush);

                        if (X.RightLine == LineStye.Solid)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 1;
                        }

                        if (X.RightLine == LineStye.Dot)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            Pen.Width = 1;
                        }

                        if (X.RightLine == LineStye.Bold)
                        {
                            Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                            Pen.Width = 4;
                        }

                        e.Graphics.DrawLine(Pen, nPositionFooterX + X.Width, nPositionY - FooterRows[nIndex].Height, nPositionFooterX + X.Width, nPositionY);
                    }

                    //Printa o texto
                    if (nTextHeight >= FooterRows[nIndex].Height)
                    {
                        switch (X.TextAlignment)
                        {
                            case TextAlignment.Left:
                                // Text starts at the band top, Y minus Height, just as header and
                                // body text starts at the row top.
                                e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionFooterX, nPositionY - FooterRows[nIndex].Height, new StringFormat());
                                break;
                            case TextAlignment.Center:
                                if (nTextWidth >= X.Width)
                                {
                                    e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionFooterX, nPositionY - FooterRows[nIndex].Height, new StringFormat());
                                }
                                else
                                {
                                    int nMiddle = int.Parse(Math.Floor(double.Parse((X.Width - nTextWidth).ToString()) / double.Parse(2.ToString())).ToString());

                                    // Uses the same floor((Width - text width) / 2) centering
                                    // offset as the header and body.
                                    e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionFooterX + nMiddle, nPositionY - FooterRows[nIndex].Height, new StringFormat());
                                }
                                break;
                            case TextAlignment.Right:
                                e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionFooterX + (X.Width - nTextWidth), nPositionY - FooterRows[nIndex].Height, new StringFormat());
                                break;
                        }
                    }
                    else
                    {
                        // Text shorter than the row is pushed down from the band top by half its
                        // measured height, floored.
                        int nMarginY = int.Parse(Math.Floor(double.Parse(nTextHeight.ToString()) / double.Parse(2.ToString())).ToString());

                        switch (X.TextAlignment)
                        {
                            case TextAlignment.Left:
                                e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionFooterX, (nPositionY - FooterRows[nIndex].Height) + nMarginY, new StringFormat());
                                break;
                            case TextAlignment.Center:
                                if (nTextWidth >= X.Width)
                                {
                                    e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionFooterX, (nPositionY - FooterRows[nIndex].Height) + nMarginY, new StringFormat());
                                }
                                else
                                {
                                    int nMiddle = int.Parse(Math.Floor(double.Parse((X.Width - nTextWidth).ToString()) / double.Parse(2.ToString())).ToString());

                                    e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionFooterX + nMiddle, (nPositionY - FooterRows[nIndex].Height) + nMarginY, new StringFormat());
                                }
                                break;
                            case TextAlignment.Right:
                                e.Graphics.DrawString(X.Value, X.Font, X.Brush, nPositionFooterX + (X.Width - nTextWidth), (nPositionY - FooterRows[nIndex].Height) + nMarginY, new StringFormat());
                                break;
                        }
                    }

                    //Incrementa a posição X no final de printar a coluna
                    nPositionFooterX = nPositionFooterX + X.Width;
                }

                // Footer row borders also span the full margin width from the left margin to
                // MarginBounds.Right.
                if (FooterRows[nIndex].TopLine != LineStye.None)
                {
                    Pen Pen = new Pen(FooterRows[nIndex].Brush);

                    if (FooterRows[nIndex].TopLine == LineStye.Solid)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 1;
                    }

                    if (FooterRows[nIndex].TopLine == LineStye.Dot)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        Pen.Width = 1;
                    }

                    if (FooterRows[nIndex].TopLine == LineStye.Bold)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 4;
                    }

                    e.Graphics.DrawLine(Pen, nPositionX, nPositionY - FooterRows[nIndex].Height, e.MarginBounds.Right, nPositionY - FooterRows[nIndex].Height);
                }
                if (FooterRows[nIndex].BottomLine != LineStye.None)
                {
                    Pen Pen = new Pen(FooterRows[nIndex].Brush);

                    if (FooterRows[nIndex].BottomLine == LineStye.Solid)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 1;
                    }

                    if (FooterRows[nIndex].BottomLine == LineStye.Dot)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        Pen.Width = 1;
                    }

                    if (FooterRows[nIndex].BottomLine == LineStye.Bold)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 4;
                    }

                    // The bottom border of the footer row is drawn at Y, the lower edge of its
                    // band.
                    e.Graphics.DrawLine(Pen, nPositionX, nPositionY, e.MarginBounds.Right, nPositionY);
                }
                if (FooterRows[nIndex].LeftLine != LineStye.None)
                {
                    Pen Pen = new Pen(FooterRows[nIndex].Brush);

                    if (FooterRows[nIndex].LeftLine == LineStye.Solid)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 1;
                    }

                    if (FooterRows[nIndex].LeftLine == LineStye.Dot)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        Pen.Width = 1;
                    }

                    if (FooterRows[nIndex].LeftLine == LineStye.Bold)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 4;
                    }

                    // The left border of the footer row sits on the left margin for the band's
                    // full height.
                    e.Graphics.DrawLine(Pen, nPositionX, nPositionY - FooterRows[nIndex].Height, nPositionX, nPositionY);
                }
                if (FooterRows[nIndex].RightLine != LineStye.None)
                {
                    Pen Pen = new Pen(FooterRows[nIndex].Brush);

                    if (FooterRows[nIndex].RightLine == LineStye.Solid)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 1;
                    }

                    if (FooterRows[nIndex].RightLine == LineStye.Dot)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        Pen.Width = 1;
                    }

                    if (FooterRows[nIndex].RightLine == LineStye.Bold)
                    {
                        Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                        Pen.Width = 4;
                    }

                    // The right border sits on MarginBounds.Right; after this, Y moves up by the
                    // row's Height, to the top of the band just drawn.
                    e.Graphics.DrawLine(Pen, e.MarginBounds.Right, nPositionY - FooterRows[nIndex].Height, e.MarginBounds.Right, nPositionY);
                }

                //Decrementa a posição Y no final de printar a row
                nPositionY = nPositionY - FooterRows[nIndex].Height;
            }
        }
        
        #endregion
    }
}
