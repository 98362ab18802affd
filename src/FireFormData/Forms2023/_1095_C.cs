using System.Collections.Generic;
using System.Linq;
using FireFormInterfaces;
using FireFormInterfaces.Forms2023;

namespace FireFormData.Forms2023
{
    /// <summary>
    /// The boxes of the 2023 Form 1095-C. A month's line holds 13 values: All 12 Months, then
    /// January to December.
    /// </summary>
    public class _1095_C : I_1095_C
    {
        /// <summary>
        /// Key order matches the 13-value arrays: index 0 is All 12 Months, 1 is January, 12 is
        /// December. AddMonths walks this array, so a value array shorter than 13 throws
        /// IndexOutOfRangeException and extra values are ignored.
        /// </summary>
        private static readonly string[] MONTHS =
            { "All", "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

        /// <summary>
        /// The line of the first covered individual; lines 18-23 are on the front page, 24-35 on
        /// the continuation page.
        /// </summary>
        private const int FIRST_COVERED_LINE = 18;

        // Part I, employee
        public string EmployeeName { get; set; }
        public string EmployeeSSN { get; set; }
        public string EmployeeStreetAddress { get; set; }
        public string EmployeeCity { get; set; }
        public string EmployeeState { get; set; }
        public string EmployeeCountryAndZIP { get; set; }

        // Part I, employer
        public string EmployerName { get; set; }
        public string EmployerEIN { get; set; }
        public string EmployerStreetAddress { get; set; }
        public string EmployerContactTelephone { get; set; }
        public string EmployerCity { get; set; }
        public string EmployerState { get; set; }
        public string EmployerCountryAndZIP { get; set; }

        // Part II
        public string PlanStartMonth { get; set; }
        public string EmployeeAge { get; set; }
        /// <summary>
        /// These defaults hold 13 empty slots; deserialized input replaces them, so an array from
        /// JSON must also have at least 13 entries.
        /// </summary>
        public string[] Line14 { get; set; } = new string[13];
        public string[] Line15 { get; set; } = new string[13];
        public string[] Line16 { get; set; } = new string[13];
        public string[] Line17 { get; set; } = new string[13];

        // Part III
        public List<CoveredIndividual> CoveredIndividuals { get; set; } = new List<CoveredIndividual>();

        public class CoveredIndividual
        {
            public string Name { get; set; }
            public string SSN { get; set; }
            /// <summary>Only where there is no SSN or other TIN.</summary>
            public string DateOfBirth { get; set; }
            public bool CoveredAll12Months { get; set; }
            /// <summary>January to December.</summary>
            public bool[] CoveredMonths { get; set; } = new bool[12];
        }

        /// <summary>
        /// One field per box, each name ending in "#" so that the print class can append the slot
        /// number.
        /// </summary>
        public List<FieldData> ToFieldData()
        {
            var result = new List<FieldData>
            {
                Field("EmployeeName", EmployeeName),
                Field("EmployeeSSN", EmployeeSSN),
                Field("EmployeeStreetAddress", EmployeeStreetAddress),
                Field("EmployeeCity", EmployeeCity),
                Field("EmployeeState", EmployeeState),
                Field("EmployeeCountryAndZIP", EmployeeCountryAndZIP),
                Field("EmployerName", EmployerName),
                Field("EmployerEIN", EmployerEIN),
                Field("EmployerStreetAddress", EmployerStreetAddress),
                Field("EmployerContactTelephone", EmployerContactTelephone),
                Field("EmployerCity", EmployerCity),
                Field("EmployerState", EmployerState),
                Field("EmployerCountryAndZIP", EmployerCountryAndZIP),
                Field("PlanStartMonth", PlanStartMonth),
                Field("EmployeeAge", EmployeeAge)
            };
            AddMonths(result, "Line14_", Line14);
            AddMonths(result, "Line15_", Line15);
            AddMonths(result, "Line16_", Line16);
            AddMonths(result, "Line17_", Line17);

            // Nothing caps the count: a nineteenth individual gets Line36_ names, beyond the lines
            // listed for the template.
            for (int i = 0; i < CoveredIndividuals.Count; i++)
            {
                var person = CoveredIndividuals[i];
                var line = "Line" + (FIRST_COVERED_LINE + i) + "_";
                result.Add(Field(line + "Name", person.Name));
                result.Add(Field(line + "SSN", person.SSN));
                result.Add(Field(line + "DOB", person.DateOfBirth));
                // Prepends the All 12 Months flag to the monthly flags so the sequence has the
                // same 13-slot layout as MONTHS; true becomes "X" and false an empty string. A
                // person covered all year with no single months marked gives "X" for Line18_All
                // and "" for Line18_Jan to Line18_Dec. Fewer than 12 CoveredMonths entries throws
                // in AddMonths.
                var covered = new[] { person.CoveredAll12Months }.Concat(person.CoveredMonths);
                AddMonths(result, line, covered.Select(q => q ? "X" : "").ToArray());
            }

            return result;
        }

        private static void AddMonths(List<FieldData> result, string line, string[] values)
        {
            for (int month = 0; month < MONTHS.Length; month++)
            {
                result.Add(Field(line + MONTHS[month], values[month]));
            }
        }

        private static FieldData Field(string name, string value)
        {
            // Only the name changes; a null value is passed through as null.
            return new FieldData { Name = name + "#", Value = value };
        }
    }
}
