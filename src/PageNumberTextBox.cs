using System;
using System.Windows.Forms;

internal sealed partial class PageNumberTextBox : TextBox
{
    private Int32 ab;
    private Int32 ac;

    ///<summary>
    /// 必要なデザイナ変数。
    ///</summary>
    private System.ComponentModel.IContainer ad;

    public PageNumberTextBox()
    {
        gl();
        this.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;//テキストボックス内のテキストを中央に配置します。
        this.ImeMode = System.Windows.Forms.ImeMode.Disable;//IMEを無効にします。

        // The page box starts at page 1; the other counter starts at zero until pages are known.
        this.ab = 1;
        this.ac = 0;

        gk();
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
        if (disposing && (ad != null))
        {
            ad.Dispose();
        }
        base.Dispose(disposing);
    }
}
