/*
 * Builds a fixed document of monospaced text pages and sends it straight to a named local print
 * queue, with no dialog. Page size comes from the ticket, or 816 by 1056 units when the ticket
 * names none. Each page holds the header, a blank line and as many text lines as fit between the
 * margins.
 */
namespace NationalInstruments.CVI.SourceEditor
{
    using System;
    using System.IO;
    using System.Printing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    /// <summary>Printing with no dialog. WPF: compiled, not run under Mono.</summary>
    internal sealed partial class Editor
    {
        private const double PageMargin = 48;
        private const double PrintLineHeight = 16;

        /// <summary>
        /// Prints the text, the header atop each page, to the named printer, with settings as the
        /// print ticket (empty: the printer's own); true once sent.
        /// </summary>
        internal bool PrintSilently(string printerName, string documentName, byte[] settings, string header)
        {
            PrintQueue queue = new LocalPrintServer().GetPrintQueue(printerName);
            PrintTicket ticket = settings.Length > 0 ? new PrintTicket(new MemoryStream(settings)) : queue.DefaultPrintTicket;
            queue.CurrentJobSettings.Description = documentName;
            double width = ticket.PageMediaSize?.Width ?? 816;
            double height = ticket.PageMediaSize?.Height ?? 1056;
            // The 2 lines subtracted are the header and the blank line after it. For example, a
            // height of 1056 gives (1056 − 96) / 16 = 60, less 2 = 58 lines; Math.Max keeps at
            // least one line on a very small page.
            int linesPerPage = Math.Max(1, (int) ((height - 2 * PageMargin) / PrintLineHeight) - 2);
            FixedDocument document = new FixedDocument();
            for (int first = 0; first < GetNumLines(); first += linesPerPage)
            {
                FixedPage page = new FixedPage { Width = width, Height = height };
                page.Children.Add(new TextBlock
                {
                    Text = header + "\r\n\r\n" + GetLinesText(first, Math.Min(linesPerPage, GetNumLines() - first)),
                    FontFamily = new FontFamily("Courier New"),
                    LineHeight = PrintLineHeight,
                    Margin = new Thickness(PageMargin),
                });
                document.Pages.Add(new PageContent { Child = page });
            }
            // Any failure surfaces as an exception, so the method returns true whenever Write
            // completes.
            PrintQueue.CreateXpsDocumentWriter(queue).Write(document, ticket);
            return true;
        }
    }
}
