using System;

internal sealed partial class NativeRichTextBox
{
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。
    /// </summary>
    private void ah()
    {
        this.ag = new System.ComponentModel.Container();
    }
}
