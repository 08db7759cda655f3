/*
 * Subclasses RichTextBox, turns off automatic URL detection, and declares SendMessage along with
 * structs laid out like the Win32 FORMATRANGE, RECT and CHARRANGE types, for sending messages to
 * the control's handle.
 */
using System;
using System.Runtime.InteropServices;

internal sealed partial class NativeRichTextBox : System.Windows.Forms.RichTextBox
{
    //Interop DLL 導入
    [StructLayout(LayoutKind.Sequential)]
    private struct NativeFormatRange
    {
        /// <summary>
        /// Sequential layout keeps the fields in the order the native FORMATRANGE expects. That
        /// order is target device context, measuring device context, printable area, page area,
        /// then character range.
        /// </summary>
        public IntPtr Hdc;
        public IntPtr HdcTarget;
        public NativeRect PrintRect;
        public NativeRect PageRect;
        public NativeCharRange CharRange;
    }
    [StructLayout(LayoutKind.Sequential)]
    private struct NativeRect
    {
        public Int32 Left;
        public Int32 Top;
        public Int32 Right;
        public Int32 Bottom;
    }
    [StructLayout(LayoutKind.Sequential)]
    private struct NativeCharRange
    {
        public Int32 Min;
        public Int32 Max;
    }

    ///<summary>
    /// 必要なデザイナ変数。
    ///</summary>
    private System.ComponentModel.IContainer components;

    /* Constructor */
    internal NativeRichTextBox()
    {
        InitializeComponent();

        // With DetectUrls off, URL-like text in the content is not reformatted as links.
        this.DetectUrls = false;
    }

    /// <summary>
    /// CharSet.Auto selects the platform's default SendMessage variant. wParam and lParam are raw
    /// pointers, so callers marshal any struct themselves.
    /// </summary>
    [DllImport("User32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
    internal static extern IntPtr SendMessage(
        IntPtr hWnd,
        int msg,
        IntPtr wParam,
        IntPtr lParam);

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
