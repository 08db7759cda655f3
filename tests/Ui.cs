using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the component's modal dialogs as a user would, and reads what the PDF printer wrote.
/// </summary>
internal static class Ui
{
    /// <summary>
    /// Runs show while a WinForms timer hands the topmost visible form to each step in turn; a step
    /// returns false to be tried again on the next tick. The steps must close every dialog.
    /// </summary>
    internal static void Drive(Action show, params Func<Form, bool>[] steps)
    {
        ExceptionDispatchInfo error = null;
        Int32 next = 0;
        Int32 ticks = 0;
        using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
        {
            timer.Tick += (s, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (top == null)
                {
                    return;
                }
                try
                {
                    if (next == steps.Length || 300 < ++ticks)
                    {
                        throw new InvalidOperationException("still open after step " + next + ": " + top.Text);
                    }
                    if (steps[next](top))
                    {
                        next++;
                    }
                }
                catch (Exception ex)
                {
                    error = error ?? ExceptionDispatchInfo.Capture(ex);
                    top.Close();
                }
            };
            timer.Start();
            show();
        }
        error?.Throw();
        Assert.Equal(steps.Length, next);
    }

    internal static T Find<T>(Control root, Func<T, Boolean> match = null) where T : Control
    {
        foreach (Control c in root.Controls)
        {
            T found = c as T;
            if (found != null && (match == null || match(found)))
            {
                return found;
            }
            found = Find(c, match);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    internal static T Item<T>(Form form, String text = null) where T : ToolStripItem
    {
        return Find<ToolStrip>(form).Items.OfType<T>().First(i => text == null || i.Text == text);
    }

    /// <summary>
    /// The "/ N" page count of the tool strip, empty until the preview is made.
    /// </summary>
    internal static String PageCount(Form form)
    {
        return Item<ToolStripLabel>(form).Text ?? "";
    }

    internal static Button Button(Form form, String text)
    {
        return Find<Button>(form, b => b.Text == text);
    }

    /// <summary>
    /// The click of the shown text button, or else of the tool strip button, with that text.
    /// </summary>
    private static Action Clicker(Form form, String text)
    {
        Button button = Button(form, text);
        return button.Visible ? (Action)button.PerformClick : Item<ToolStripButton>(form, text).PerformClick;
    }

    internal static Boolean Click(Form form, String text)
    {
        Clicker(form, text)();
        return true;
    }

    /// <summary>
    /// Clicks later, from the message loop, so that a dialog the click opens does not block the step.
    /// </summary>
    internal static Boolean ClickLater(Form form, String text)
    {
        form.BeginInvoke(Clicker(form, text));
        return true;
    }

    /// <summary>
    /// Presses the OK (accept) or Cancel button of a common dialog once it is the topmost form.
    /// </summary>
    internal static Boolean Answer(Form dialog, Boolean ok)
    {
        IButtonControl button = ok ? dialog.AcceptButton : dialog.CancelButton;
        if (button == null)
        {
            return false;
        }
        button.PerformClick();
        return true;
    }

    /// <summary>
    /// Types text into a box and leaves it, raising Validated as leaving the box does.
    /// </summary>
    internal static void Type(Control box, String text)
    {
        box.Text = text;
        Raise(box, "OnValidated", EventArgs.Empty);
    }

    internal static void Raise(Control control, String method, EventArgs e)
    {
        typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new Object[] { e });
    }

    internal static readonly String PdfFolder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");

    /// <summary>
    /// Runs print with the PDF folder emptied first, and returns the PDF that the printer wrote.
    /// </summary>
    internal static String PrintedPdf(Action print)
    {
        if (Directory.Exists(PdfFolder))
        {
            Array.ForEach(Directory.GetFiles(PdfFolder), File.Delete);
        }
        print();
        for (Int32 i = 0; i < 100; i++)
        {
            Thread.Sleep(300);
            String pdf = Directory.Exists(PdfFolder) ? Directory.GetFiles(PdfFolder, "*.pdf").FirstOrDefault() : null;
            if (pdf != null && Run("pdftotext", "-q \"" + pdf + "\" -").Length != 0)
            {
                return pdf;
            }
        }
        throw new TimeoutException("the printer wrote no PDF");
    }

    /// <summary>
    /// The text of each page of a PDF.
    /// </summary>
    internal static String[] Pages(String pdf)
    {
        String[] pages = Run("pdftotext", "-q -layout \"" + pdf + "\" -").Split('\f');
        return pages.Take(pages.Length - 1).ToArray();
    }

    /// <summary>
    /// The words of a PDF with their page (from 1) and their box in points from the page's top left.
    /// </summary>
    internal static List<Tuple<Int32, String, RectangleF>> Words(String pdf)
    {
        List<Tuple<Int32, String, RectangleF>> words = new List<Tuple<Int32, String, RectangleF>>();
        Int32 page = 0;
        foreach (Match m in Regex.Matches(Run("pdftotext", "-q -bbox \"" + pdf + "\" -"),
            "<page |<word xMin=\"([\\d.]+)\" yMin=\"([\\d.]+)\" xMax=\"([\\d.]+)\" yMax=\"([\\d.]+)\">([^<]*)<"))
        {
            if (m.Value == "<page ")
            {
                page++;
                continue;
            }
            Single[] v = Enumerable.Range(1, 4).Select(i => Single.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
            words.Add(Tuple.Create(page, m.Groups[5].Value, RectangleF.FromLTRB(v[0], v[1], v[2], v[3])));
        }
        return words;
    }

    internal static String Run(String program, String arguments)
    {
        ProcessStartInfo start = new ProcessStartInfo(program, arguments)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true
        };
        using (Process process = Process.Start(start))
        {
            String output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return process.ExitCode == 0 ? output : "";
        }
    }
}
