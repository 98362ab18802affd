/*
 * xUnit tests that drive the host and the print class against the sample forms.json under example
 * and the templates named in InlineData, then read the PDFs back as text with PdfPig. They check
 * one page per recipient on each template, the exit code for an unknown template, that both form
 * kinds put one recipient and the default data on each page, that non-1095-C items are dropped,
 * draft stamping, pre-printed output without the form's own text, and printing through an lp on
 * PATH that writes into LP_SPOOL.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Example;
using FireFormInterfaces;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Core;
using Xunit;

namespace Tests
{
    public class PrintTests
    {
        /// <summary>
        /// Climbs four directories from the test build output to the directory holding example and
        /// stubs.
        /// </summary>
        private static readonly string ROOT = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        private static readonly string FORMS = Path.Combine(ROOT, "example", "forms.json");
        private const string FRONT = "1095CIRS-2023-FrVwng.pdf";

        private static List<string> PageTexts(Stream pdf)
        {
            using (var document = PdfDocument.Open(pdf))
            {
                return document.GetPages().Select(q => q.Text).ToList();
            }
        }

        /// <summary>
        /// Calls the print class directly, bypassing Main, so a test can change Parameters after
        /// ReadInput; a template with no matching class would surface here as a
        /// NullReferenceException.
        /// </summary>
        private static List<string> PrintToPDF(Program.Input input, string template = FRONT)
        {
            var forms = input.Forms.Cast<object>().ToList();
            return PageTexts(Program.FindPrint("1095-C", 2023, template).PrintToPDF(forms, input.Parameters));
        }

        [Theory]
        [InlineData("1095CIRS-2023-FrVwng.pdf", "Dan Sample", "Eve Sample")]
        [InlineData("1095CIRS-2023-OUTPUT-Lndscp.pdf", "Dan Sample", "Eve Sample")]
        [InlineData("1095CIRS-2023-OUTPUT-Lndscp-Prt3.pdf", "2023-03-14", "Dan Sample")]
        [InlineData("1095CIRS-2023-Lndscp-Backer.pdf", "Instructions", "Jane")]
        public void HostPrintsOnePagePerRecipientOnEachTemplate(string template, string onFirstPage, string notOnFirstPage)
        {
            var output = Path.GetTempFileName();
            // Passing an output path makes Main write a PDF instead of printing; 0 means the
            // template matched and the file was written.
            Assert.Equal(0, Program.Main(new[] { FORMS, template, output }));

            var pages = PageTexts(new MemoryStream(File.ReadAllBytes(output)));
            File.Delete(output);
            Assert.Equal(2, pages.Count);
            Assert.Contains(onFirstPage, pages[0]);
            Assert.DoesNotContain(notOnFirstPage, pages[0]);
            Assert.DoesNotContain("DRAFT", pages[0]);
            // The backer template skips the name and SSN checks; its InlineData expects
            // "Instructions" on the first page instead.
            if (template != "1095CIRS-2023-Lndscp-Backer.pdf")
            {
                Assert.Contains("Jane Q Sample", pages[0]);
                Assert.Contains("000-00-0011", pages[1]);
            }
        }

        [Fact]
        public void HostRefusesAnUnknownTemplate()
        {
            Assert.Equal(1, Program.Main(new[] { FORMS, "1095CIRS-2022-FrVwng.pdf", "unknown.pdf" }));
        }

        [Theory]
        [InlineData(PrintParameters.FormKindEnum.FromEachRecipient)]
        [InlineData(PrintParameters.FormKindEnum.ConsecutiveRecipients)]
        public void EachFormKindPutsOneRecipientAndTheDefaultDataOnEachPage(PrintParameters.FormKindEnum kind)
        {
            var input = Program.ReadInput(FORMS);
            input.Parameters.FormKind = kind;
            // The name ends in slot number 1, which in the consecutive kind is the only suffix
            // DefaultData keeps for slot 1. Both pages are then expected to show this number and
            // neither to show 555-010-0100.
            input.Parameters.DefaultData.Add(new FieldData { Name = "EmployerContactTelephone#1", Value = "555-999-0000" });

            var pages = PrintToPDF(input);

            Assert.Equal(2, pages.Count);
            Assert.Contains("Jane Q Sample", pages[0]);
            Assert.Contains("Robert T Example", pages[1]);
            Assert.All(pages, q => Assert.Contains("555-999-0000", q));
            Assert.All(pages, q => Assert.DoesNotContain("555-010-0100", q));
        }

        [Fact]
        public void OnlyThe1095CItemsPrint()
        {
            var input = Program.ReadInput(FORMS);
            var print = Program.FindPrint("1095-C", 2023, FRONT);

            // A list with no 1095-C item, here a bare string, is expected to throw with this
            // message, and an empty list makes Print throw too; a mixed list prints only the
            // 1095-C item, giving one page.
            var none = Assert.Throws<Exception>(() => print.PrintToPDF(new List<object> { "W-2" }, input.Parameters));
            Assert.Equal("No printable forms found", none.Message);
            Assert.Throws<Exception>(() => print.Print(new List<object>(), input.Parameters));

            var pages = PageTexts(print.PrintToPDF(new List<object> { "W-2", input.Forms[1] }, input.Parameters));
            Assert.Single(pages);
            Assert.Contains("Robert T Example", pages[0]);
        }

        [Fact]
        public void DraftMarksEveryPage()
        {
            var input = Program.ReadInput(FORMS);
            input.Parameters.IsDraft = true;

            Assert.All(PrintToPDF(input), q => Assert.Contains("DRAFT", q));
        }

        [Fact]
        public void PrePrintedPrintsOnlyTheValues()
        {
            var input = Program.ReadInput(FORMS);
            input.Parameters.PrintType = PrintParameters.PrintTypeEnum.PrePrinted;

            var page = PrintToPDF(input)[0];

            Assert.Contains("Jane Q Sample", page);
            // Pre-printed output must keep the filled values but drop the form's printed labels
            // and title.
            Assert.DoesNotContain("Name of employee", page);
            Assert.DoesNotContain("Form 1095-C", page);
        }

        [Fact]
        public void PrintSpoolsEachPageMovedAndScaledByTheOffsets()
        {
            var input = Program.ReadInput(FORMS);
            var forms = input.Forms.Cast<object>().ToList();
            var print = Program.FindPrint("1095-C", 2023, FRONT);
            // Baseline start of the first recipient's name on the unplaced PDF, the reference
            // point for the placement math below.
            var onScreen = Position(print.PrintToPDF(forms, input.Parameters), "Jane Q Sample");
            var spool = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Puts the stubs directory first on a ":"-separated PATH so Render's lp call resolves
            // there; the assertions expect that lp to leave one file per job in LP_SPOOL and to
            // fail when it is unset. These variables are process-wide and stay set after the test.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(ROOT, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("LP_SPOOL", spool);
            input.Parameters.PrePrintedOffset = new PointF(36, 18);
            // A tenth of the 792 x 612 page.
            input.Parameters.PrePrintedSizeOffset = new SizeF(79.2f, 61.2f);

            print.Print(forms, input.Parameters);

            var spooled = Directory.GetFiles(spool);
            Assert.Equal(2, spooled.Length);
            // Two files are spooled, one per recipient page; only the page holding the first name
            // yields a position.
            var printed = spooled.Select(q => Position(File.OpenRead(q), "Jane Q Sample")).Single(q => q != null).Value;
            // Place scales X by (792 + 79.2) / 792 = 1.1 and translates by 36, so x becomes 36 +
            // 1.1x. For Y, scaleY = (612 + 61.2) / 612 = 1.1 and the translation is 612 × (1 −
            // 1.1) − 18 = −61.2 − 18, so y becomes 1.1y − 61.2 − 18.
            Assert.Equal(36 + onScreen.Value.X * 1.1, printed.X, 0.1);
            Assert.Equal(onScreen.Value.Y * 1.1 - 61.2 - 18, printed.Y, 0.1);

            Environment.SetEnvironmentVariable("LP_SPOOL", null);
            // With LP_SPOOL cleared, the message is expected to reach the caller through Render's
            // exception, which carries lp's standard error.
            var failed = Assert.Throws<Exception>(() => print.Print(forms, input.Parameters));
            Assert.Contains("LP_SPOOL is not set", failed.Message);
        }

        /// <summary>
        /// Where text starts on the first page that holds it, or null.
        /// </summary>
        private static PdfPoint? Position(Stream pdf, string text)
        {
            using (var document = PdfDocument.Open(pdf))
            {
                var page = document.GetPages().FirstOrDefault(q => q.Text.Contains(text));
                // Uses the index of the text in page.Text as the index of its first letter in
                // Letters, and returns that letter's baseline start.
                return page?.Letters[page.Text.IndexOf(text, StringComparison.Ordinal)].StartBaseLine;
            }
        }
    }
}
