/*
 * A zoom percent combo box: its items come from the tab-separated DefaultItemText, IME input is
 * off, at most five characters can be typed, and the first item starts selected.
 */
using System;
using System.Windows.Forms;

internal sealed partial class ZoomComboBox : ComboBox
{
    ///<summary>
    /// 必要なデザイナ変数。
    ///</summary>
    private System.ComponentModel.IContainer components;

    internal static readonly String DefaultItemText = "80\t100\t125\t150\t175\t200\t300";
    internal static readonly int DefaultIndex = 0;

    public ZoomComboBox()
    {
        InitializeComponent();
        this.ImeMode = System.Windows.Forms.ImeMode.Disable;//IMEを無効にします。
        this.MaxLength = 5;
        // Items are filled first, because selecting index 0 in an empty list would throw.
        this.SelectedIndex = DefaultIndex;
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
