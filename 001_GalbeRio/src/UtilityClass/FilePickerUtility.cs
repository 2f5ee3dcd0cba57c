/*
 * Opens the system file picker limited to PDF files and returns the chosen file, or null when the
 * user cancels.
 */
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace GalbeRio.UtilityClass
{
    public class FilePickerUtility
    {
        public static async Task<FileResult> PickFile()
        {
            var pdfPickerOption = new PickOptions
            {
                PickerTitle = "Select a file.",
                FileTypes = FilePickerFileType.Pdf
            };
            FileResult fileResult = null;
            fileResult = await FilePicker.PickAsync(pdfPickerOption);
            return fileResult;
        }
    }
}
