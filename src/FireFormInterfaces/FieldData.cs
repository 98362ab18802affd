namespace FireFormInterfaces
{
    /// <summary>
    /// The value of one named field of a template.
    /// </summary>
    public class FieldData
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public FieldData Clone()
        {
            return (FieldData) MemberwiseClone();
        }
    }
}
