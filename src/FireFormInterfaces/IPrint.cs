using System.Collections.Generic;
using System.IO;

namespace FireFormInterfaces
{
    /// <summary>
    /// A print class for one form template; the host finds it by its attributes.
    /// </summary>
    public interface IPrint
    {
        /// <summary>
        /// Returns the filled forms as one PDF, positioned at its start.
        /// </summary>
        Stream PrintToPDF(List<object> forms, PrintParameters parameters);

        /// <summary>
        /// Sends the filled forms to the default printer.
        /// </summary>
        void Print(List<object> forms, PrintParameters parameters);
    }
}
