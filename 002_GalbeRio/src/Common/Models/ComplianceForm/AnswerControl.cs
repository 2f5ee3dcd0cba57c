namespace GalbeRio.Common.Models.ComplianceForm
{
    /// <summary>
    /// 1 - DatePicker
    /// 2 - TimePicker
    /// 3 - SingleChoice
    /// 4 - MultipleChoice
    /// 5 - Photo Document
    /// 6 - Text
    /// 7 - LongText
    /// 8 - Number
    /// 9 - Signature
    /// 10 - Location
    /// 11 - Person_description
    /// </summary>
    public enum AnswerControl
    {
        /// <summary>
        /// Numbering starts at 1, so default(AnswerControl) is 0 and matches no control.
        /// </summary>
        DatePicker = 1,
        TimePicker = 2,
        SingleChoice = 3,
        MultipleChoice = 4,
        Photo_Documents = 5,
        Text = 6,
        LongText = 7,
        Number = 8,
        Signature = 9,
        Location = 10,
        Person_decription = 11
    }
    
    public enum ComplianceTemplateType
    {
        /// <summary>
        /// Site is 0, so an unset template type means Site.
        /// </summary>
        Site = 0,
        PatrolSite = 1,
    }
}
