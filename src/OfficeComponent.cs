namespace WaDebugTool
{
    /// <summary>
    /// The Office applications whose version OfficeInfo looks up.
    /// </summary>
    public enum OfficeComponent
    {
        Word,
        Excel,
        PowerPoint,
        Outlook,
    }
}
