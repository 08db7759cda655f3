/*
 * Exercises the print preview dialog end to end: zoom and paging on both toolbar styles, page
 * counting, printed pages read back from a PDF, a cancelled print dialog, page setup, wheel zoom,
 * placement of header, footer and page number, and the TabLength range. Expected page counts
 * follow from Lines at roughly 60 lines per A4 page, and positions are compared in points. Words
 * read back from the PDF are used as page number, text and bounding box.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Man.Windows.Forms;
using Xunit;

public class TextPrintPreviewDialogTests
{
    /// <summary>
    /// A plain text of numbered lines, about 60 to an A4 page in the default font.
    /// </summary>
    private static String Lines(Int32 count)
    {
        return String.Join("\n", Enumerable.Range(1, count).Select(i => "Line " + i));
    }

    /// <summary>
    /// The A4 page of the PDF printer and the default 30/100 inch of the header, footer and page
    /// number from its edges, in points.
    /// </summary>
    private const Single A4Width = 595.4f, A4Height = 841.7f, Edge = 21.6f;

    private static void Near(Single expected, Single actual)
    {
        // A tolerance of 3 points on either side absorbs font and rounding differences in the
        // measured boxes.
        Assert.InRange(actual, expected - 3, expected + 3);
    }

    private static Boolean Previewed(Form form)
    {
        return Ui.PageCount(form).Length != 0;
    }

    [Fact]
    public void TextButtonsPageAndZoomThePreview()
    {
        TextPrintPreviewDialog dialog = new TextPrintPreviewDialog
        {
            Text = Lines(170),
            ToolButtonStyle = TextPrintPreviewDialogToolButtonStyle.Text
        };
        Ui.Drive(dialog.ShowDialog, form =>
        {
            if (!Previewed(form))
            {
                return false;
            }
            PrintPreviewControl preview = Ui.Find<PrintPreviewControl>(form);
            ComboBox zoom = Ui.Find<ComboBox>(form);
            TextBox page = Ui.Find<TextBox>(form, t => t.Visible);
            Assert.False(Ui.Find<ToolStrip>(form).Visible);
            // 170 lines at about 60 a page give three pages, which the first PrintPage counts.
            Assert.Equal("/ 3", Ui.PageCount(form));

            // The combo box starts at its first entry, so the preview opens at 80 percent.
            Assert.Equal(0.8, preview.Zoom, 3);
            Assert.Equal("80", zoom.Text);
            Ui.Click(form, "拡大");
            Assert.Equal(1.0, preview.Zoom, 3);
            Ui.Click(form, "縮小");
            // The second zoom-out finds nothing below 80 and leaves the zoom as it is.
            Ui.Click(form, "縮小");
            Assert.Equal(0.8, preview.Zoom, 3);
            // 90 is not listed but lies within 80 to 300, so it is accepted.
            Ui.Type(zoom, "90");
            Assert.Equal(0.9, preview.Zoom, 3);
            // 301 is above the largest entry, so the text goes back to the current 90; abc fails
            // to parse with the same result.
            Ui.Type(zoom, "301");
            Assert.Equal("90", zoom.Text);
            Ui.Type(zoom, "abc");
            Assert.Equal("90", zoom.Text);
            Ui.Click(form, "拡大");
            Assert.Equal(1.0, preview.Zoom, 3);
            zoom.SelectedIndex = zoom.Items.Count - 1;
            // At 300, the last entry, zooming in has nothing larger to go to.
            Ui.Click(form, "拡大");
            Assert.Equal(3.0, preview.Zoom, 3);

            Ui.Click(form, "前のページ");
            Assert.Equal(0, preview.StartPage);
            Ui.Click(form, "次のページ");
            Assert.Equal(1, preview.StartPage);
            Assert.Equal("2", page.Text);
            // Page 3 maps to the 0-based StartPage 2.
            Ui.Type(page, "3");
            Assert.Equal(2, preview.StartPage);
            Ui.Click(form, "次のページ");
            Assert.Equal(2, preview.StartPage);
            // 4 is beyond the three pages, so the box shows the current page again and the preview
            // stays on it.
            Ui.Type(page, "4");
            Assert.Equal("3", page.Text);
            Assert.Equal(2, preview.StartPage);

            return Ui.Click(form, "閉じる");
        });
    }

    [Fact]
    public void IconToolStripPagesAndZoomsThroughTheSameHandlers()
    {
        // With no ToolButtonStyle set, the icon strip is expected, and 100 lines make two pages.
        TextPrintPreviewDialog dialog = new TextPrintPreviewDialog { Text = Lines(100) };
        Ui.Drive(dialog.ShowDialog, form =>
        {
            if (!Previewed(form))
            {
                return false;
            }
            PrintPreviewControl preview = Ui.Find<PrintPreviewControl>(form);
            Assert.True(Ui.Find<ToolStrip>(form).Visible);
            // The text panel is the parent of its print button and must be hidden while the strip
            // shows.
            Assert.False(Ui.Button(form, "印刷").Parent.Visible);
            Assert.Equal("/ 2", Ui.PageCount(form));
            Assert.All(Ui.Find<ToolStrip>(form).Items.OfType<ToolStripButton>(),
                b => Assert.Equal(16, b.Image.Width));

            Ui.Click(form, "拡大");
            Assert.Equal(1.0, preview.Zoom, 3);
            Assert.Equal("100", Ui.Item<ToolStripComboBox>(form).Text);
            // Index 3 in 80, 100, 125, 150 is 150, so the zoom becomes 1.5.
            Ui.Item<ToolStripComboBox>(form).SelectedIndex = 3;
            Assert.Equal(1.5, preview.Zoom, 3);
            Ui.Click(form, "次のページ");
            Assert.Equal(1, preview.StartPage);
            ToolStripTextBox page = Ui.Item<ToolStripTextBox>(form);
            // 5 exceeds the two pages and is replaced by the current page, 2.
            Ui.Type(page.TextBox, "5");
            Assert.Equal("2", page.Text);
            Ui.Type(page.TextBox, "1");
            Assert.Equal(0, preview.StartPage);

            return Ui.Click(form, "閉じる");
        });
    }

    [Fact]
    public void PrintWritesEveryPageWithTabsExpanded()
    {
        // The first line has a tab and the second has eight spaces in its place, so with TabLength
        // 8 both B's should start at the same x.
        TextPrintPreviewDialog dialog = new TextPrintPreviewDialog
        {
            Text = "A\tB\nA        B\n" + Lines(100),
            TabLength = 8
        };
        String pdf = Ui.PrintedPdf(() => Ui.Drive(dialog.Print, d => Ui.Answer(d, true)));

        String[] pages = Ui.Pages(pdf);
        Assert.Equal(2, pages.Length);
        Assert.Contains("Line 1\n", pages[0]);
        Assert.Contains("Line 100", pages[1]);
        var words = Ui.Words(pdf);
        Assert.DoesNotContain(words, w => w.Item2 == "/");
        Single[] b = words.Where(w => w.Item2 == "B").Select(w => w.Item3.Left).ToArray();
        // The left edges of the two B's must agree to one decimal place.
        Assert.Equal(b[0], b[1], 1);
    }

    [Fact]
    public void PrintDialogCancelPrintsNothing()
    {
        // The print job list is taken before and after, so a cancelled dialog must leave the queue
        // unchanged.
        String jobs = Ui.Run("lpstat", "-W all -o");
        Ui.Drive(new TextPrintPreviewDialog { Text = "x" }.Print, d => Ui.Answer(d, false));
        Assert.Equal(jobs, Ui.Run("lpstat", "-W all -o"));
    }

    [Fact]
    public void PrintButtonPrintsThePreviewedPlainTextOfAnRtf()
    {
        // Only Rtf is set, not TextStyle, yet the printed page must still hold the text of both
        // paragraphs.
        TextPrintPreviewDialog dialog = new TextPrintPreviewDialog
        {
            Rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 Hello from RTF\par Second paragraph\par}"
        };
        String pdf = Ui.PrintedPdf(() => Ui.Drive(dialog.ShowDialog,
            form => Previewed(form) && Ui.ClickLater(form, "印刷"),
            print => Ui.Answer(print, true),
            form => Ui.Click(form, "閉じる")));

        String page = Assert.Single(Ui.Pages(pdf));
        Assert.Contains("Hello from RTF", page);
        Assert.Contains("Second paragraph", page);
    }

    [Fact]
    public void PrintPrintsThePlainTextOfAnRtfAsThePreviewDoes()
    {
        TextPrintPreviewDialog dialog = new TextPrintPreviewDialog { Rtf = @"{\rtf1\ansi Hello from RTF\par}" };
        String pdf = Ui.PrintedPdf(() => Ui.Drive(dialog.Print, d => Ui.Answer(d, true)));

        Assert.Contains("Hello from RTF", Assert.Single(Ui.Pages(pdf)));
    }

    [Fact]
    public void PageSetupOkRebuildsThePreviewAndPageCount()
    {
        TextPrintPreviewDialog dialog = new TextPrintPreviewDialog
        {
            Text = Lines(100),
            ToolButtonStyle = TextPrintPreviewDialogToolButtonStyle.Text
        };
        // Landscape shortens the body area, so 100 lines go from two pages to three, and the label
        // changes only if page setup rebuilds the preview.
        Ui.Drive(dialog.ShowDialog,
            form => Previewed(form) && Ui.PageCount(form) == "/ 2" && Ui.ClickLater(form, "ページ設定"),
            setup =>
            {
                // The ampersand is stripped because it marks a mnemonic in a control's text.
                RadioButton landscape = Ui.Find<RadioButton>(setup, r => r.Text.Replace("&", "") == "Landscape");
                if (landscape == null)
                {
                    return false;
                }
                landscape.Checked = true;
                return Ui.Answer(setup, true);
            },
            form => Ui.PageCount(form) == "/ 3" && Ui.Click(form, "閉じる"));
    }

    [Fact]
    public void WheelScrollsWithoutCtrlAndZoomsOnceWithCtrl()
    {
        Ui.Drive(new TextPrintPreviewDialog { Text = Lines(10) }.ShowDialog, form =>
        {
            if (!Previewed(form))
            {
                return false;
            }
            PrintPreviewControl preview = Ui.Find<PrintPreviewControl>(form);
            // A wheel turn without Ctrl must leave the zoom at 80 percent.
            Ui.Raise(form, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
            Assert.Equal(0.8, preview.Zoom, 3);
            Ui.Raise(form, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.ControlKey));
            // With Ctrl held, one wheel step over the print button must move exactly one entry, 80
            // to 100, so the forwarded event is not handled twice.
            Ui.Raise(Ui.Button(form, "印刷"), "OnMouseWheel", new HandledMouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
            Assert.Equal(1.0, preview.Zoom, 3);
            Ui.Raise(form, "OnKeyUp", new KeyEventArgs(Keys.ControlKey));
            // After Ctrl is released, the wheel no longer zooms.
            Ui.Raise(form, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
            Assert.Equal(1.0, preview.Zoom, 3);
            return Ui.Click(form, "閉じる");
        });
    }

    [Fact]
    public void RtfIsPreviewedAndPrintedThroughTheRichTextBox()
    {
        TextPrintPreviewDialog dialog = new TextPrintPreviewDialog
        {
            TextStyle = TextPrintPreviewDialogTextStyle.Rtf,
            Rtf = @"{\rtf1\ansi First paragraph\par Second paragraph\par Third paragraph\par}"
        };
        // With TextStyle Rtf the pages come from FormatRange; three short paragraphs fit on one
        // page, and the label must read / 1 after printing.
        String pdf = Ui.PrintedPdf(() => Ui.Drive(dialog.ShowDialog,
            form => Previewed(form) && Ui.ClickLater(form, "印刷"),
            print => Ui.Answer(print, true),
            form => Ui.PageCount(form) == "/ 1" && Ui.Click(form, "閉じる")));

        Assert.Single(Ui.Pages(pdf));
    }

    [Fact]
    public void HeaderFooterAndTopRightPageNumberOnEveryPage()
    {
        // Edge, 21.6 points, is 30/100 inch times 72, and A4Width is 8.27 inches times 72; HEAD,
        // FOOT and the number are checked against these on both pages.
        TextPrintPreviewDialog dialog = new TextPrintPreviewDialog
        {
            Text = Lines(100),
            HeaderText = "HEAD",
            FooterText = "FOOT",
            PageNumberPrintStyle = TextPrintPreviewDialogPageNumberPrintStyle.TopRight
        };
        String pdf = Ui.PrintedPdf(() => Ui.Drive(dialog.Print, d => Ui.Answer(d, true)));

        Assert.Equal(2, Ui.Pages(pdf).Length);
        var allWords = Ui.Words(pdf);
        foreach (Int32 page in new[] { 1, 2 })
        {
            var words = allWords.Where(w => w.Item1 == page).ToList();
            // The number is taken from the top band, above twice the edge offset, and from the
            // right half, which leaves out the header at the left.
            var number = words.Where(w => w.Item3.Top < 2 * Edge && A4Width / 2 < w.Item3.Left).ToList();
            Assert.Equal(page + " / 2", String.Join(" ", number.Select(w => w.Item2)));
            // Its right edge should sit one edge offset inside the page's right side, matching x =
            // Right - margin - width.
            Near(A4Width - Edge, number.Last().Item3.Right);
            Near(Edge, number.Last().Item3.Top);
            RectangleF head = words.Single(w => w.Item2 == "HEAD").Item3;
            Near(Edge, head.Left);
            Near(Edge, head.Top);
            RectangleF foot = words.Single(w => w.Item2 == "FOOT").Item3;
            Near(Edge, foot.Left);
            // The footer's bottom, not its top, sits at the offset from the page bottom, because
            // its y subtracts the text height.
            Near(A4Height - Edge, foot.Bottom);
        }
    }

    [Fact]
    public void PageNumberFormatReplacesPageAndPageCountAtBottomLeft()
    {
        // BottomLeft puts the number in the left column at the bottom, and &p and &P become the
        // page and the total.
        TextPrintPreviewDialog dialog = new TextPrintPreviewDialog
        {
            Text = Lines(100),
            PageNumberPrintStyle = TextPrintPreviewDialogPageNumberPrintStyle.BottomLeft,
            PageNumberFormat = "Page &p of &P"
        };
        String pdf = Ui.PrintedPdf(() => Ui.Drive(dialog.Print, d => Ui.Answer(d, true)));

        String[] pages = Ui.Pages(pdf);
        Assert.Contains("Page 1 of 2", pages[0]);
        Assert.Contains("Page 2 of 2", pages[1]);
        var words = Ui.Words(pdf);
        foreach (Int32 page in new[] { 1, 2 })
        {
            RectangleF number = words.Single(w => w.Item1 == page && w.Item2 == "Page").Item3;
            Near(Edge, number.Left);
            Near(A4Height - Edge, number.Bottom);
        }
    }

    [Fact]
    public void TabLengthOutOfRangeThrowsAndKeepsTheValue()
    {
        TextPrintPreviewDialog dialog = new TextPrintPreviewDialog { TabLength = 8 };
        // 1 and 17 are both rejected while 8 is accepted, and a rejected value leaves TabLength at
        // 8.
        Assert.Throws<ArgumentException>(() => dialog.TabLength = 1);
        Assert.Throws<ArgumentException>(() => dialog.TabLength = 17);
        Assert.Equal(8, dialog.TabLength);
    }
}
