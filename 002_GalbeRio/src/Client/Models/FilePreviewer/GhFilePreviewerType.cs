/*
 * Selects whether the previewer shows a policy document or a patrol site document.
 */
namespace GalbeRio.Client.Models.FilePreviewer
{
    public enum GhFilePreviewerType
    {
        PolicyDocument,
        PatrolSiteDocument
    }
}
