using System;

namespace FireFormCode
{
    /// <summary>
    /// The form type that a print class prints, e.g. "1095-C".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FormTypeAttribute : Attribute
    {
        public string FormType { get; }

        public FormTypeAttribute(string formType)
        {
            FormType = formType;
        }
    }
}
