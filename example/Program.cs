/*
 * Command-line host that reads one JSON file of 2023 Form 1095-C data and print parameters, finds
 * by reflection the IPrint class whose attributes match the template named on the command line,
 * and then either writes the filled forms to a PDF file or sends them to the printer. Main returns
 * 2 for too few arguments, 1 when no class matches, and 0 after output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using FireFormCode;
using FireFormData.Forms2023;
using FireFormInterfaces;

namespace Example
{
    /// <summary>
    /// The host's part: picks the print class by its attributes and calls it.
    /// Usage: example INPUT.json TEMPLATE [OUT.pdf]
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Shape of the JSON input; both properties start non-null, so a file that omits either
        /// still gives default parameters or an empty form list.
        /// </summary>
        public class Input
        {
            public PrintParameters Parameters { get; set; } = new PrintParameters();
            public List<_1095_C> Forms { get; set; } = new List<_1095_C>();
        }

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: example INPUT.json TEMPLATE [OUT.pdf]");
                return 2;
            }

            // Form type and year are fixed here; only the template name comes from the command
            // line.
            var print = FindPrint("1095-C", 2023, args[1]);
            if (print == null)
            {
                Console.Error.WriteLine($"Unknown template: {args[1]}");
                return 1;
            }

            var input = ReadInput(args[0]);
            // IPrint takes a List<object>, so the typed list is widened before the call.
            var forms = input.Forms.Cast<object>().ToList();
            if (args.Length > 2)
            {
                // A third argument selects PDF output; the returned stream is disposed together
                // with the file once copied.
                using (var pdf = print.PrintToPDF(forms, input.Parameters))
                using (var file = File.Create(args[2]))
                {
                    pdf.CopyTo(file);
                }
            }
            else
            {
                print.Print(forms, input.Parameters);
            }

            return 0;
        }

        /// <summary>
        /// Reads {"Parameters": {...}, "Forms": [...]}, enums by name.
        /// </summary>
        public static Input ReadInput(string path)
        {
            var options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
            return JsonSerializer.Deserialize<Input>(File.ReadAllText(path), options);
        }

        /// <summary>
        /// The IPrint class of the print assembly whose attributes name this form type, year and
        /// template, or null.
        /// </summary>
        public static IPrint FindPrint(string formType, int formYear, string template)
        {
            // Scans every type in the assembly that declares PrintAttribute; a type matches only
            // if it implements IPrint and carries all three attributes with equal values, since a
            // missing attribute yields null and fails its comparison. If several types share the
            // same triple, the first one found wins.
            var type = typeof(PrintAttribute).Assembly.GetTypes().FirstOrDefault(q =>
                typeof(IPrint).IsAssignableFrom(q) &&
                q.GetCustomAttribute<FormTypeAttribute>()?.FormType == formType &&
                q.GetCustomAttribute<FormYearAttribute>()?.FormYear == formYear &&
                q.GetCustomAttribute<PrintAttribute>()?.TemplateName == template);
            // Activator.CreateInstance needs a public parameterless constructor on the matched
            // type.
            return type == null ? null : (IPrint) Activator.CreateInstance(type);
        }
    }
}
