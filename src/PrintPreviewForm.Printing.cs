/*
 * Builds the preview window and drives its pagination. Two toolbars, a text panel and an icon
 * ToolStrip, are created, and only one is shown on load; ShowZoom and ShowPage keep both showing
 * the same zoom and page. Most Set methods only store an option, but the paper, orientation and
 * margin setters also write the PrintDocument's default page settings. The preview and Print share
 * one PrintDocument: BeginPrint resets positions and counters, the first PrintPage measures the
 * whole text to fix pageCount before drawing, and EndPrint refreshes the page display.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Man.Windows.Forms;

internal sealed partial class PrintPreviewForm
{
    /// <summary>
    /// スクロール バーの種類を示す Win32 の値です。
    /// </summary>
    private enum ScrollBarType
    {
        SB_VERT = 1
    }

    /// <summary>
    /// スクロール情報のうち扱う値の種類を示す Win32 の値です。
    /// </summary>
    private enum ScrollInfoMask
    {
        SIF_POS = 4
    }

    /// <summary>
    /// 倍率の一覧の値 (百分率) です。
    /// </summary>
    private static readonly Int32[] ZoomPercents =
        Array.ConvertAll(ZoomComboBox.DefaultItemText.Split('\t'), Int32.Parse);

    /// <summary>
    /// デザイナ サポートに必要なメソッドです。
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.toolTip = new ToolTip(this.components);
        this.toolImageList = new ImageList(this.components);
        this.printDocument = new PrintDocument();
        this.components.Add(this.printDocument);
        this.beginPrintHandler = new PrintEventHandler(this.BeginPrintDocument);
        this.printPageHandler = new PrintPageEventHandler(this.PrintDocumentPage);
        this.endPrintHandler = new PrintEventHandler(this.EndPrintDocument);
        this.printDocument.BeginPrint += this.beginPrintHandler;
        this.printDocument.PrintPage += this.printPageHandler;
        this.printDocument.EndPrint += this.endPrintHandler;

        this.previewControl = new PrintPreviewControl();
        this.previewControl.Dock = DockStyle.Fill;
        this.previewControl.Document = this.printDocument;

        // テキスト形式のツールバー
        this.textToolBar = new Panel();
        this.textToolBar.Dock = DockStyle.Top;
        this.textToolBar.Height = 30;
        this.printButton = new Button();
        this.pageSetupButton = new Button();
        this.zoomOutButton = new Button();
        this.zoomComboBox = new ZoomComboBox();
        this.zoomComboBox.Width = 60;
        this.zoomInButton = new Button();
        this.previousPageButton = new Button();
        this.pageNumberTextBox = new PageNumberTextBox();
        this.pageNumberTextBox.Width = 40;
        this.nextPageButton = new Button();
        this.closeButton = new Button();
        Control[] panelControls = { printButton, pageSetupButton, zoomOutButton, zoomComboBox, zoomInButton, previousPageButton, pageNumberTextBox, nextPageButton, closeButton };
        String[] panelTexts = { "印刷", "ページ設定", "縮小", "倍率", "拡大", "前のページ", "ページ", "次のページ", "閉じる" };
        Int32 left = 0;
        for (Int32 i = 0; i < panelControls.Length; i++)
        {
            if (panelControls[i] is Button)
            {
                panelControls[i].Text = panelTexts[i];
            }
            this.toolTip.SetToolTip(panelControls[i], panelTexts[i]);
            panelControls[i].Location = new Point(left + 3, 3);
            left = panelControls[i].Right;
            this.textToolBar.Controls.Add(panelControls[i]);
        }

        // アイコン形式のツールバー (絵がないため、アイコンは空白の 16x16 の代替画像です)
        this.iconToolStrip = new ToolStrip();
        this.iconToolStrip.ImageList = this.toolImageList;
        this.printSeparator = new ToolStripSeparator();
        this.printToolButton = new ToolStripButton("印刷");
        this.zoomSeparator = new ToolStripSeparator();
        this.zoomOutToolButton = new ToolStripButton("縮小");
        this.zoomToolComboBox = new ToolStripComboBox();
        this.zoomToolComboBox.Items.AddRange(ZoomComboBox.DefaultItemText.Split('\t'));
        this.zoomToolComboBox.Width = 60;
        this.zoomInToolButton = new ToolStripButton("拡大");
        this.pageSeparator = new ToolStripSeparator();
        this.previousPageToolButton = new ToolStripButton("前のページ");
        this.pageNumberToolTextBox = new ToolStripTextBox();
        this.pageNumberToolTextBox.TextBox.MinimumSize = new Size(40, 0);
        this.pageCountToolLabel = new ToolStripLabel();
        this.nextPageToolButton = new ToolStripButton("次のページ");
        this.pageSetupSeparator = new ToolStripSeparator();
        this.pageSetupToolButton = new ToolStripButton("ページ設定");
        this.closeSeparator = new ToolStripSeparator();
        this.closeToolButton = new ToolStripButton("閉じる");
        this.iconToolStrip.Items.AddRange(new ToolStripItem[] { printSeparator, printToolButton, zoomSeparator, zoomOutToolButton, zoomToolComboBox, zoomInToolButton, pageSeparator, previousPageToolButton, pageNumberToolTextBox, pageCountToolLabel, nextPageToolButton, pageSetupSeparator, pageSetupToolButton, closeSeparator, closeToolButton });
        foreach (ToolStripItem item in this.iconToolStrip.Items)
        {
            if (item is ToolStripButton)
            {
                item.DisplayStyle = ToolStripItemDisplayStyle.Image;
                item.ImageIndex = this.toolImageList.Images.Count;
                this.toolImageList.Images.Add(new Bitmap(16, 16));
            }
        }
        this.printToolButton.Click += new EventHandler(this.PrintClick);
        this.zoomOutToolButton.Click += new EventHandler(this.ZoomOutClick);
        this.zoomToolComboBox.SelectedIndexChanged += new EventHandler(this.ZoomSelectedIndexChanged);
        this.zoomToolComboBox.Validated += new EventHandler(this.ZoomValidated);
        this.zoomInToolButton.Click += new EventHandler(this.ZoomInClick);
        this.previousPageToolButton.Click += new EventHandler(this.PreviousPageClick);
        this.pageNumberToolTextBox.Validated += new EventHandler(this.PageNumberValidated);
        this.nextPageToolButton.Click += new EventHandler(this.NextPageClick);
        this.pageSetupToolButton.Click += new EventHandler(this.PageSetupClick);
        this.closeToolButton.Click += new EventHandler(this.CloseClick);

        this.Text = "印刷プレビュー";
        this.KeyPreview = true;
        this.Controls.Add(this.previewControl);
        this.Controls.Add(this.textToolBar);
        this.Controls.Add(this.iconToolStrip);
    }

    #region 設定

    internal void SetTextStyle(TextPrintPreviewDialogTextStyle value)
    {
        this.textStyle = value;
    }

    internal void SetFont(Font value)
    {
        this.printFont = value;
    }

    internal void SetTabLength(Int32 value)
    {
        this.tabLength = value;
    }

    internal void SetPlainText(String value)
    {
        this.plainText = value;
    }

    internal void SetRtf(String value)
    {
        this.rtfText = value;
    }

    /// <summary>
    /// 用紙の種類を設定します。プリンターにその種類の用紙がなければ、プリンターの既定の用紙のままです。
    /// </summary>
    internal void SetPaperKind(PaperKind value)
    {
        this.paperKind = value;
        // The field keeps the requested kind even when no size matches, and break makes the first
        // matching size win.
        foreach (PaperSize size in this.printDocument.PrinterSettings.PaperSizes)
        {
            if (size.Kind == this.paperKind)
            {
                this.printDocument.DefaultPageSettings.PaperSize = size;
                break;
            }
        }
    }

    internal void SetLandscape(Boolean value)
    {
        this.landscape = value;
        // Writing DefaultPageSettings as well makes the next preview or print run use the new
        // orientation.
        this.printDocument.DefaultPageSettings.Landscape = this.landscape;
    }

    internal void SetMargins(Margins value)
    {
        this.margins = value;
        // The margins go straight into the document, so MarginBounds in PrintBody follows them on
        // the next run.
        this.printDocument.DefaultPageSettings.Margins = this.margins;
    }

    internal void SetPageNumberPrintStyle(TextPrintPreviewDialogPageNumberPrintStyle value)
    {
        this.pageNumberPrintStyle = value;
    }

    internal void SetPageNumberFormat(String value)
    {
        this.pageNumberFormat = value;
    }

    internal void SetPageNumberPrintMargin(Single value)
    {
        this.pageNumberPrintMargin = value;
    }

    internal void SetHeaderText(String value)
    {
        this.headerText = value;
    }

    internal void SetHeaderTopMargin(Single value)
    {
        this.headerTopMargin = value;
    }

    internal void SetHeaderLeftMargin(Single value)
    {
        this.headerLeftMargin = value;
    }

    internal void SetFooterText(String value)
    {
        this.footerText = value;
    }

    internal void SetFooterBottomMargin(Single value)
    {
        this.footerBottomMargin = value;
    }

    internal void SetFooterLeftMargin(Single value)
    {
        this.footerLeftMargin = value;
    }

    internal void SetToolButtonStyle(TextPrintPreviewDialogToolButtonStyle value)
    {
        this.toolButtonStyle = value;
    }

    internal void SetDocumentName(String value)
    {
        this.printDocument.DocumentName = value;
    }

    #endregion

    #region 印刷

    /// <summary>
    /// 印刷ダイアログを表示し、OK が押されたら全ページを選ばれたプリンターで印刷します。
    /// </summary>
    internal void Print()
    {
        using (PrintDialog dialog = new PrintDialog())
        {
            // Attaching the document makes the printer chosen in the dialog land in its
            // PrinterSettings before Print runs.
            dialog.Document = this.printDocument;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // プレビューが残した印刷コントローラーではなく、プリンターに印刷します。
                this.printDocument.PrintController = new StandardPrintController();
                // Print raises BeginPrint, then PrintPage until HasMorePages is false, then
                // EndPrint; the StandardPrintController set just before is also what turns on the
                // Mono scaling in PrintDocumentPage.
                this.printDocument.Print();
            }
        }
    }

    private void BeginPrintDocument(object sender, PrintEventArgs e)
    {
        // Every run, whether a preview rebuild or a print, starts again from the first character;
        // pageCount goes to 0 because the first PrintPage counts it up from there.
        this.textPosition = 0;
        this.rtfPosition = 0;
        this.printingPage = 0;
        this.pageCount = 0;
        if (this.textStyle == TextPrintPreviewDialogTextStyle.Rtf)
        {
            this.nativeRichTextBox.Rtf = this.rtfText;
        }
    }

    private void PrintDocumentPage(object sender, PrintPageEventArgs e)
    {
        // Mono の libgdiplus は文字を 1 ポイントを 1 単位として置くが、プリンターの Graphics では図形を
        // 1/100 インチ単位で置くため、文字をプレビューと同じ位置と大きさに縮めます。Graphics は全ページで共有されます。
        if (Type.GetType("Mono.Runtime") != null && this.printDocument.PrintController is StandardPrintController)
        {
            // Resetting first keeps the scale from compounding on the shared Graphics, where a
            // second page would otherwise get 0.72 * 0.72 = 0.5184. The factor maps hundredths of
            // an inch to points: 100 units become 72 points, one inch.
            e.Graphics.ResetTransform();
            e.Graphics.ScaleTransform(0.72f, 0.72f);
        }
        // printingPage is 0 only on the first PrintPage after BeginPrint, so the counting pass
        // runs once per run.
        if (this.printingPage == 0)
        {
            // 最初のページを描く前に全ページを測り、総ページ数を求めます。
            do
            {
                this.pageCount++;
                // Measuring moves the position on and sets HasMorePages, so the loop counts pages:
                // 170 lines at about 60 a page take three passes and give pageCount 3.
                PrintBody(e, false);
            } while (e.HasMorePages);
            // The counting pass left the positions at the end, so they go back to 0 for drawing;
            // the drawing call below sets HasMorePages again.
            this.textPosition = 0;
            this.rtfPosition = 0;
        }
        // Incremented before drawing, so the first page is numbered 1 when &p is replaced.
        this.printingPage++;
        PrintBody(e, true);
        PrintHeaderAndFooter(e);
    }

    private void EndPrintDocument(object sender, PrintEventArgs e)
    {
        // pageCount is final here; clamping keeps the shown page inside it, so page 3 becomes 2
        // when a page setup change leaves two pages.
        ShowPage(Math.Min(this.currentPage, this.pageCount));
    }

    /// <summary>
    /// 前のページの続きから、ページの余白の内側に収まるだけ本文を描画するか、描画せずに測ります。
    /// </summary>
    /// <param name="e">印刷するページの情報。続きのページがあるかどうかをここに設定します。</param>
    /// <param name="draw">描画する場合 true、測るだけの場合 false。</param>
    private void PrintBody(PrintPageEventArgs e, Boolean draw)
    {
        if (this.textStyle == TextPrintPreviewDialogTextStyle.Rtf)
        {
            Int32 next = this.nativeRichTextBox.FormatRange(!draw, e, this.rtfPosition, this.nativeRichTextBox.TextLength);
            // Requiring progress stops the job when nothing fits on a page, since next would then
            // equal rtfPosition.
            e.HasMorePages = this.rtfPosition < next && next < this.nativeRichTextBox.TextLength;
            this.rtfPosition = next;
            return;
        }
        // Tabs are expanded before cutting, so textPosition counts characters of the expanded
        // text: with tabLength 8, A, a tab and B become A, eight spaces and B, 10 characters.
        String text = this.plainText.Replace("\t", new String(' ', this.tabLength)).Substring(this.textPosition);
        Int32 chars;
        Int32 lines;
        using (StringFormat format = new StringFormat(StringFormatFlags.LineLimit | StringFormatFlags.NoClip))
        {
            // LineLimit counts only whole lines that fit in the margin area, so chars never ends a
            // page partway down a line.
            e.Graphics.MeasureString(text, this.printFont, e.MarginBounds.Size, format, out chars, out lines);
            if (draw)
            {
                // Only the measured characters are drawn, so the next page starts exactly where
                // this one stops.
                e.Graphics.DrawString(text.Substring(0, chars), this.printFont, Brushes.Black, e.MarginBounds, format);
            }
        }
        this.textPosition += chars;
        // 0 < chars ends the job when not even one line fits; empty text gives a single empty
        // page.
        e.HasMorePages = 0 < chars && chars < text.Length;
    }

    /// <summary>
    /// ページの端から測った位置に、ヘッダー、フッター、ページ番号を描画します。
    /// </summary>
    private void PrintHeaderAndFooter(PrintPageEventArgs e)
    {
        Graphics g = e.Graphics;
        Rectangle page = e.PageBounds;
        g.DrawString(this.headerText, this.printFont, Brushes.Black, page.Left + this.headerLeftMargin, page.Top + this.headerTopMargin);
        g.DrawString(this.footerText, this.printFont, Brushes.Black,
            page.Left + this.footerLeftMargin, page.Bottom - this.footerBottomMargin - g.MeasureString(this.footerText, this.printFont).Height);
        if (this.pageNumberPrintStyle == TextPrintPreviewDialogPageNumberPrintStyle.None)
        {
            return;
        }
        // Replace is case-sensitive, so &p and &P stay distinct: Page &p of &P on page 2 of 2
        // becomes Page 2 of 2.
        String number = this.pageNumberFormat.Replace("&p", this.printingPage.ToString()).Replace("&P", this.pageCount.ToString());
        SizeF size = g.MeasureString(number, this.printFont);
        // スタイルの値は 1 から 3 が上、4 から 6 が下で、それぞれ左、中央、右の順です。
        Int32 column = ((Int32)this.pageNumberPrintStyle - 1) % 3;
        // For TopRight, (3 - 1) % 3 = 2 picks the last branch, which puts the number's right edge
        // pageNumberPrintMargin inside the page's right side; column 1 centres it.
        Single x = column == 0 ? page.Left + this.pageNumberPrintMargin
            : column == 1 ? page.Left + (page.Width - size.Width) / 2
            : page.Right - this.pageNumberPrintMargin - size.Width;
        // The bottom case subtracts the text height, so the number's bottom edge, not its top,
        // sits at the margin.
        Single y = this.pageNumberPrintStyle <= TextPrintPreviewDialogPageNumberPrintStyle.TopRight ? page.Top + this.pageNumberPrintMargin : page.Bottom - this.pageNumberPrintMargin - size.Height;
        g.DrawString(number, this.printFont, Brushes.Black, x, y);
    }

    #endregion

    #region イベント ハンドラ

    /// <summary>
    /// プレビューがクリックされたらフォーカスを移し、ホイールと Ctrl キーがフォームに届くようにします。
    /// </summary>
    private void PreviewControlClick(object sender, EventArgs e)
    {
        this.previewControl.Focus();
    }

    /// <summary>
    /// ボタンが受け取ったホイールを一度だけフォームのホイール処理に渡します。
    /// </summary>
    private void ToolBarMouseWheel(object sender, MouseEventArgs e)
    {
        HandledMouseEventArgs handled = e as HandledMouseEventArgs;
        if (handled != null)
        {
            // Marking the event handled keeps the control's default wheel handling from acting on
            // it too, so the call below is the only handling.
            handled.Handled = true;
        }
        OnMouseWheel(e);
    }

    private void PrintPreviewFormLoad(object sender, EventArgs e)
    {
        this.iconToolStrip.Visible = this.toolButtonStyle == TextPrintPreviewDialogToolButtonStyle.Icon;
        this.textToolBar.Visible = !this.iconToolStrip.Visible;
        // Applying the combo box's selected item starts the preview at the first listed zoom, 80
        // percent.
        ZoomSelectedIndexChanged(this.zoomComboBox, e);
    }

    private void PrintClick(object sender, EventArgs e)
    {
        Print();
    }

    /// <summary>
    /// 一覧の次に大きい倍率にします。最大の倍率ではそのままです。
    /// </summary>
    private void ZoomInClick(object sender, EventArgs e)
    {
        Int32 current = CurrentZoomPercent();
        // Array.Find returns 0 when no entry is larger, and no listed percent is 0, so 0 means the
        // zoom is already at the top; a typed 90 goes to 100.
        Int32 percent = Array.Find(ZoomPercents, p => current < p);
        if (percent != 0)
        {
            ShowZoom(percent);
        }
    }

    private void ZoomSelectedIndexChanged(object sender, EventArgs e)
    {
        // Both combo boxes share this handler, and the sender decides whose item is read.
        Object item = sender == this.zoomToolComboBox ? this.zoomToolComboBox.SelectedItem : this.zoomComboBox.SelectedItem;
        // SelectedItem is null while the text matches no entry, as after typing 90; ZoomValidated
        // handles that case.
        if (item != null)
        {
            ShowZoom(Int32.Parse((String)item));
        }
    }

    /// <summary>
    /// 入力された倍率が一覧の最小から最大までの整数なら適用し、それ以外なら現在の倍率に戻します。
    /// </summary>
    private void ZoomValidated(object sender, EventArgs e)
    {
        Int32 percent;
        // The bounds are the first and last entries, 80 and 300, which relies on the list being
        // ascending. A value need not be listed: 90 is kept, while 301 or abc restores the current
        // zoom.
        if (!Int32.TryParse(sender == this.zoomToolComboBox ? this.zoomToolComboBox.Text : this.zoomComboBox.Text, out percent)
            || percent < ZoomPercents[0] || ZoomPercents[ZoomPercents.Length - 1] < percent)
        {
            percent = CurrentZoomPercent();
        }
        ShowZoom(percent);
    }

    /// <summary>
    /// 一覧の次に小さい倍率にします。最小の倍率ではそのままです。
    /// </summary>
    private void ZoomOutClick(object sender, EventArgs e)
    {
        Int32 current = CurrentZoomPercent();
        // FindLast takes the largest entry below the current zoom; at 80 nothing is smaller and 0
        // comes back.
        Int32 percent = Array.FindLast(ZoomPercents, p => p < current);
        if (percent != 0)
        {
            ShowZoom(percent);
        }
    }

    private void PreviousPageClick(object sender, EventArgs e)
    {
        if (1 < this.currentPage)
        {
            ShowPage(this.currentPage - 1);
        }
    }

    private void PageNumberValidated(object sender, EventArgs e)
    {
        // Both page boxes are checked by pageNumberTextBox, which holds the count given by
        // ShowPage; with two pages, typing 5 returns the current page and ShowPage rewrites both
        // boxes.
        ShowPage(this.pageNumberTextBox.AcceptPage(sender == this.pageNumberToolTextBox ? this.pageNumberToolTextBox.Text : this.pageNumberTextBox.Text));
    }

    private void NextPageClick(object sender, EventArgs e)
    {
        if (this.currentPage < this.pageCount)
        {
            ShowPage(this.currentPage + 1);
        }
    }

    /// <summary>
    /// ページ設定ダイアログを表示し、OK が押されたらプレビューと総ページ数を作り直します。
    /// </summary>
    private void PageSetupClick(object sender, EventArgs e)
    {
        using (PageSetupDialog dialog = new PageSetupDialog())
        {
            dialog.Document = this.printDocument;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Invalidating makes the preview generate its pages again, which reruns
                // BeginPrint, the page counting and EndPrint, so the count follows the new
                // settings.
                this.previewControl.InvalidatePreview();
            }
        }
    }

    private void CloseClick(object sender, EventArgs e)
    {
        this.Close();
    }

    #endregion

    /// <summary>
    /// 現在の倍率を百分率で返します。
    /// </summary>
    private Int32 CurrentZoomPercent()
    {
        // Rounding instead of truncating keeps a value just under a whole percent, such as
        // 89.9999, from becoming 89.
        return (Int32)Math.Round(this.previewControl.Zoom * 100);
    }

    /// <summary>
    /// 倍率 (百分率) をプレビューに適用し、両方のツールバーに表示します。
    /// </summary>
    private void ShowZoom(Int32 percent)
    {
        // Dividing by 100.0 keeps the fraction: 80 gives 0.8, where integer division would give 0.
        this.previewControl.Zoom = percent / 100.0;
        this.zoomComboBox.Text = percent.ToString();
        this.zoomToolComboBox.Text = this.zoomComboBox.Text;
    }

    /// <summary>
    /// ページをプレビューに表示し、両方のツールバーのページ番号と総ページ数を合わせます。
    /// </summary>
    private void ShowPage(Int32 page)
    {
        this.currentPage = page;
        // StartPage is 0-based and page is 1-based, so page 3 sets StartPage 2.
        this.previewControl.StartPage = page - 1;
        // SetPage also gives the text box the page count that AcceptPage checks against.
        this.pageNumberTextBox.SetPage(page, this.pageCount);
        this.pageNumberToolTextBox.Text = page.ToString();
        this.pageCountToolLabel.Text = "/ " + this.pageCount;
    }
}
