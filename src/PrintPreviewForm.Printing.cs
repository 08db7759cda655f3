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
    private void dt()
    {
        this.bz = new System.ComponentModel.Container();
        this.cn = new ToolTip(this.bz);
        this.dk = new ImageList(this.bz);
        this.ay = new PrintDocument();
        this.bz.Add(this.ay);
        this.bs = new PrintEventHandler(this.BeginPrintDocument);
        this.bt = new PrintPageEventHandler(this.PrintDocumentPage);
        this.bu = new PrintEventHandler(this.EndPrintDocument);
        this.ay.BeginPrint += this.bs;
        this.ay.PrintPage += this.bt;
        this.ay.EndPrint += this.bu;

        this.previewControl = new PrintPreviewControl();
        this.previewControl.Dock = DockStyle.Fill;
        this.previewControl.Document = this.ay;

        // テキスト形式のツールバー
        this.ca = new Panel();
        this.ca.Dock = DockStyle.Top;
        this.ca.Height = 30;
        this.ck = new Button();
        this.cr = new Button();
        this.ci = new Button();
        this.co = new ZoomComboBox();
        this.co.Width = 60;
        this.ch = new Button();
        this.ce = new Button();
        this.cp = new PageNumberTextBox();
        this.cp.Width = 40;
        this.cd = new Button();
        this.cm = new Button();
        Control[] panelControls = { ck, cr, ci, co, ch, ce, cp, cd, cm };
        String[] panelTexts = { "印刷", "ページ設定", "縮小", "倍率", "拡大", "前のページ", "ページ", "次のページ", "閉じる" };
        Int32 left = 0;
        for (Int32 i = 0; i < panelControls.Length; i++)
        {
            if (panelControls[i] is Button)
            {
                panelControls[i].Text = panelTexts[i];
            }
            this.cn.SetToolTip(panelControls[i], panelTexts[i]);
            panelControls[i].Location = new Point(left + 3, 3);
            left = panelControls[i].Right;
            this.ca.Controls.Add(panelControls[i]);
        }

        // アイコン形式のツールバー (絵がないため、アイコンは空白の 16x16 の代替画像です)
        this.cs = new ToolStrip();
        this.cs.ImageList = this.dk;
        this.ct = new ToolStripSeparator();
        this.cu = new ToolStripButton("印刷");
        this.cv = new ToolStripSeparator();
        this.cw = new ToolStripButton("縮小");
        this.cx = new ToolStripComboBox();
        this.cx.Items.AddRange(ZoomComboBox.DefaultItemText.Split('\t'));
        this.cx.Width = 60;
        this.cy = new ToolStripButton("拡大");
        this.cz = new ToolStripSeparator();
        this.da = new ToolStripButton("前のページ");
        this.db = new ToolStripTextBox();
        this.db.TextBox.MinimumSize = new Size(40, 0);
        this.dc = new ToolStripLabel();
        this.dd = new ToolStripButton("次のページ");
        this.de = new ToolStripSeparator();
        this.df = new ToolStripButton("ページ設定");
        this.dg = new ToolStripSeparator();
        this.dh = new ToolStripButton("閉じる");
        this.cs.Items.AddRange(new ToolStripItem[] { ct, cu, cv, cw, cx, cy, cz, da, db, dc, dd, de, df, dg, dh });
        foreach (ToolStripItem item in this.cs.Items)
        {
            if (item is ToolStripButton)
            {
                item.DisplayStyle = ToolStripItemDisplayStyle.Image;
                item.ImageIndex = this.dk.Images.Count;
                this.dk.Images.Add(new Bitmap(16, 16));
            }
        }
        this.cu.Click += new EventHandler(this.dn);
        this.cw.Click += new EventHandler(this.ds);
        this.cx.SelectedIndexChanged += new EventHandler(this.dq);
        this.cx.Validated += new EventHandler(this.dr);
        this.cy.Click += new EventHandler(this.dp);
        this.da.Click += new EventHandler(this.dt);
        this.db.Validated += new EventHandler(this.du);
        this.dd.Click += new EventHandler(this.dv);
        this.df.Click += new EventHandler(this.dw);
        this.dh.Click += new EventHandler(this.dx);

        this.Text = "印刷プレビュー";
        this.KeyPreview = true;
        this.Controls.Add(this.previewControl);
        this.Controls.Add(this.ca);
        this.Controls.Add(this.cs);
    }

    #region 設定

    internal void dl(TextPrintPreviewDialogTextStyle value)
    {
        this.bc = value;
    }

    internal void dl(Font value)
    {
        this.be = value;
    }

    internal void dn(Int32 value)
    {
        this.bh = value;
    }

    internal void dm(String value)
    {
        this.bd = value;
    }

    internal void dn(String value)
    {
        this.bg = value;
    }

    /// <summary>
    /// 用紙の種類を設定します。プリンターにその種類の用紙がなければ、プリンターの既定の用紙のままです。
    /// </summary>
    internal void dl(PaperKind value)
    {
        this.az = value;
        foreach (PaperSize size in this.ay.PrinterSettings.PaperSizes)
        {
            if (size.Kind == this.az)
            {
                this.ay.DefaultPageSettings.PaperSize = size;
                break;
            }
        }
    }

    internal void dl(Boolean value)
    {
        this.ba = value;
        this.ay.DefaultPageSettings.Landscape = this.ba;
    }

    internal void dl(Margins value)
    {
        this.bf = value;
        this.ay.DefaultPageSettings.Margins = this.bf;
    }

    internal void dl(TextPrintPreviewDialogPageNumberPrintStyle value)
    {
        this.bi = value;
    }

    internal void dp(String value)
    {
        this.bj = value;
    }

    internal void dl(Single value)
    {
        this.bk = value;
    }

    internal void dq(String value)
    {
        this.bl = value;
    }

    internal void dm(Single value)
    {
        this.bm = value;
    }

    internal void dn(Single value)
    {
        this.bn = value;
    }

    internal void dr(String value)
    {
        this.bo = value;
    }

    internal void dp(Single value)
    {
        this.bp = value;
    }

    internal void dq(Single value)
    {
        this.bq = value;
    }

    internal void dl(TextPrintPreviewDialogToolButtonStyle value)
    {
        this.br = value;
    }

    internal void dl(String value)
    {
        this.ay.DocumentName = value;
    }

    #endregion

    #region 印刷

    /// <summary>
    /// 印刷ダイアログを表示し、OK が押されたら全ページを選ばれたプリンターで印刷します。
    /// </summary>
    internal void he()
    {
        using (PrintDialog dialog = new PrintDialog())
        {
            dialog.Document = this.ay;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // プレビューが残した印刷コントローラーではなく、プリンターに印刷します。
                this.ay.PrintController = new StandardPrintController();
                this.ay.Print();
            }
        }
    }

    private void BeginPrintDocument(object sender, PrintEventArgs e)
    {
        this.aw = 0;
        this.at = 0;
        this.ax = 0;
        this.ar = 0;
        if (this.bc == TextPrintPreviewDialogTextStyle.Rtf)
        {
            this.au.Rtf = this.bg;
        }
    }

    private void PrintDocumentPage(object sender, PrintPageEventArgs e)
    {
        // Mono の libgdiplus は文字を 1 ポイントを 1 単位として置くが、プリンターの Graphics では図形を
        // 1/100 インチ単位で置くため、文字をプレビューと同じ位置と大きさに縮めます。Graphics は全ページで共有されます。
        if (Type.GetType("Mono.Runtime") != null && this.ay.PrintController is StandardPrintController)
        {
            e.Graphics.ResetTransform();
            e.Graphics.ScaleTransform(0.72f, 0.72f);
        }
        if (this.ax == 0)
        {
            // 最初のページを描く前に全ページを測り、総ページ数を求めます。
            do
            {
                this.ar++;
                PrintBody(e, false);
            } while (e.HasMorePages);
            this.aw = 0;
            this.at = 0;
        }
        this.ax++;
        PrintBody(e, true);
        PrintHeaderAndFooter(e);
    }

    private void EndPrintDocument(object sender, PrintEventArgs e)
    {
        ShowPage(Math.Min(this.aq, this.ar));
    }

    /// <summary>
    /// 前のページの続きから、ページの余白の内側に収まるだけ本文を描画するか、描画せずに測ります。
    /// </summary>
    /// <param name="e">印刷するページの情報。続きのページがあるかどうかをここに設定します。</param>
    /// <param name="draw">描画する場合 true、測るだけの場合 false。</param>
    private void PrintBody(PrintPageEventArgs e, Boolean draw)
    {
        if (this.bc == TextPrintPreviewDialogTextStyle.Rtf)
        {
            Int32 next = this.au.FormatRange(!draw, e, this.at, this.au.TextLength);
            e.HasMorePages = this.at < next && next < this.au.TextLength;
            this.at = next;
            return;
        }
        String text = this.bd.Replace("\t", new String(' ', this.bh)).Substring(this.aw);
        Int32 chars;
        Int32 lines;
        using (StringFormat format = new StringFormat(StringFormatFlags.LineLimit | StringFormatFlags.NoClip))
        {
            e.Graphics.MeasureString(text, this.be, e.MarginBounds.Size, format, out chars, out lines);
            if (draw)
            {
                e.Graphics.DrawString(text.Substring(0, chars), this.be, Brushes.Black, e.MarginBounds, format);
            }
        }
        this.aw += chars;
        e.HasMorePages = 0 < chars && chars < text.Length;
    }

    /// <summary>
    /// ページの端から測った位置に、ヘッダー、フッター、ページ番号を描画します。
    /// </summary>
    private void PrintHeaderAndFooter(PrintPageEventArgs e)
    {
        Graphics g = e.Graphics;
        Rectangle page = e.PageBounds;
        g.DrawString(this.bl, this.be, Brushes.Black, page.Left + this.bn, page.Top + this.bm);
        g.DrawString(this.bo, this.be, Brushes.Black,
            page.Left + this.bq, page.Bottom - this.bp - g.MeasureString(this.bo, this.be).Height);
        if (this.bi == TextPrintPreviewDialogPageNumberPrintStyle.None)
        {
            return;
        }
        String number = this.bj.Replace("&p", this.ax.ToString()).Replace("&P", this.ar.ToString());
        SizeF size = g.MeasureString(number, this.be);
        // スタイルの値は 1 から 3 が上、4 から 6 が下で、それぞれ左、中央、右の順です。
        Int32 column = ((Int32)this.bi - 1) % 3;
        Single x = column == 0 ? page.Left + this.bk
            : column == 1 ? page.Left + (page.Width - size.Width) / 2
            : page.Right - this.bk - size.Width;
        Single y = (Int32)this.bi <= 3 ? page.Top + this.bk : page.Bottom - this.bk - size.Height;
        g.DrawString(number, this.be, Brushes.Black, x, y);
    }

    #endregion

    #region イベント ハンドラ

    /// <summary>
    /// プレビューがクリックされたらフォーカスを移し、ホイールと Ctrl キーがフォームに届くようにします。
    /// </summary>
    private void dl(object sender, EventArgs e)
    {
        this.previewControl.Focus();
    }

    /// <summary>
    /// ボタンが受け取ったホイールを一度だけフォームのホイール処理に渡します。
    /// </summary>
    private void dl(object sender, MouseEventArgs e)
    {
        HandledMouseEventArgs handled = e as HandledMouseEventArgs;
        if (handled != null)
        {
            handled.Handled = true;
        }
        OnMouseWheel(e);
    }

    private void dm(object sender, EventArgs e)
    {
        this.cs.Visible = this.br == TextPrintPreviewDialogToolButtonStyle.Icon;
        this.ca.Visible = !this.cs.Visible;
        dq(this.co, e);
    }

    private void dn(object sender, EventArgs e)
    {
        he();
    }

    /// <summary>
    /// 一覧の次に大きい倍率にします。最大の倍率ではそのままです。
    /// </summary>
    private void dp(object sender, EventArgs e)
    {
        Int32 current = CurrentZoomPercent();
        Int32 percent = Array.Find(ZoomPercents, p => current < p);
        if (percent != 0)
        {
            ShowZoom(percent);
        }
    }

    private void dq(object sender, EventArgs e)
    {
        Object item = sender == this.cx ? this.cx.SelectedItem : this.co.SelectedItem;
        if (item != null)
        {
            ShowZoom(Int32.Parse((String)item));
        }
    }

    /// <summary>
    /// 入力された倍率が一覧の最小から最大までの整数なら適用し、それ以外なら現在の倍率に戻します。
    /// </summary>
    private void dr(object sender, EventArgs e)
    {
        Int32 percent;
        if (!Int32.TryParse(sender == this.cx ? this.cx.Text : this.co.Text, out percent)
            || percent < ZoomPercents[0] || ZoomPercents[ZoomPercents.Length - 1] < percent)
        {
            percent = CurrentZoomPercent();
        }
        ShowZoom(percent);
    }

    /// <summary>
    /// 一覧の次に小さい倍率にします。最小の倍率ではそのままです。
    /// </summary>
    private void ds(object sender, EventArgs e)
    {
        Int32 current = CurrentZoomPercent();
        Int32 percent = Array.FindLast(ZoomPercents, p => p < current);
        if (percent != 0)
        {
            ShowZoom(percent);
        }
    }

    private void dt(object sender, EventArgs e)
    {
        if (1 < this.aq)
        {
            ShowPage(this.aq - 1);
        }
    }

    private void du(object sender, EventArgs e)
    {
        ShowPage(this.cp.AcceptPage(sender == this.db ? this.db.Text : this.cp.Text));
    }

    private void dv(object sender, EventArgs e)
    {
        if (this.aq < this.ar)
        {
            ShowPage(this.aq + 1);
        }
    }

    /// <summary>
    /// ページ設定ダイアログを表示し、OK が押されたらプレビューと総ページ数を作り直します。
    /// </summary>
    private void dw(object sender, EventArgs e)
    {
        using (PageSetupDialog dialog = new PageSetupDialog())
        {
            dialog.Document = this.ay;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.previewControl.InvalidatePreview();
            }
        }
    }

    private void dx(object sender, EventArgs e)
    {
        this.Close();
    }

    #endregion

    /// <summary>
    /// 現在の倍率を百分率で返します。
    /// </summary>
    private Int32 CurrentZoomPercent()
    {
        return (Int32)Math.Round(this.previewControl.Zoom * 100);
    }

    /// <summary>
    /// 倍率 (百分率) をプレビューに適用し、両方のツールバーに表示します。
    /// </summary>
    private void ShowZoom(Int32 percent)
    {
        this.previewControl.Zoom = percent / 100.0;
        this.co.Text = percent.ToString();
        this.cx.Text = this.co.Text;
    }

    /// <summary>
    /// ページをプレビューに表示し、両方のツールバーのページ番号と総ページ数を合わせます。
    /// </summary>
    private void ShowPage(Int32 page)
    {
        this.aq = page;
        this.previewControl.StartPage = page - 1;
        this.cp.SetPage(page, this.ar);
        this.db.Text = page.ToString();
        this.dc.Text = "/ " + this.ar;
    }
}
