using System.Collections.Generic;
using System.Drawing;

namespace FireFormInterfaces
{
    public class PrintParameters
    {
        public enum FormKindEnum
        {
            /// <summary>Each page holds copies of one recipient.</summary>
            FromEachRecipient,
            /// <summary>Each page holds consecutive recipients, one per slot.</summary>
            ConsecutiveRecipients
        }

        public enum PrintTypeEnum
        {
            /// <summary>The whole form, on blank paper.</summary>
            Online,
            /// <summary>Only the values, on paper that already carries the form.</summary>
            PrePrinted
        }

        public FormKindEnum FormKind { get; set; }

        /// <summary>
        /// Fields added to every page; in the consecutive kind only those whose names end in the
        /// slot number.
        /// </summary>
        public List<FieldData> DefaultData { get; set; } = new List<FieldData>();

        public bool IsDraft { get; set; }

        public PrintTypeEnum PrintType { get; set; }

        /// <summary>
        /// Moves the printed content, in points: X to the right, Y down.
        /// </summary>
        public PointF PrePrintedOffset { get; set; }

        /// <summary>
        /// Points added to the printed content's width and height.
        /// </summary>
        public SizeF PrePrintedSizeOffset { get; set; }
    }
}
