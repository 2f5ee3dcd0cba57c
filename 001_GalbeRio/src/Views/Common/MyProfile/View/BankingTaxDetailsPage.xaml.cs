/*
 * Sets up the bank and tax details page by binding it to a BankTaxDetailViewModel. The view model
 * gets the employee and dialog services from DependencyService and a callback that pops this page
 * on the main thread. Tapping an attachment opens a FilePreviewerPage, and the path it shows
 * depends on whether the file is local or stored remotely.
 */
using System;
using GalbeRio.CustomViews;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Services;
using Xamarin.Forms;
using System.CodeDom.Compiler;
using GalbeRio.Views.Common.MyProfile.ViewModel;
using GalbeRio.Common.Models;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common;

namespace GalbeRio.Views.Common.MyProfile.View
{
	/// <summary>
	/// Bank tax detail page.
	/// </summary>
	public partial class BankingTaxDetailsPage : BaseContentPage
	{

		/// <summary>
		/// Constructor that set the ModelView binding context.
		/// </summary>
		/// <param name="employeeId">Identifier employee.</param>
		/// <param name="isReadOnly">If set to <c>true</c> is read only.</param>
		public BankingTaxDetailsPage(int employeeId, bool isReadOnly)
		{
			InitializeComponent();
			var employeeService = DependencyService.Get<IEmployeeService>();
            var dialogService = DependencyService.Get<IDialogService>();
			// The view model receives PopUpNavigationEventHandler as its callback, so raising it
			// closes this page.
			BindingContext = new BankTaxDetailViewModel(employeeId, isReadOnly, employeeService, dialogService, PopUpNavigationEventHandler);
		}

		void PopUpNavigationEventHandler(object sender, EventArgs e)
		{
			// Dispatching to the main thread lets the pop run on the UI thread, whichever thread
			// raises the event.
			Device.BeginInvokeOnMainThread(async () => {
				await Navigation.PopAsync();
			});
		}

		public void OnPreviewTapped(object sender, EventArgs args)
		{
			// The tapped element's parameter is expected to be a BaseAttachment: local ones are
			// cast to MultipartRequestFile and all others to Attachment.
			var attachment = (args as TappedEventArgs).Parameter as BaseAttachment;
			string path;
			if (attachment.AttachmentFileType == CommonAttachmentFileType.Local)
			{
				path = (attachment as MultipartRequestFile).CompleteFilePath;

			}
			else
			{
				// For a remote attachment, the path is the bank-tax blob folder prefix followed by
				// the attachment's stored FilePath.
				path = Constants.BLOB_BANKTAX_ATTACHMENT_FOLDER + (attachment as Attachment).FilePath;
			}
			// The preview is pushed non-modally, with no share option, using the bank-tax folder
			// type as its source folder.
			Navigation.PushAsync(new FilePreviewerPage(path, false, false, Constants.BLOB_BANKTAX_ATTACHMENT_FOLDER_TYPE));
		}


	}
}
