using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Man.Windows.Forms;

internal sealed partial class PrintPreviewForm : Form
{
    private Int32 aq;
    private Int32 ar;
    private Int32 at;
    private NativeRichTextBox au;
    private System.Windows.Forms.RichTextBox av;
    [StructLayout(LayoutKind.Sequential)]
    private struct ScrollInfo
    {
        public int Size;//構造体のサイズ
        public ScrollInfoMask Mask;//値の種類
        public int Min;
        public int Max;
        public uint Page;
        public int Position;//値
        public int TrackPosition;
    }
    private Int32 aw;
    private Int32 ax;
    private PrintDocument ay;
    private PaperKind az;
    private bool ba;
    private String bb;
    private TextPrintPreviewDialogTextStyle bc;
    private String bd;
    private Font be;
    private Margins bf;
    private String bg;
    private Int32 bh;
    private TextPrintPreviewDialogPageNumberPrintStyle bi;
    private String bj;
    private float bk;
    private String bl;
    private float bm;
    private float bn;
    private String bo;
    private float bp;
    private float bq;
    private TextPrintPreviewDialogToolButtonStyle br;
    private PrintEventHandler bs;
    private PrintPageEventHandler bt;
    private PrintEventHandler bu;
    private Boolean bv;
    private System.ComponentModel.IContainer bz;
    private Panel ca;
    protected PrintPreviewControl previewControl;
    private Panel cc;
    private Button cd;
    private Button ce;
    private Panel cf;
    private Panel cg;
    private Button ch;
    private Button ci;
    private Panel cj;
    private Button ck;
    private Panel cl;
    private Button cm;
    private ToolTip cn;
    private ZoomComboBox co;
    private PageNumberTextBox cp;
    private Panel cq;
    private Button cr;
    private ToolStrip cs;
    private ToolStripSeparator ct;
    private ToolStripButton cu;
    private ToolStripSeparator cv;
    private ToolStripButton cw;
    private ToolStripComboBox cx;
    private ToolStripButton cy;
    private ToolStripSeparator cz;
    private ToolStripButton da;
    private ToolStripTextBox db;
    private ToolStripLabel dc;
    private ToolStripButton dd;
    private ToolStripSeparator de;
    private ToolStripButton df;
    private ToolStripSeparator dg;
    private ToolStripButton dh;
    private ToolStripButton di;
    private ToolStripButton dj;
    private ImageList dk;
 
    [DllImport("User32.dll", EntryPoint = "SendMessage")]
    private static extern IntPtr dl(
        IntPtr p0,
        Int32 p1,
        Int32 p2,
        Int32[] p3);

    /// <summary>
    /// These are the vertical-scroll message code and the request that carries a thumb position.
    /// </summary>
    private static readonly uint bw = 0x115;
    /// <summary>
    /// This one value serves both as the info mask passed to the scroll calls and as the low word
    /// of the scroll message.
    /// </summary>
    private static readonly uint bx = 4;
  
    [DllImport("user32.dll", EntryPoint = "SetScrollInfo")]
    private static extern int dl(IntPtr p0, ScrollBarType p1, ref ScrollInfo p2, bool p3);
  
    [DllImport("user32.dll", EntryPoint = "GetScrollInfo")]
    private static extern int dl(IntPtr p0, ScrollBarType p1, ref ScrollInfo p2);
    [DllImport("user32.dll", EntryPoint = "PostMessage")]
    private static extern Boolean dl(IntPtr p0, UInt32 p1, IntPtr p2, IntPtr p3);

