/*
 * Builds document preview URLs by filling format templates from Constants. The values are the
 * configured base endpoint, the employee, a file type, an attachment folder, the file name, the
 * email and a viewer key made from the person id. The enum overload maps the previewer type to a
 * type and a folder through the two private switches, and it also passes a document identifier and
 * the current company id. The string overload takes the folder directly and always uses the policy
 * document type.
 */
using System.Net.Http.Headers;
using GalbeRio.Client.Models.FilePreviewer;
using GalbeRio.Common;
using GalbeRio.Common.Helpers;
using GalbeRio.Helpers;

namespace GalbeRio.Client.Helpers
{
    public static class FileViewerUtility
    {
        public static string GetSourceUrl(string azureFileName, GhFilePreviewerType filePreviewerType, int employeeId, int personId, string email, int documentIdentifier = 0)
        {
            var endpoint = AppSettingsManager.Instance.AppSettings.BaseEndpoint;
            var fileType = GetFileType(filePreviewerType);
            var attachmentFolder = GetAttachmentFolder(filePreviewerType);
            var fileViewerKey = FileViewerKeyUtility.Create(personId);
            var companyId = UserDefaultsManager.CurrentUserCompanyId;

            // Arguments fill placeholders by position, so their order must match the template;
            // false.ToString() supplies the text "False".
            return string.Format(Constants.PREVIEW_PATROL_SITE_URL, endpoint, employeeId, fileType, attachmentFolder, false.ToString(), azureFileName, email, fileViewerKey, documentIdentifier, companyId);
        }

        public static string GetSourceUrl(string azureFileName, string attachmentSourceFolder, int employeeId, int personId, string email)
        {
            var endpoint = AppSettingsManager.Instance.AppSettings.BaseEndpoint;
            var fileType = Constants.ATTACHMENT_TYPE_POLICY_DOCUMENT;
            var fileViewerKey = FileViewerKeyUtility.Create(personId);

            return string.Format(Constants.PREVIEW_URL, endpoint, employeeId, fileType, attachmentSourceFolder, false.ToString(), azureFileName, email, fileViewerKey);
        }

        /// <summary>
        /// Previewer types outside the two cases give an empty string, which then goes into the URL
        /// as an empty value.
        /// </summary>
        private static string GetFileType(GhFilePreviewerType filePreviewerType)
        {
            switch (filePreviewerType)
            {
                case GhFilePreviewerType.PolicyDocument:
                    return Constants.ATTACHMENT_TYPE_POLICY_DOCUMENT;
                case GhFilePreviewerType.PatrolSiteDocument:
                    return Constants.ATTACHMENT_TYPE_PATROL_SITE_POLICY_DOCUMENT;
            }

            return string.Empty;
        }

        private static string GetAttachmentFolder(GhFilePreviewerType filePreviewerType)
        {
            switch (filePreviewerType)
            {
                case GhFilePreviewerType.PolicyDocument:
                    return Constants.FILE_ATTACHMENT_POLICY_DOCUMENT_FOLDER_NAME;
                case GhFilePreviewerType.PatrolSiteDocument:
                    // Patrol site documents have no folder, so their URL gets an empty folder
                    // value.
                    return string.Empty;
            }

            return string.Empty;
        }
    }
}
