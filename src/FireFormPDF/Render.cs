using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace FireFormPDF
{
    /// <summary>
    /// Prints PDF files on the default printer through the system's print command (lp), the
    /// content moved and scaled to fit pre-printed paper.
    /// </summary>
    public class Render
    {
        private readonly List<string> _files;
        private readonly PointF _offset;
        private readonly SizeF _sizeOffset;

        /// <summary>
        /// offset moves the content in points, X to the right and Y down; sizeOffset adds points
        /// to its width and height.
        /// </summary>
        public Render(List<string> files, PointF offset, SizeF sizeOffset)
        {
            _files = files;
            _offset = offset;
            _sizeOffset = sizeOffset;
        }

        /// <summary>
        /// Prints each file, waiting for lp, then deletes it; fails with lp's message.
        /// </summary>
        public void PrintPdf()
        {
            foreach (var file in _files)
            {
                var placed = Path.GetTempFileName();
                Place(file, placed);
                Lp(placed);
                File.Delete(placed);
                File.Delete(file);
            }
        }

        /// <summary>
        /// Draws each page of input on a page of the same size, scaled and moved by the offsets.
        /// </summary>
        private void Place(string input, string output)
        {
            var reader = new PdfReader(input);
            var document = new Document(reader.GetPageSize(1));
            using (var stream = new FileStream(output, FileMode.Create))
            {
                var writer = PdfWriter.GetInstance(document, stream);
                document.Open();
                for (int pageNo = 1; pageNo <= reader.NumberOfPages; pageNo++)
                {
                    var size = reader.GetPageSize(pageNo);
                    document.SetPageSize(size);
                    document.NewPage();
                    var scaleX = (size.Width + _sizeOffset.Width) / size.Width;
                    var scaleY = (size.Height + _sizeOffset.Height) / size.Height;
                    // PDF's Y axis points up: the top edge stays in place, then the offset moves
                    // the content down.
                    writer.DirectContent.AddTemplate(writer.GetImportedPage(reader, pageNo),
                        scaleX, 0, 0, scaleY, _offset.X, size.Height * (1 - scaleY) - _offset.Y);
                }

                document.Close();
            }

            reader.Close();
        }

        private static void Lp(string file)
        {
            var startInfo = new ProcessStartInfo("lp") { RedirectStandardError = true };
            startInfo.ArgumentList.Add(file);
            using (var process = Process.Start(startInfo))
            {
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new Exception("lp failed: " + error.Trim());
                }
            }
        }
    }
}
