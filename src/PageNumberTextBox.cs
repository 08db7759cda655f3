/*
 * A centered, IME-disabled TextBox that keeps a current page number (starting at 1) and a page
 * count (starting at 0), and shows the current page when it is built.
 */
using System;
using System.Windows.Forms;

internal sealed partial class PageNumberTextBox : TextBox
{
    private Int32 currentPage;
    private Int32 pageCount;

    ///<summary>
    /// 必要なデザイナ変数。
    ///</summary>
    private System.ComponentModel.IContainer components;

    public PageNumberTextBox()
    {
        InitializeComponent();
        this.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;//テキストボックス内のテキストを中央に配置します。
        this.ImeMode = System.Windows.Forms.ImeMode.Disable;//IMEを無効にします。

        this.currentPage = 1;
        this.pageCount = 0;

        // This call comes after the counters are assigned, so it runs with page 1 and count 0 in
        // place.
        ShowCurrentPage();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
    }

    /// <summary>
    /// 使用されているリソースに後処理を実行します。
    /// </summary>
    /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
