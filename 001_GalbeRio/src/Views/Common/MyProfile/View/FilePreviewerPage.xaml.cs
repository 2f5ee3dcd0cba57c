/*
 * Shows a file preview page in one of three setups, each binding a FilePreviewerViewModel and
 * storing the file path and whether the page was pushed modally. The first two constructors build
 * their toolbar through AddToolBarButtons, which adds Share and, for modal pages, Cancel. The
 * third adds only an Export item that passes the file name to the caller's handler. Every close
 * path pops modally or non-modally according to _isPushModal, so that flag must match how the
 * caller pushed the page.
 */
using System;
using System.CodeDom.Compiler;

using GalbeRio.CustomViews;
using Xamarin.Forms;
using GalbeRio.Views.Common.MyProfile.ViewModel;
using GalbeRio.Client.Models.FilePreviewer;

using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using GalbeRio.Common;

namespace GalbeRio.Views.Common.MyProfile.View
{
	/// <summary>
	/// Page that holds the funcionality to preview documents/images on the cellphone.
	/// </summary>
	public partial class FilePreviewerPage : BaseContentPage
	{

		/// <summary>
		/// Only the first constructor assigns this close callback and passes it to the view model;
		/// the other constructors leave it null.
		/// </summary>
		public EventHandler CloseFilePreview;

		// Fields
		readonly string _filePath;
		readonly FilePreviewerViewModel _viewModel;
		readonly bool _isPushModal;

		public FilePreviewerPage(string url, bool hasShare = false, bool isPushModal = false, string sourceFolder = "fileattachments")
		{
			InitializeComponent();
			// The lambda reads _isPushModal when it runs rather than when it is created, so the
			// assignment made a few lines later still takes effect.
			CloseFilePreview = (o, e) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if (_isPushModal)
					{
						Navigation.PopModalAsync();
					}
					else
					{
						Navigation.PopAsync();
					}
				});
			};

			_filePath = url;
			_isPushModal = isPushModal;
			// This is the only view model that receives a close callback, which lets it dismiss
			// the page itself.
			BindingContext = _viewModel = new FilePreviewerViewModel(CloseFilePreview, url, hasShare, sourceFolder);
			AddToolBarButtons(hasShare, isPushModal);
		}

		/// <summary>
		/// Constructor that set the ModelView binding context.
		/// </summary>
		/// <param name="azureFileName">Document path name</param>
		/// <param name="filePreviewerType">Document type.</param>
		public FilePreviewerPage(int documentIdentifier, string azureFileName, GhFilePreviewerType filePreviewerType, bool hasShare = false, bool isPushModal = false)
		{
			InitializeComponent();
			_filePath = azureFileName;
			_isPushModal = isPushModal;

			// Unlike the first constructor, this one passes no close callback to its view model.
			BindingContext = _viewModel = new FilePreviewerViewModel(documentIdentifier, azureFileName, filePreviewerType, hasShare);
			AddToolBarButtons(hasShare, isPushModal);
		}

		public FilePreviewerPage(string azureFileName, string sourceFolder, bool hasShare, EventHandler<string> shareEvent, bool isPushModal = false)
		{
			InitializeComponent();
			_filePath = azureFileName;
			_isPushModal = isPushModal;
			// This constructor adds its own Export item instead of calling AddToolBarButtons, so
			// this setup never gets a Share or Cancel item.
			BindingContext = _viewModel = new FilePreviewerViewModel(azureFileName, sourceFolder);

			// toolbar buttons
			if (hasShare)
			{
				// Export hands the file name to the caller's handler, then pops the same way the
				// page was pushed.
				ToolbarItems.Add(new ToolbarItem("Export", null, async () =>
				{
					shareEvent?.Invoke(null, azureFileName); if (_isPushModal) await Navigation.PopModalAsync(); else await Navigation.PopAsync();
				}, ToolbarItemOrder.Default));
			}
		}

		void AddToolBarButtons(bool hasShare, bool isPushModal)
		{
			if (hasShare)
			{
				ToolbarItems.Add(new ToolbarItem("Share", null, async () =>
				{
					// ShareFile receives _filePath as a file path, so sharing expects that path to
					// point to a local file.
					Device.BeginInvokeOnMainThread(async () =>
					{
						await Share.RequestAsync(new ShareFileRequest
						{
							Title = Title,
							File = new ShareFile(_filePath)
						});
						

					});

				}, ToolbarItemOrder.Default));

			}
			// Cancel is added only for modally pushed pages, and it always closes them with a
			// modal pop.
			if (isPushModal) ToolbarItems.Add(new ToolbarItem(Constants.ACTIONSHEETVIEW_CANCEL, null, async () => { await Navigation.PopModalAsync(); }, ToolbarItemOrder.Default));
		}
	}
}
