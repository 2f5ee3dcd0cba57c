/*
 * Kinds of document file container: general attachments or payslips.
 */
namespace GalbeRio.Common.Models.MyDocument
{
    public enum FileContainerType
    {
        FileAttachment = 1,
        Payslip = 2
    }
}
