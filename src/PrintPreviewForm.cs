/*
 * The preview window's form. Its constructor wires the toolbar buttons, the page number box and
 * the zoom box to click and validation handlers. Ctrl plus the mouse wheel zooms through
 * ZoomInClick and ZoomOutClick. A plain wheel scrolls the preview control vertically through
 * native scroll calls. The controlKeyDown flag, kept by OnKeyDown and OnKeyUp, decides which of
 * the two the wheel does. Each toolbar button also sends its wheel events to ToolBarMouseWheel.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Man.Windows.Forms;

internal sealed partial class PrintPreviewForm : Form
{
    private Int32 currentPage;
    private Int32 pageCount;
    private Int32 rtfPosition;
    private NativeRichTextBox nativeRichTextBox;
    private System.Windows.Forms.RichTextBox richTextBox;
    /// <summary>
    /// The layout matches the Win32 SCROLLINFO struct, and Size must hold the struct's byte size
    /// before any native call.
    /// </summary>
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
    private Int32 textPosition;
    private Int32 printingPage;
    private PrintDocument printDocument;
    private PaperKind paperKind;
    private bool landscape;
    private String bb;
    private TextPrintPreviewDialogTextStyle textStyle;
    private String plainText;
    private Font printFont;
    private Margins margins;
    private String rtfText;
    private Int32 tabLength;
    private TextPrintPreviewDialogPageNumberPrintStyle pageNumberPrintStyle;
    private String pageNumberFormat;
    private float pageNumberPrintMargin;
    private String headerText;
    private float headerTopMargin;
    private float headerLeftMargin;
    private String footerText;
    private float footerBottomMargin;
    private float footerLeftMargin;
    private TextPrintPreviewDialogToolButtonStyle toolButtonStyle;
    private PrintEventHandler beginPrintHandler;
    private PrintPageEventHandler printPageHandler;
    private PrintEventHandler endPrintHandler;
    /// <summary>
    /// This flag is set from the Control modifier on key down and cleared on any key up, so
    /// releasing another key while Ctrl is still held also clears it.
    /// </summary>
    private Boolean controlKeyDown;
    private System.ComponentModel.IContainer components;
    private Panel textToolBar;
    protected PrintPreviewControl previewControl;
    private Panel cc;
    private Button nextPageButton;
    private Button previousPageButton;
    private Panel cf;
    private Panel cg;
    private Button zoomInButton;
    private Button zoomOutButton;
    private Panel cj;
    private Button printButton;
    private Panel cl;
    private Button closeButton;
    private ToolTip toolTip;
    private ZoomComboBox zoomComboBox;
    private PageNumberTextBox pageNumberTextBox;
    private Panel cq;
    private Button pageSetupButton;
    private ToolStrip iconToolStrip;
    private ToolStripSeparator printSeparator;
    private ToolStripButton printToolButton;
    private ToolStripSeparator zoomSeparator;
    private ToolStripButton zoomOutToolButton;
    private ToolStripComboBox zoomToolComboBox;
    private ToolStripButton zoomInToolButton;
    private ToolStripSeparator pageSeparator;
    private ToolStripButton previousPageToolButton;
    private ToolStripTextBox pageNumberToolTextBox;
    private ToolStripLabel pageCountToolLabel;
    private ToolStripButton nextPageToolButton;
    private ToolStripSeparator pageSetupSeparator;
    private ToolStripButton pageSetupToolButton;
    private ToolStripSeparator closeSeparator;
    private ToolStripButton closeToolButton;
    private ToolStripButton di;
    private ToolStripButton dj;
    private ImageList toolImageList;
 
    /// <summary>
    /// The Int32[] lParam is marshalled as a pointer to the array's first element.
    /// </summary>
    [DllImport("User32.dll", EntryPoint = "SendMessage")]
    private static extern IntPtr SendMessage(
        IntPtr hWnd,
        Int32 msg,
        Int32 wParam,
        Int32[] lParam);

    /// <summary>
    /// The message that scrolls a window vertically.
    /// </summary>
    private static readonly uint WM_VSCROLL = 0x115;
    /// <summary>
    /// The low word of the scroll message that asks to scroll to the thumb position.
    /// </summary>
    private static readonly uint SB_THUMBPOSITION = 4;
  
    [DllImport("user32.dll", EntryPoint = "SetScrollInfo")]
    private static extern int SetScrollInfo(IntPtr hWnd, ScrollBarType bar, ref ScrollInfo scrollInfo, bool redraw);
  
    [DllImport("user32.dll", EntryPoint = "GetScrollInfo")]
    private static extern int GetScrollInfo(IntPtr hWnd, ScrollBarType bar, ref ScrollInfo scrollInfo);
    [DllImport("user32.dll", EntryPoint = "PostMessage")]
    private static extern Boolean PostMessage(IntPtr hWnd, UInt32 msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// InitializeComponent must run first, because the handlers below attach to controls it
    /// creates.
    /// </summary>
    internal PrintPreviewForm()
    {
        InitializeComponent();

        //自作フィールド初期化
        this.textPosition = 0;
        this.printingPage = 0;
        this.paperKind = PaperKind.A4;
        this.landscape = false;
        bb = string.Empty;
    
        this.currentPage = 1;
        plainText = string.Empty;
        rtfText = string.Empty;
        tabLength = 4;
        pageNumberPrintStyle = TextPrintPreviewDialogPageNumberPrintStyle.None;
        pageNumberFormat = string.Empty;
        pageNumberPrintMargin = 30.0f;
        headerText = string.Empty;
        headerTopMargin = 30.0f;
        headerLeftMargin = 30.0f;
        footerText = string.Empty;
        footerBottomMargin = 30.0f;
        footerLeftMargin = 30.0f;
        toolButtonStyle = TextPrintPreviewDialogToolButtonStyle.Icon;
        //newです。
        nativeRichTextBox = new NativeRichTextBox();
        richTextBox = new RichTextBox();
        // 各コントロールへコールバック処理を割当てます
        this.closeButton.Click += new System.EventHandler(this.CloseClick);
        this.pageSetupButton.Click += new System.EventHandler(this.PageSetupClick);
        this.previousPageButton.Click += new System.EventHandler(this.PreviousPageClick);
        this.nextPageButton.Click += new System.EventHandler(this.NextPageClick);
        this.pageNumberTextBox.Validated += new System.EventHandler(this.PageNumberValidated);
        this.zoomInButton.Click += new System.EventHandler(this.ZoomInClick);
        this.zoomOutButton.Click += new System.EventHandler(this.ZoomOutClick);
        this.zoomComboBox.SelectedIndexChanged += new System.EventHandler(this.ZoomSelectedIndexChanged);
        this.zoomComboBox.Validated += new System.EventHandler(this.ZoomValidated);
        this.printButton.Click += new System.EventHandler(this.PrintClick);
        this.previewControl.Click += new System.EventHandler(this.PreviewControlClick);
        this.Load += new System.EventHandler(this.PrintPreviewFormLoad);

        //初期化
        bb = "日本語";

        // Wheel events over the toolbar buttons go to ToolBarMouseWheel rather than reaching
        // OnMouseWheel directly.
        printButton.MouseWheel += ToolBarMouseWheel;
        zoomInButton.MouseWheel += ToolBarMouseWheel;
        zoomOutButton.MouseWheel += ToolBarMouseWheel;
        previousPageButton.MouseWheel += ToolBarMouseWheel;
        pageNumberTextBox.MouseWheel += ToolBarMouseWheel;
        nextPageButton.MouseWheel += ToolBarMouseWheel;
        pageSetupButton.MouseWheel += ToolBarMouseWheel;
        closeButton.MouseWheel += ToolBarMouseWheel;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        this.controlKeyDown = e.Control;
    }
    protected override void OnKeyUp(KeyEventArgs e)
    {
        base.OnKeyUp(e);
        this.controlKeyDown = false;
    }

    /// <summary>
    /// マウスホイールによる、印刷プレビュー画面の拡大・縮小を実装しました。
    /// </summary>
    /// <param name="e">System.Windows.Forms.Control.MouseWheelイベント情報。</param>
    protected override void OnMouseWheel(MouseEventArgs e)
    {
        base.OnMouseWheel(e);
        // With Ctrl held, a negative Delta zooms out and a positive one zooms in. A Delta of 0
        // does nothing.
        if (this.controlKeyDown)
        {
            if (e.Delta < 0)
            {
                ZoomOutClick(this, e);
            }
            if (0 < e.Delta)
            {
                ZoomInClick(this, e);
            }
        }
        else
        {
            IntPtr h = previewControl.Handle;
            ScrollInfo si;
            si = new ScrollInfo();
            // GetScrollInfo needs Size set first, and the SIF_POS mask limits the read and the
            // write to the position.
            si.Size = Marshal.SizeOf(si);
            si.Mask = ScrollInfoMask.SIF_POS;
            // The scroll step grows with zoom. Zoom 0.5 gives 50, and 1.0 gives 100.
            int difZoom = Convert.ToInt32(previewControl.Zoom * 100);
            GetScrollInfo(h, ScrollBarType.SB_VERT, ref si);
            if (e.Delta > 0)
            {
                // A positive Delta scrolls up. Any other Delta, including 0, scrolls down.
                si.Position -= difZoom;
            }
            else
            {
                si.Position += difZoom;
            }
            //取得したものを、設定する。
            SetScrollInfo(h, ScrollBarType.SB_VERT, ref si, true);
            //描画を「WM_VSCROLL」メッセージを送信して書き換える。
            IntPtr wParam = (IntPtr)((si.Position << 16) + (int)SB_THUMBPOSITION);
            // WM_VSCROLL carries the position in the high word and the scroll code in the low
            // word. For example, position 150 gives 150 × 65536 + 4 = 9830404. Posting the message
            // makes the control move its view to match the scroll bar just set.
            PostMessage(h, WM_VSCROLL, wParam, IntPtr.Zero);
        }
    }

    /// <summary>
    /// 使用されているリソースに後処理を実行します。
    /// </summary>
    /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
    protected override void Dispose(bool disposing)
    {
        // Components are released only on an explicit dispose, and the base Form cleanup always
        // runs.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
