using System;

internal sealed partial class PageNumberTextBox
{
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
    }

    /// <summary>
    /// 現在のページ番号を表示します。
    /// </summary>
    private void ShowCurrentPage()
    {
        this.Text = this.currentPage.ToString();
    }

    /// <summary>
    /// 現在のページ番号と総ページ数を設定し、現在のページ番号を表示します。
    /// </summary>
    /// <param name="page">現在のページ番号。</param>
    /// <param name="pageCount">総ページ数。</param>
    internal void SetPage(Int32 page, Int32 pageCount)
    {
        this.currentPage = page;
        this.pageCount = pageCount;
        ShowCurrentPage();
    }

    /// <summary>
    /// 入力された文字列が 1 から総ページ数までのページ番号ならそれを現在のページ番号とし、
    /// それ以外なら元のページ番号を表示し直します。
    /// </summary>
    /// <param name="text">入力された文字列。</param>
    /// <returns>現在のページ番号。</returns>
    internal Int32 AcceptPage(String text)
    {
        Int32 page;
        if (Int32.TryParse(text, out page) && 1 <= page && page <= this.pageCount)
        {
            this.currentPage = page;
        }
        ShowCurrentPage();
        return this.currentPage;
    }
}
