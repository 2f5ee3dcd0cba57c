/*
 * Runs a publish flow over ManagerPublishShiftsPageViewModel, which loads the employees at
 * construction and performs the overtime approval and the publishing. Pressing Publish passes
 * through a chain of gates: unapproved overtime opens the overtime overlay, a skill mismatch opens
 * the skill overlay, and only a clear path publishes with no override. Approving overtime
 * re-enters the same chain, so the skill check still follows it. Approving the skill override
 * publishes straight away with the returned response. A successful publish notifies the caller,
 * shows a success alert and closes the modal.
 */
using System;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomViews;
using GalbeRio.ViewModels.ManagerSchedule;

namespace GalbeRio.Views.Manager.ScheduleShifts.Version2
{
    /// <summary>
    /// Publishes the week's shifts of a customer. Overtime must first be approved with the
    /// manager's password, and staff without the site's skills need a password and reason to
    /// override; both forms show over the list.
    /// </summary>
    public partial class ManagerPublishShiftsPage : BaseContentPage
    {
        readonly ManagerPublishShiftsPageViewModel _viewModel;
        readonly EventHandler _publishShiftSuccessEventHandler;
        readonly IDialogService _dialogService;

        public ManagerPublishShiftsPage(int customerId, DateTime selectedDateTime, EventHandler publishShiftSuccessEventHandler)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, Constants.BACK_BUTTON_TITLE);

            _publishShiftSuccessEventHandler = publishShiftSuccessEventHandler;
            _dialogService = DependencyService.Get<IDialogService>();
            BindingContext = _viewModel = new ManagerPublishShiftsPageViewModel(customerId, selectedDateTime, DependencyService.Get<IPublishShiftsService>(), _dialogService);

            // Closing either overlay only hides it, and nothing is published.
            OvertimeOverrideView.CloseEventHandler += (sender, e) => OvertimeOverrideStackLayout.IsVisible = false;
            OvertimeOverrideView.ApproveEventHandler += OvertimeApproveEventHandler;
            SkillNotMatchOverrideView.CloseEventHandler += (sender, e) => SkillNotMatchOverrideStackLayout.IsVisible = false;
            SkillNotMatchOverrideView.ApproveEventHandler += SkillNotMatchApproveEventHandler;

            _viewModel.LoadEmployeeListCommand.Execute(null);
        }

        void CancelToolbarItem_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (IsBusy)
                    return;

                await Navigation.PopModalAsync();
            });
        }

        void PublishButton_Clicked(object sender, EventArgs e)
        {
            if (_viewModel.IsBusy)
                return;

            // The overtime gate comes first, so a week with both overtime and skill mismatches
            // needs overtime approval before the skill override is offered.
            if (_viewModel.HasOvertimeHours && !_viewModel.IsOvertimeApproved)
            {
                OvertimeOverrideStackLayout.IsVisible = true;
                return;
            }

            if (_viewModel.HasSkillNotMatch)
            {
                SkillNotMatchOverrideStackLayout.IsVisible = true;
                return;
            }

            // Null means no skill override is sent with the publish.
            Publish(null);
        }

        void OvertimeApproveEventHandler(object sender, string password)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // When approval returns false, the overtime overlay stays shown.
                if (!await _viewModel.ApproveOvertime(password))
                    return;

                OvertimeOverrideStackLayout.IsVisible = false;
                PublishButton_Clicked(null, null);
            });
        }

        void SkillNotMatchApproveEventHandler(object sender, SkillNotMatchOverrideViewResponse response)
        {
            // The skill gate is the last check, so publishing goes ahead here without running the
            // earlier checks again.
            SkillNotMatchOverrideStackLayout.IsVisible = false;
            Publish(response);
        }

        void Publish(SkillNotMatchOverrideViewResponse skillMatchOverride)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!await _viewModel.PublishShifts(skillMatchOverride))
                    return;

                // The caller's handler runs before the success alert and the modal close, and a
                // failed publish skips all three.
                _publishShiftSuccessEventHandler?.Invoke(null, null);
                await _dialogService.ShowDisplayAlertView(Constants.ALERTVIEW_SUCCESS_TITLE, "Successfully published shifts", Constants.ALERTVIEW_OK, false);
                await Navigation.PopModalAsync();
            });
        }
    }
}
