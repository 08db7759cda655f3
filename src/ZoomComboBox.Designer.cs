using System;

internal sealed partial class ZoomComboBox
{
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。倍率の一覧を DefaultItemText から作ります。
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.Items.AddRange(DefaultItemText.Split('\t'));
    }
}
