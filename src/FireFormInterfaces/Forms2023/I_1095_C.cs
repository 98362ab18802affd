namespace FireFormInterfaces.Forms2023
{
    /// <summary>
    /// Marks the data of a 2023 Form 1095-C; the print classes keep only items implementing it.
    /// </summary>
    public interface I_1095_C
    {
    }
}
