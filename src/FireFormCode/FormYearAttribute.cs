using System;

namespace FireFormCode
{
    /// <summary>
    /// The tax year of the form that a print class prints.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FormYearAttribute : Attribute
    {
        public int FormYear { get; }

        public FormYearAttribute(int formYear)
        {
            FormYear = formYear;
        }
    }
}
