using System;

namespace FireFormCode
{
    /// <summary>
    /// The file name of the template that a print class fills.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PrintAttribute : Attribute
    {
        public string TemplateName { get; }

        public PrintAttribute(string templateName)
        {
            TemplateName = templateName;
        }
    }
}
