/*
 * Lays out a character range of the rich text control on a printer page. FormatRange converts the
 * page and margin rectangles from hundredths of an inch to twips and marshals them with the page's
 * device context into unmanaged memory. It then sends EM_FORMATRANGE to draw or only measure, and
 * the caller passes the returned position back as the next start.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

internal sealed partial class NativeRichTextBox
{
    /// <summary>
    /// 文字範囲をデバイスに描画または測定するメッセージ (WM_USER + 57) です。
    /// </summary>
    private const Int32 EM_FORMATRANGE = 0x400 + 57;

    /// <summary>
    /// デザイナ サポートに必要なメソッドです。
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
    }

    /// <summary>
    /// 内容の文字範囲をページの余白の内側に描画するか、描画せずに測定します。
    /// </summary>
    /// <param name="measureOnly">描画せずに測定だけする場合 true。</param>
    /// <param name="e">印刷するページの情報。</param>
    /// <param name="charFrom">範囲の最初の文字の位置。</param>
    /// <param name="charTo">範囲の最後の文字の次の位置。</param>
    /// <returns>ページに収まらなかった最初の文字の位置。</returns>
    internal Int32 FormatRange(Boolean measureOnly, PrintPageEventArgs e, Int32 charFrom, Int32 charTo)
    {
        NativeFormatRange range = new NativeFormatRange();
        range.CharRange.Min = charFrom;
        range.CharRange.Max = charTo;
        range.PrintRect = ToTwips(e.MarginBounds);
        range.PageRect = ToTwips(e.PageBounds);
        IntPtr hdc = e.Graphics.GetHdc();
        range.Hdc = hdc;
        // Drawing and measuring use the same device, so the breaks found while counting pages are
        // laid out for the device that draws them.
        range.HdcTarget = hdc;
        IntPtr lParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(range));
        try
        {
            Marshal.StructureToPtr(range, lParam, false);
            // A wParam of 0 measures without drawing, and 1 draws.
            return SendMessage(this.Handle, EM_FORMATRANGE, (IntPtr)(measureOnly ? 0 : 1), lParam).ToInt32();
        }
        finally
        {
            Marshal.FreeCoTaskMem(lParam);
            e.Graphics.ReleaseHdc(hdc);
            // コントロールが保持している書式情報を解放します。
            SendMessage(this.Handle, EM_FORMATRANGE, IntPtr.Zero, IntPtr.Zero);
        }
    }

    /// <summary>
    /// 1/100 インチ単位の四角形を twip (1/1440 インチ) 単位に変換します。
    /// </summary>
    private static NativeRect ToTwips(Rectangle r)
    {
        NativeRect rect = new NativeRect();
        // Multiplying before dividing keeps precision: a margin of 25 gives 25 * 1440 / 100 = 360
        // twips, where dividing first would give 0.
        rect.Left = r.Left * 1440 / 100;
        rect.Top = r.Top * 1440 / 100;
        rect.Right = r.Right * 1440 / 100;
        rect.Bottom = r.Bottom * 1440 / 100;
        return rect;
    }
}
