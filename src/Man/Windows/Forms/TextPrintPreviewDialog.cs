/*
 * Holds a set of print settings and, on demand, copies them into a fresh PrintPreviewForm that
 * either shows a preview window or prints. The public properties only store values; apart from
 * TabLength, nothing is checked until ShowDialog or Print runs. Both of those methods follow the
 * same path. They choose rich text or plain text by TextStyle, convert RTF to plain text when
 * plain text is wanted but only RTF is set, forward the page, header, footer and page-number
 * settings, then show or print the form and dispose of it. Each call builds its own form, so the
 * settings can be changed between calls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Man.Windows.Forms
{
    /// <summary>
    /// 印刷するテキストのスタイルを示す値を定義します。
    /// </summary>
    public enum TextPrintPreviewDialogTextStyle
    {
        /// <summary>
        /// リッチテキスト形式で印刷します。
        /// </summary>
        Rtf = 0,
        /// <summary>
        /// テキスト形式で印刷します。
        /// </summary>
        Text = 1
    }

    /// <summary>
    /// ページ番号の印刷スタイルを示す値を定義します。
    /// </summary>
    public enum TextPrintPreviewDialogPageNumberPrintStyle
    {
        /// <summary>
        /// ページ番号を印刷しません。
        /// </summary>
        None = 0,
        /// <summary>
        /// ページ番号を左上に印刷します。
        /// </summary>
        TopLeft = 1,
        /// <summary>
        /// ページ番号を中央上に印刷します。
        /// </summary>
        TopCenter = 2,
        /// <summary>
        /// ページ番号を右上に印刷します。
        /// </summary>
        TopRight = 3,
        /// <summary>
        /// ページ番号を左下に印刷します。
        /// </summary>
        BottomLeft = 4,
        /// <summary>
        /// ページ番号を中央下に印刷します。
        /// </summary>
        BottomCenter = 5,
        /// <summary>
        /// ページ番号を右下に印刷します。
        /// </summary>
        BottomRight = 6,
    }

    /// <summary>
    /// ツールバーのボタンのスタイルを示す値を定義します
    /// </summary>
    public enum TextPrintPreviewDialogToolButtonStyle
    {
        /// <summary>
        /// アイコン形式で表示します。
        /// </summary>
        Icon = 0,
        /// <summary>
        /// テキスト形式で表示します。
        /// </summary>
        Text = 1
    }

    /// <summary>
    /// 印刷プレビューを含むダイアログ ボックスを表します。
    /// </summary>
    public sealed class TextPrintPreviewDialog : System.ComponentModel.Component
    {
        #region プロパティのデフォルト値定数定義

        /// <summary>
        /// The defaults are constants because the DefaultValue attributes below need compile-time
        /// values. The constructor uses the same constants, so the designer's check for an
        /// unchanged property matches the real starting values.
        /// </summary>
        private const System.String DEFALT_TEXT = "";
        private const TextPrintPreviewDialogTextStyle DEFAULT_TEXT_STYLE = TextPrintPreviewDialogTextStyle.Text;
        private const PaperKind DEFAULT_PAPER_KIND = PaperKind.A4;
        private const System.String DEFAULT_RTF = "";
        /// <summary>
        /// The default of 4 lies inside the 2 to 16 range that the TabLength setter accepts.
        /// </summary>
        private const Int32 DEFAULT_TAB_LENGTH = 4;
        private const TextPrintPreviewDialogPageNumberPrintStyle DEFAULT_PAGE_NUMBER_PRINT_STYLE =
            TextPrintPreviewDialogPageNumberPrintStyle.None;
        /// <summary>
        /// The page number, header and footer margins all start at 30. They are passed to the form
        /// as they are, with no unit conversion here.
        /// </summary>
        private const Single DEFAULT_PAGE_NUMBER_PRINT_MARGIN = 30f;
        private const String DEFAULT_HEADER_TEXT = "";
        private const Single DEFAULT_HEADER_TOP_MARGIN = 30f;
        private const Single DEFAULT_HEADER_LEFT_MARGIN = 30f;
        private const String DEFAULT_FOOTER_TEXT = "";
        private const Single DEFAULT_FOOTER_BOTTOM_MARGIN = 30f;
        private const Single DEFAULT_FOOTER_LEFT_MARGIN = 30f;
        private const TextPrintPreviewDialogToolButtonStyle DEFAULT_TOOL_BUTTON_STYLE =
            TextPrintPreviewDialogToolButtonStyle.Icon;
        private const String DEFAULT_DOCUMENT_NAME = "";

        #endregion

        # region メンバ フィールド

        /// <summary>
        /// These fields back the public properties one to one. ShowDialog and Print read them only
        /// at call time, so a change made after a call has no effect on a form that is already
        /// open.
        /// </summary>
        private System.String m_Text = DEFALT_TEXT;
        private Size m_Size = new Size(800, 600);
        private System.Drawing.Font m_Font;
        private System.String m_Rtf;
        private TextPrintPreviewDialogTextStyle m_TextStyle;
        private Int32 m_TabLength;
        private TextPrintPreviewDialogPageNumberPrintStyle m_PageNumberPrintStyle;
        private System.String m_PageNumberFormat;
        private System.Single m_PageNumberPrintMargin;
        private System.String m_HeaderText;
        private System.Single m_HeaderTopMargin;
        private System.Single m_HeaderLeftMargin;
        private System.String m_FooterText;
        private System.Single m_FooterBottomMargin;
        private System.Single m_FooterLeftMargin;
        private PaperKind m_PaperKind;
        private System.Boolean m_Landscape = false;
        /// <summary>
        /// Margins is a class, so the property hands out this same instance. Changing its members
        /// changes the dialog's setting without calling the setter.
        /// </summary>
        private Margins m_Margins;
        private TextPrintPreviewDialogToolButtonStyle m_ToolButtonStyle;
        private System.String m_DocumentName;

        #endregion

        /// <summary>
        /// TextPrintPreviewDialog クラスのインスタンスを初期化する
        /// </summary>
        public TextPrintPreviewDialog()
            : base()
        {
            /* ▼標準プロパティ定義ここから▼ *****/

            m_Text = DEFALT_TEXT;
            // The constructor sets each field to the value that its property's DefaultValue
            // attribute declares. If one side changes without the other, the designer will
            // serialize a value that is really the default, or omit one that is not.
            m_Size = new Size(800, 600);
            // A new Font is created for each instance, and it matches the "9pt" DefaultValue on
            // the Font property.
            m_Font = new Font("MS UI Gothic", 9f);
            m_Rtf = DEFAULT_RTF;
            m_TextStyle = DEFAULT_TEXT_STYLE;
            m_TabLength = DEFAULT_TAB_LENGTH;
            m_PageNumberPrintStyle = DEFAULT_PAGE_NUMBER_PRINT_STYLE;
            // This literal also appears in the DefaultValue attribute of PageNumberFormat, so the
            // two must be changed together.
            m_PageNumberFormat = "&p / &P";
            m_PageNumberPrintMargin = DEFAULT_PAGE_NUMBER_PRINT_MARGIN;
            m_HeaderText = DEFAULT_HEADER_TEXT;
            m_HeaderTopMargin = DEFAULT_HEADER_TOP_MARGIN;
            m_HeaderLeftMargin = DEFAULT_HEADER_LEFT_MARGIN;
            m_FooterText = DEFAULT_FOOTER_TEXT;
            m_FooterBottomMargin = DEFAULT_FOOTER_BOTTOM_MARGIN;
            m_FooterLeftMargin = DEFAULT_FOOTER_LEFT_MARGIN;
            m_PaperKind = DEFAULT_PAPER_KIND;
            m_Landscape = false;
            // Margins are measured in hundredths of an inch, so 100 on each side gives one inch.
            // The DefaultValue string on the Margins property repeats these four numbers.
            m_Margins = new Margins(100, 100, 100, 100);
            m_ToolButtonStyle = DEFAULT_TOOL_BUTTON_STYLE;
            m_DocumentName = DEFAULT_DOCUMENT_NAME;
            /* ▲標準プロパティ定義ここまで▲ *****/

            InitializeComponent();
        }

        #region published プロパティ定義

        /// <summary>
        /// 印刷するテキストを取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷するテキストを取得または設定します。"),
        DefaultValue(DEFALT_TEXT)]
        public System.String Text
        {
            // In Text mode, ShowDialog and Print read m_Text.Length, so this value must not be
            // null when TextStyle is Text.
            get { return m_Text; }
            set { m_Text = value; }
        }

        /// <summary>
        /// ダイアログのサイズを取得または設定する。
        /// </summary>
        [Category("配置"),
        Description("ダイアログのサイズを取得または設定します。"),
        DefaultValue(typeof(Size), "800, 600")]
        public Size Size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        /// <summary>
        /// 印刷するテキストのフォントを取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷するテキストのフォントを取得または設定します。"),
        DefaultValue(typeof(System.Drawing.Font), "MS UI Gothic, 9pt")]
        public System.Drawing.Font Font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        /// <summary>
        /// 印刷するリッチテキストを取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷するリッチテキストを取得または設定します。"),
        DefaultValue(DEFAULT_RTF)]
        public System.String Rtf
        {
            // In Rtf mode this string goes to the form unchanged. In Text mode it is read only
            // when Text is empty, and then its Length is read, so it should not be null.
            get { return m_Rtf; }
            set { m_Rtf = value; }
        }

        /// <summary>
        /// 印刷するテキストのスタイルを取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷するテキストのスタイルを取得または設定します。"),
        DefaultValue(DEFAULT_TEXT_STYLE)]
        public TextPrintPreviewDialogTextStyle TextStyle
        {
            // This value picks the branch in ShowDialog and Print. Rtf sends Rtf and Font to the
            // form. Text sends Font, TabLength and a plain string.
            get { return m_TextStyle; }
            set { m_TextStyle = value; }
        }

        /// <summary>
        /// 印刷するテキストのタブ文字のスペース文字数を取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷するテキストのタブ文字のスペース文字数を取得または設定します。"),
        DefaultValue(DEFAULT_TAB_LENGTH)]
        public Int32 TabLength
        {
            get { return m_TabLength; }
            set
            {

                // Values from 2 to 16 inclusive are accepted. For example, 1 or 17 throws.
                if (value < 2 || value > 16)
                {
                    String message = String.Format(
                        "プロパティ\"TabLength\"に代入された値{0}が範囲外です。",
                        value);
                    // The exception is thrown before the assignment, so a rejected value leaves
                    // the previous tab length in place.
                    throw new ArgumentException(message);
                }
                m_TabLength = value;
            }
        }

        /// <summary>
        /// 印刷するページ番号のスタイルを取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷するページ番号のスタイルを取得または設定します。"),
        DefaultValue(DEFAULT_PAGE_NUMBER_PRINT_STYLE)]
        public TextPrintPreviewDialogPageNumberPrintStyle PageNumberPrintStyle
        {
            // This value is only stored here and forwarded to the form, which does the
            // positioning.
            get { return m_PageNumberPrintStyle; }
            set { m_PageNumberPrintStyle = value; }
        }

        /// <summary>
        /// 印刷するページ番号の書式を取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷するページ番号の書式を取得または設定します。"),
        DefaultValue("&p / &P")]
        public System.String PageNumberFormat
        {
            // The value is passed through unchanged. Its placeholders are read by the form, not
            // here.
            get { return m_PageNumberFormat; }
            set { m_PageNumberFormat = value; }
        }

        /// <summary>
        /// 印刷するページ番号の余白を取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷するページ番号の余白を取得または設定します。"),
        DefaultValue(DEFAULT_PAGE_NUMBER_PRINT_MARGIN)]
        public System.Single PageNumberPrintMargin
        {
            get { return m_PageNumberPrintMargin; }
            set { m_PageNumberPrintMargin = value; }
        }

        /// <summary>
        /// 印刷するヘッダーのテキストを取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷するヘッダーのテキストを取得または設定します。"),
        DefaultValue(DEFAULT_HEADER_TEXT)]
        public System.String HeaderText
        {
            get { return m_HeaderText; }
            set { m_HeaderText = value; }
        }

        /// <summary>
        /// 印刷するヘッダーの上の余白を取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷するヘッダーの上の余白を取得または設定します。"),
        DefaultValue(DEFAULT_HEADER_TOP_MARGIN)]
        public System.Single HeaderTopMargin
        {
            get { return m_HeaderTopMargin; }
            set { m_HeaderTopMargin = value; }
        }

        /// <summary>
        /// 印刷するヘッダーの左の余白を取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷するヘッダーの左の余白を取得または設定します。"),
        DefaultValue(DEFAULT_HEADER_LEFT_MARGIN)]
        public System.Single HeaderLeftMargin
        {
            get { return m_HeaderLeftMargin; }
            set { m_HeaderLeftMargin = value; }
        }

        /// <summary>
        /// 印刷するフッターのテキストを取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷するフッターのテキストを取得または設定します。"),
        DefaultValue(DEFAULT_FOOTER_TEXT)]
        public System.String FooterText
        {
            get { return m_FooterText; }
            set { m_FooterText = value; }
        }

        /// <summary>
        /// 印刷するフッターの下の余白を取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷するフッターの下の余白を取得または設定します。"),
        DefaultValue(DEFAULT_FOOTER_BOTTOM_MARGIN)]
        public System.Single FooterBottomMargin
        {
            get { return m_FooterBottomMargin; }
            set { m_FooterBottomMargin = value; }
        }

        /// <summary>
        /// 印刷するフッターの左の余白を取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷するフッターの左の余白を取得または設定します。"),
        DefaultValue(DEFAULT_FOOTER_LEFT_MARGIN)]
        public System.Single FooterLeftMargin
        {
            get { return m_FooterLeftMargin; }
            set { m_FooterLeftMargin = value; }
        }

        /// <summary>
        /// 用紙の種類を取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("用紙の種類を取得または設定します。"),
        DefaultValue(DEFAULT_PAPER_KIND)]
        public PaperKind PaperKind
        {
            // PaperKind, Landscape and Margins are forwarded to the form in this order by both
            // ShowDialog and Print.
            get { return m_PaperKind; }
            set { m_PaperKind = value; }
        }

        /// <summary>
        /// 印刷時に用紙を横向きにするか縦向きにするかを示す値を取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷時に用紙を横向きにするか縦向きにするかを示す値を取得または設定します。"),
        DefaultValue(false)]
        public System.Boolean Landscape
        {
            get { return m_Landscape; }
            set { m_Landscape = value; }
        }

        /// <summary>
        /// ページの余白を取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("ページの余白を取得または設定します。"),
        DefaultValue(typeof(Margins), "100, 100, 100, 100")]
        public Margins Margins
        {
            get { return m_Margins; }
            set { m_Margins = value; }
        }

        /// <summary>
        /// ツールバーのボタンのスタイルを取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("ツールバーのボタンのスタイルを取得または設定します。"),
        DefaultValue(DEFAULT_TOOL_BUTTON_STYLE)]
        public TextPrintPreviewDialogToolButtonStyle ToolButtonStyle
        {
            // Only ShowDialog forwards this value. Print does not pass it to the form.
            get { return m_ToolButtonStyle; }
            set { m_ToolButtonStyle = value; }
        }

        /// <summary>
        /// 印刷するドキュメントの名前を取得または設定する。
        /// </summary>
        [Category("Appearance"),
        Description("印刷するドキュメントの名前を取得または設定します。"),
        DefaultValue(DEFAULT_DOCUMENT_NAME)]
        public System.String DocumentName
        {
            get { return m_DocumentName; }
            set { m_DocumentName = value; }
        }
        #endregion

        #region published メソッド定義

        /// <summary>
        /// 印刷プレビューを含むダイアログを表示する。
        /// </summary>
        public void ShowDialog()
        {
            // A null owner makes the other overload call the parameterless Form.ShowDialog.
            ShowDialog(null);
        }


        /// <summary>
        /// 指定したIWin32Windowをオーナーとする印刷プレビューを含むダイアログを表示します。
        /// <param name="owner">モーダル ダイアログ ボックスを表示するメイン ウィンドウを表すIWin32Window</param>
        /// </summary>
        public void ShowDialog(IWin32Window owner)
        {
            //ダイアログクラスのインスタンスを生成します
            PrintPreviewForm form = new PrintPreviewForm();

            // 共通プロパティのセット
            form.SetTextStyle(this.m_TextStyle);
            // In Rtf mode, Text and TabLength are not forwarded at all.
            if (this.m_TextStyle == TextPrintPreviewDialogTextStyle.Rtf)
            {
                // リッチテキスト形式の場合

                form.SetRtf(this.m_Rtf);
                // The font is forwarded in both branches.
                form.SetFont(this.m_Font);
            }
            else
            {
                // プレーンテキスト形式の場合

                form.SetFont(this.m_Font);
                form.SetTabLength(this.m_TabLength);

                // This is the fallback when there is plain-text style but no plain text. For
                // example, if Text is "" and Rtf holds a formatted document, the RTF is loaded
                // into a RichTextBox and its Text, stripped of formatting, is printed. A non-empty
                // Text always wins over Rtf.
                if (this.m_Text.Length == 0
                    && 0 < this.m_Rtf.Length)
                {
                    // This control is only used to extract the text and is disposed right after.
                    RichTextBox rtb = new RichTextBox() { Rtf = this.m_Rtf };
                    // RichTextBox.Text returns the loaded content without RTF control words.
                    form.SetPlainText(rtb.Text);
                    rtb.Dispose();
                }
                else
                {
                    form.SetPlainText(this.m_Text);
                }
            }
            // Page settings are applied first, then the window size, page numbers, header, footer,
            // toolbar style and document name.
            form.SetPaperKind(this.m_PaperKind);
            form.SetLandscape(this.m_Landscape);
            form.SetMargins(this.m_Margins);

            // This sets the size of the preview window on screen. It has nothing to do with the
            // printed page.
            form.Size = this.m_Size;
            form.SetPageNumberPrintStyle(this.m_PageNumberPrintStyle);
            form.SetPageNumberFormat(this.m_PageNumberFormat);
            form.SetPageNumberPrintMargin(this.m_PageNumberPrintMargin);
            form.SetHeaderText(this.m_HeaderText);
            form.SetHeaderTopMargin(this.m_HeaderTopMargin);
            form.SetHeaderLeftMargin(this.m_HeaderLeftMargin);
            form.SetFooterText(this.m_FooterText);
            form.SetFooterBottomMargin(this.m_FooterBottomMargin);
            form.SetFooterLeftMargin(this.m_FooterLeftMargin);
            form.SetToolButtonStyle(this.m_ToolButtonStyle);
            form.SetDocumentName(this.m_DocumentName);

            // StartPosition only takes effect when it is set before the form is shown, which is
            // why it comes before ShowDialog.
            form.StartPosition = FormStartPosition.CenterScreen;
            // モーダルダイアログを表示します
            if (owner != null)
            {
                // This call blocks until the user closes the preview.
                form.ShowDialog(owner);
            }
            else
            {
                form.ShowDialog();
            }
            // A form closed after Form.ShowDialog is hidden, not disposed, so it is disposed here
            // to release its controls and handles.
            form.Dispose();
        }

        /// <summary>
        /// Document のプロパティで指定したプリンターを使用して印刷プレビュー ダイアログと印刷ダイアログを表示して、ドキュメントを印刷する。
        /// </summary>
        public void Print()
        {
            // This method builds the form exactly as ShowDialog does, but it calls the form's own
            // Print instead of showing the form modally. No owner or start position is set.
            PrintPreviewForm form = new PrintPreviewForm();

            // 共通プロパティのセット

            // テキスト形式によって印刷する文章の設定を変更する
            form.SetTextStyle(this.m_TextStyle);
            if (this.m_TextStyle == TextPrintPreviewDialogTextStyle.Rtf)
            {
                // リッチテキスト形式の場合

                form.SetRtf(this.m_Rtf);
                form.SetFont(this.m_Font);
            }
            else
            {
                // プレーンテキスト形式の場合

                form.SetFont(this.m_Font);
                form.SetTabLength(this.m_TabLength);
                // As in ShowDialog, RTF is converted to plain text when there is no plain text.
                if (this.m_Text.Length == 0 && 0 < this.m_Rtf.Length)
                {
                    RichTextBox rtb = new RichTextBox() { Rtf = this.m_Rtf };
                    form.SetPlainText(rtb.Text);
                    rtb.Dispose();
                }
                else
                {
                    form.SetPlainText(this.m_Text);
                }
            }


            form.SetPaperKind(this.m_PaperKind);
            form.SetLandscape(this.m_Landscape);
            form.SetMargins(this.m_Margins);

            form.Size = this.m_Size;
            form.SetPageNumberPrintStyle(this.m_PageNumberPrintStyle);
            form.SetPageNumberFormat(this.m_PageNumberFormat);
            form.SetPageNumberPrintMargin(this.m_PageNumberPrintMargin);
            form.SetHeaderText(this.m_HeaderText);
            form.SetHeaderTopMargin(this.m_HeaderTopMargin);
            form.SetHeaderLeftMargin(this.m_HeaderLeftMargin);
            form.SetFooterText(this.m_FooterText);
            form.SetFooterBottomMargin(this.m_FooterBottomMargin);
            form.SetFooterLeftMargin(this.m_FooterLeftMargin);
            form.SetDocumentName(this.m_DocumentName);

            // 印刷プレビュー＆印刷ダイアログを表示します
            form.Print();
            // The form is disposed once form.Print returns.
            form.Dispose();
        }

        #endregion

        #region メンバ

        /// <summary>
        /// This releases the container created in InitializeComponent, and only on an explicit
        /// dispose. The base Component cleanup runs in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The container created here is the one that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        System.ComponentModel.IContainer components;

        #endregion
    }
}