    internal PrintPreviewForm()
    {
        dt();

        //自作フィールド初期化
        this.aw = 0;
        this.ax = 0;
        this.az = PaperKind.A4;
        this.ba = false;
        bb = string.Empty;
    
        this.aq = 1;
        bd = string.Empty;
        bg = string.Empty;
        bh = 4;
        bi = TextPrintPreviewDialogPageNumberPrintStyle.None;
        bj = string.Empty;
        bk = 30.0f;
        bl = string.Empty;
        bm = 30.0f;
        bn = 30.0f;
        bo = string.Empty;
        bp = 30.0f;
        bq = 30.0f;
        br = TextPrintPreviewDialogToolButtonStyle.Icon;
        //newです。
        au = new NativeRichTextBox();
        av = new RichTextBox();
        // 各コントロールへコールバック処理を割当てます
        this.cm.Click += new System.EventHandler(this.dx);
        this.cr.Click += new System.EventHandler(this.dw);
        this.ce.Click += new System.EventHandler(this.dt);
        this.cd.Click += new System.EventHandler(this.dv);
        this.cp.Validated += new System.EventHandler(this.du);
        this.ch.Click += new System.EventHandler(this.dp);
        this.ci.Click += new System.EventHandler(this.ds);
        this.co.SelectedIndexChanged += new System.EventHandler(this.dq);
        this.co.Validated += new System.EventHandler(this.dr);
        this.ck.Click += new System.EventHandler(this.dn);
        // The preview control is wired to the same handler name that the buttons use for the wheel
        // below.
        this.previewControl.Click += new System.EventHandler(this.dl);
        this.Load += new System.EventHandler(this.dm);

        //初期化
        bb = "日本語";

        // These controls take the wheel otherwise, so each forwards it to one handler to zoom or
        // scroll the preview.
        ck.MouseWheel += dl;
        ch.MouseWheel += dl;
        ci.MouseWheel += dl;
        ce.MouseWheel += dl;
        cp.MouseWheel += dl;
        cd.MouseWheel += dl;
        cr.MouseWheel += dl;
        cm.MouseWheel += dl;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        // Ctrl held down switches the wheel from scrolling to zooming until the key is released.
        this.bv = e.Control;
    }
    protected override void OnKeyUp(KeyEventArgs e)
    {
        base.OnKeyUp(e);
        this.bv = false;
    }

    /// <summary>
    /// マウスホイールによる、印刷プレビュー画面の拡大・縮小を実装しました。
    /// </summary>
    /// <param name="e">System.Windows.Forms.Control.MouseWheelイベント情報。</param>
    protected override void OnMouseWheel(MouseEventArgs e)
    {
        base.OnMouseWheel(e);
        if (this.bv)
        {
            // A wheel turned toward the user calls the same handler as the zoom-out button; turned
            // away, the zoom-in button's handler.
            if (e.Delta < 0)
            {
                ds(this, e);
            }
            if (0 < e.Delta)
            {
                dp(this, e);
            }
        }
        else
        {
            IntPtr h = previewControl.Handle;
            ScrollInfo si;
            si = new ScrollInfo();
            si.Size = Marshal.SizeOf(si);
            si.Mask = (ScrollInfoMask)bx;
            // The scroll step grows with the zoom, so a zoom of 1.5 moves the position 150 units
            // per wheel notch.
            int difZoom = Convert.ToInt32(previewControl.Zoom * 100);
            // The current position is read first so that the step is added to it instead of
            // replacing it.
            dl(h, ScrollBarType.SB_VERT, ref si);
            if (e.Delta > 0)
            {
                si.Position -= difZoom;
            }
            else
            {
                si.Position += difZoom;
            }
            //取得したものを、設定する。
            dl(h, ScrollBarType.SB_VERT, ref si, true);
            //描画を「WM_VSCROLL」メッセージを送信して書き換える。
            IntPtr wParam = (IntPtr)((si.Position << 16) + (int)bx);
            // The scroll bar position alone does not move the preview, so the control is sent the
            // scroll message to redraw at the new position.
            dl(h, bw, wParam, IntPtr.Zero);
        }
    }

    /// <summary>
    /// 使用されているリソースに後処理を実行します。
    /// </summary>
    /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (bz != null))
        {
            bz.Dispose();
        }
        base.Dispose(disposing);
    }
}
