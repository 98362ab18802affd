/*
 * Fills an embedded 2023 1095-C PDF template with form data, then either returns the PDF as an
 * in-memory stream or sends it to Render. PrintToPDF and Print share the same path: keep the
 * I_1095_C items, turn each into a FieldData list, group those lists into pages with
 * FillFormsData, and apply each page to a Generate built from the template. Field names containing
 * "#" get a slot number appended. With FORMS_PER_PAGE at 1, every recipient takes one page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using FireFormInterfaces;
using FireFormInterfaces.Forms2023;
using FireFormCode;
using System.Reflection;

namespace FireFormPDF.Forms2023
{
    /// <summary>
    /// These attributes tag the printer with form type 1095-C, year 2023 and a PDF file name; the
    /// template actually read is the manifest resource named by RESOURCE_NAME.
    /// </summary>
    [FormTypeAttribute("1095-C")]
    [FormYearAttribute(2023)]
    [PrintAttribute("1095CIRS-2023-FrVwng.pdf")]
    public class Print_1095CIRS_2023_FrVwng : IPrint
    {
        /// <summary>
        /// GetManifestResourceStream returns null if no resource with this name is embedded in the
        /// executing assembly.
        /// </summary>
        public const string RESOURCE_NAME = "c4d98bd2-122d-44a3-ad82-d0abfd3f3fa7";
        public const int FORMS_PER_PAGE = 1;

        /// <summary>
        /// Keeps only objects whose runtime type implements I_1095_C, in input order; a null
        /// element would make GetType throw.
        /// </summary>
        public List<I_1095_C> ExtractOperableItems(List<object> objects)
        {
            return objects
                .Where(q => typeof(I_1095_C).IsAssignableFrom(q.GetType()))
                .Select(q => (I_1095_C) q)
                .ToList();
        }
        
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var operables = ExtractOperableItems(forms);
            
            if (operables.Count == 0)
            {
                // Thrown before the template is opened, so an empty or entirely non-1095-C input
                // creates no PDF and no temp file.
                throw new Exception("No printable forms found");
            }
            
            var forms1095CData = new List<List<FieldData>>();
            foreach (var form in operables)
            {
                var form1095C = form as FireFormData.Forms2023._1095_C;
                forms1095CData.Add(form1095C.ToFieldData());
            }

            // The flag is true only for FormKind FromEachRecipient, which picks the branch of
            // FillFormsData that repeats one recipient across every slot of a page.
            var forms1095CDataWithLayout = FillFormsData(forms1095CData, FORMS_PER_PAGE,
                parameters.FormKind == PrintParameters.FormKindEnum.FromEachRecipient, 
                parameters.DefaultData);
            
            var assembly = Assembly.GetExecutingAssembly();
            var templateStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var pdf = new Generate(templateStream, parameters.IsDraft,
                parameters.PrintType == PrintParameters.PrintTypeEnum.Online);
            
            foreach (var layout in forms1095CDataWithLayout)
            {
                pdf.ApplyDataToPage(layout);
            }

            var tempFilename = Path.GetTempFileName();
            pdf.Save(tempFilename);
            
            // Reading temp file to create memory stream 
            var stream = new MemoryStream(File.ReadAllBytes(tempFilename));
            // The bytes were copied into memory in full, so the file can be deleted before
            // returning; rewinding lets the caller read from the first byte.
            stream.Position = 0;
            
            File.Delete(tempFilename); // cleanup
            return stream;
        }
        
        public void Print(List<object> forms, PrintParameters parameters)
        {
            // Print repeats the preparation in PrintToPDF, so a change to filtering or layout must
            // be made in both methods.
            var operables = ExtractOperableItems(forms);
            if (operables.Count == 0)
            {
                throw new Exception("No printable forms found");
            }
            
            var forms1095CData = new List<List<FieldData>>();
            foreach (var form in operables)
            {
                var form1095C = form as FireFormData.Forms2023._1095_C;
                forms1095CData.Add(form1095C.ToFieldData());
            }

            var forms1095CDataWithLayout = FillFormsData(forms1095CData, FORMS_PER_PAGE,
                parameters.FormKind == PrintParameters.FormKindEnum.FromEachRecipient, 
                parameters.DefaultData);
            var assembly = Assembly.GetExecutingAssembly();
            var templateStream = assembly.GetManifestResourceStream(RESOURCE_NAME);
            var pdf = new Generate(templateStream, parameters.IsDraft,
                parameters.PrintType == PrintParameters.PrintTypeEnum.Online);
            foreach (var layout in forms1095CDataWithLayout)
            {
                pdf.ApplyDataToPage(layout); 
            }

            var tempFiles = pdf.SaveToFiles();

            // The files from SaveToFiles go to Render with the PrePrintedOffset and
            // PrePrintedSizeOffset values from parameters.
            var render = new Render(tempFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }
        
        /// <summary>
        /// Returns one inner list per page. Names are changed only on the result of field.Clone(),
        /// not on the input field objects.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage,
            List<FieldData> defaultData)
        {
            List<List<FieldData>> result = new List<List<FieldData>>();
            // Each recipient gets its own page with numberOfFormsPerPage copies of its fields;
            // with 1, a field "A#" becomes "A#1" and all of defaultData is appended once.
            if (sameRecipientPerPage)
            {
                foreach (var onePersonData in data)
                {
                    List<FieldData> tempData = new List<FieldData>();
                    for (int formNo = 1; formNo <= numberOfFormsPerPage; formNo++)
                    {
                        foreach (var field in onePersonData)
                        {
                            var tempField = field.Clone();
                            if (tempField.Name.Contains("#"))
                            {
                                tempField.Name += formNo;
                            }

                            tempData.Add(tempField);
                        }

                        if (defaultData.Count > 0)
                        {
                            tempData.AddRange(defaultData);
                        }
                    }

                    result.Add(tempData);
                }
            }
            else
            {
                // Otherwise recipients fill slots in turn and a page closes when formNo reaches
                // the limit; with 1, three recipients give three pages, each with "#" fields
                // suffixed "1".
                int formNo = 1;
                var tempData = new List<FieldData>();
                foreach (var onePersonData in data)
                {
                    foreach (var field in onePersonData)
                    {
                        var tempField = field.Clone();
                        if (tempField.Name.Contains("#"))
                        {
                            tempField.Name += formNo;
                        }

                        tempData.Add(tempField);
                    }

                    if (defaultData.Count > 0)
                    {
                        // Only default fields whose names end in the current slot number are
                        // added, e.g. slot 1 takes "X1" but not "X2".
                        tempData.AddRange(defaultData.Where(q => q.Name.EndsWith(formNo.ToString())));
                    }

                    if (formNo >= numberOfFormsPerPage)
                    {
                        result.Add(tempData);
                        // Set to 0 because the increment below brings it back to 1 for the next
                        // recipient.
                        formNo = 0;
                        tempData = new List<FieldData>();
                    }

                    formNo++;
                }

                // Keeps a partly filled last page; with one form per page tempData is always empty
                // here.
                if (tempData.Count > 0)
                {
                    result.Add(tempData);
                }
            }

            return result;
        }
    }
}
