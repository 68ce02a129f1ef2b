/*
 * Runs PrintHelper's private print handlers through reflection, drawing each page on a fresh
 * bitmap until a page reports no more pages or ten pages have been drawn. Every pixel row is
 * scanned for red: none may lie below the footer's top, and the count of red pixel rows over all
 * pages shows whether every body row was drawn.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using Common;
using Xunit;

namespace AutoScale.Tests.Printing
{
    /// <summary>
    /// 032's PrintHelper laying out its pages on bitmaps: its BeginPrint, PrintPage and EndPrint handlers are
    /// raised as the print system raises them (PrintDocument.Print needs an installed printer under Mono).
    /// </summary>
    public class PrintHelperTests
    {
        /// <summary>
        /// Accepts any strongly red pixel, not only exact Color.Red.
        /// </summary>
        static bool Red(Color c) { return c.R > 200 && c.G < 100 && c.B < 100; }

        [Fact]
        public void BodyRowsStayAboveTheFooterBandAndAllArePrinted()
        {
            Forms.Display.Ensure();
            // a 300 x 200 page with margins of 10, a footer 30 high, five red-bordered rows 40 high
            var helper = new PrintHelper { Width = 300, Height = 200, Margins = new Margins(10, 10, 10, 10) };
            helper.AddFooterRows(new PrintRow { Height = 30 });
            for (int i = 0; i < 5; i++)
                helper.AddRows(new PrintRow { Height = 40, Brush = Brushes.Red, LeftLine = LineStye.Solid });
            var margins = new Rectangle(10, 10, 280, 180);
            // The margin bounds span y 10 to 190, so the footer band starts at 190 - 30 = 160 and
            // no red may fall below y 160.
            int footerTop = margins.Bottom - 30;
            Event(helper, "OnBeginPrint", new PrintEventArgs());

            int pages = 0, redLines = 0;
            PrintPageEventArgs e;
            do
            {
                using (var page = new Bitmap(300, 200))
                using (var g = Graphics.FromImage(page))
                {
                    g.PageUnit = GraphicsUnit.Pixel;
                    g.Clear(Color.White);
                    e = new PrintPageEventArgs(g, margins, new Rectangle(0, 0, 300, 200), null);
                    Event(helper, "OnPrintPage", e);
                    pages++;
                    for (int y = 0; y < page.Height; y++)
                    {
                        bool red = false;
                        for (int x = 0; x < page.Width; x++)
                            red |= Red(page.GetPixel(x, y));
                        Assert.False(red && y > footerTop, "page " + pages + ": a body row drawn into the footer at y " + y);
                        if (red) redLines++;
                    }
                }
            } while (e.HasMorePages && pages < 10);
            Event(helper, "OnEndPrint", new PrintEventArgs());

            // Between the top margin at 10 and the footer at 160 there are 150 units, room for
            // three 40-high rows, so five rows take two pages.
            Assert.Equal(2, pages);
            // Five rows each drawn over their full 40 height give at least 200 pixel rows
            // containing red.
            Assert.True(redLines >= 5 * 40, "every row drawn: " + redLines);
        }

        static void Event(PrintHelper helper, string handler, object args)
        {
            // The handlers are private instance methods taking a sender and event arguments;
            // sender is passed as null.
            typeof(PrintHelper).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(helper, new[] { null, args });
        }
    }
}
