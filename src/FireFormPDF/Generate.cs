using System.Collections.Generic;
using System.IO;
using FireFormInterfaces;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace FireFormPDF
{
    /// <summary>
    /// Fills copies of a one-page PDF template: each ApplyDataToPage adds one page.
    /// </summary>
    public class Generate
    {
        private readonly byte[] _template;
        private readonly bool _isDraft;
        private readonly bool _isOnline;
        /// <summary>
        /// Each page is kept as a PDF of its own.
        /// </summary>
        private readonly List<byte[]> _pages = new List<byte[]>();

        /// <summary>
        /// isOnline keeps the template's printed form; without it only the values print, for
        /// pre-printed paper. isDraft stamps DRAFT across each page.
        /// </summary>
        public Generate(Stream template, bool isDraft, bool isOnline)
        {
            var buffer = new MemoryStream();
            template.CopyTo(buffer);
            _template = buffer.ToArray();
            _isDraft = isDraft;
            _isOnline = isOnline;
        }

        /// <summary>
        /// Adds a page with each named field set and the form flattened; a name that the template
        /// lacks is skipped.
        /// </summary>
        public void ApplyDataToPage(List<FieldData> fields)
        {
            var reader = new PdfReader(_template);
            if (!_isOnline)
            {
                // Drops the printed form; the flattened fields alone go onto the blank page.
                reader.SetPageContent(1, new byte[0]);
            }

            var output = new MemoryStream();
            var stamper = new PdfStamper(reader, output);
            foreach (var field in fields)
            {
                stamper.AcroFields.SetField(field.Name, field.Value ?? "");
            }

            stamper.FormFlattening = true;
            if (_isDraft)
            {
                var size = reader.GetPageSize(1);
                var content = stamper.GetOverContent(1);
                content.BeginText();
                content.SetFontAndSize(BaseFont.CreateFont(BaseFont.HELVETICA_BOLD, BaseFont.WINANSI, false), 120);
                content.SetGrayFill(0.75f);
                content.ShowTextAligned(Element.ALIGN_CENTER, "DRAFT", size.Width / 2, size.Height / 2 - 40, 30);
                content.EndText();
            }

            stamper.Close();
            reader.Close();
            _pages.Add(output.ToArray());
        }

        /// <summary>
        /// Writes all the pages, in order, as one PDF.
        /// </summary>
        public void Save(string path)
        {
            var document = new Document();
            using (var file = new FileStream(path, FileMode.Create))
            {
                var copy = new PdfCopy(document, file);
                document.Open();
                foreach (var page in _pages)
                {
                    var reader = new PdfReader(page);
                    // The flattened page keeps an empty AcroForm, which PdfCopy would point the
                    // catalog at without copying it.
                    reader.Catalog.Remove(PdfName.Acroform);
                    copy.AddPage(copy.GetImportedPage(reader, 1));
                }

                document.Close();
            }
        }

        /// <summary>
        /// Writes each page to a temporary PDF of its own and returns their paths.
        /// </summary>
        public List<string> SaveToFiles()
        {
            var result = new List<string>();
            foreach (var page in _pages)
            {
                var tempFilename = Path.GetTempFileName();
                File.WriteAllBytes(tempFilename, page);
                result.Add(tempFilename);
            }

            return result;
        }
    }
}
