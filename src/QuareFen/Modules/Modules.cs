namespace QuareFen.Modules
{
    /// <summary>
    /// The suite's applications; each name is also its executable's name.
    /// </summary>
    public enum Modules
    {
        Documents,
        Sheets,
        Slides,
        Pdf
    }
}
