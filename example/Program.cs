/*
 * Loads one file into a TextPrintPreviewDialog, as RTF when its extension is .rtf in any letter
 * case and as plain text otherwise, then previews or prints it.
 */
using System;
using System.IO;
using Man.Windows.Forms;

/// <summary>
/// 指定したファイルをプレビューします。拡張子が .rtf ならリッチテキストとして扱い、--print があれば印刷します。
/// </summary>
internal static class Program
{
    [STAThread]
    private static void Main(String[] args)
    {
        // The path is the first argument other than --print, so the flag may come before or after
        // it.
        String path = Array.Find(args, a => a != "--print");
        TextPrintPreviewDialog dialog = new TextPrintPreviewDialog();
        if (Path.GetExtension(path).ToLowerInvariant() == ".rtf")
        {
            dialog.TextStyle = TextPrintPreviewDialogTextStyle.Rtf;
            dialog.Rtf = File.ReadAllText(path);
        }
        else
        {
            dialog.Text = File.ReadAllText(path);
        }
        if (Array.IndexOf(args, "--print") < 0)
        {
            dialog.ShowDialog();
        }
        else
        {
            dialog.Print();
        }
    }
}
