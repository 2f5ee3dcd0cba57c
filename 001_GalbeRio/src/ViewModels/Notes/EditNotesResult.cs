namespace GalbeRio.ViewModels.Notes
{
    /// <summary>
    /// The shift notes as the notes page hands them back: every field, changed or not.
    /// </summary>
    public class EditNotesResult
    {
        public string Note { get; set; }
        public string SiteNote { get; set; }
        public string LongNote { get; set; }
        public string InternalNote { get; set; }
        public string CustomerNote { get; set; }
        public string InvoiceNote { get; set; }
        public string PONumber { get; set; }
        public bool CanViewNote { get; set; }
    }
}
