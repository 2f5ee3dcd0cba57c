namespace GalbeRio.Interfaces
{
    using System;
    using System.IO;
	using System.Threading.Tasks;
	using GalbeRio.Common.Models;

    /// <summary>
    /// Pdf Save and Open context.
    /// </summary>
    public enum PDFOpenContext
    {
        /// <summary>
        /// InApp is 0, so an unset or default PDFOpenContext value means in-app viewing. Keep it
        /// first if any caller relies on that default.
        /// </summary>
        InApp,
        /// <summary>
        /// SaveAndView has no default for its context argument, so every caller picks one of these
        /// two explicitly. HasInstalledPreviewers reports how many apps could open a given path.
        /// </summary>
        ChooseApp
    }

	/// <summary>
    /// Pdf save and open.
    /// </summary>
    public interface IPDFSaveAndOpen
    {
        /// <summary>
        /// Initialize.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Occurs when saving document started.
        /// </summary>
        event EventHandler SavingDocumentEventHandler;

        /// <summary>
        /// Called when the process has finished
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="fileManagementStatus">Result of the process.</param>
        /// <param name="data">The file data.</param>
        void SavingCallback(string filePath, FileManagementStatus fileManagementStatus, string data);

        /// <summary>
        /// Save and view file.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="stream">File in Memory Stream.</param>
        /// <param name="context">Context.</param>
        /// <param name="filePath">File path. If filepath is provided, view the file directly instead of saving it at <paramref name="filePath"/>.</param>
        /// <param name="isViewOnly">Whether to view without saving</param>
        Task SaveAndView(string fileName, MemoryStream stream, PDFOpenContext context, string filePath = "", bool isViewOnly = false);

        /// <summary>
        /// Opens the in preview on IPhone.
        /// </summary>
        /// <param name="filePath">File path.</param>
        void Open(string filePath);

        /// <summary>
        /// Saves the data on android. On IPhone, this method is not useful.
        /// </summary>
        /// <param name="data">File data.</param>
        void SaveData(Stream data);

        /// <summary>
        /// Returns how many Apps can preview a specific file type based on its file path.
        /// </summary>
        /// <param name="urlString">File path.</param>
        int HasInstalledPreviewers(string urlString);
    }
}
