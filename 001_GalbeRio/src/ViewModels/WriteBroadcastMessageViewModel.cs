/*
 * Holds a broadcast message from writing to sending: the title and body, the delivery channels,
 * and the staff list with a selection flag per person. IsTitleBodyValidated checks the text,
 * GetActiveEmployees fills the staff list, and SendBroadcastMessage sends to whoever is selected.
 * Problems are not shown here but raised through ShowAlertView with the text to display, and a
 * successful send raises ReloadBroadcastMessageListEvent. IsSelected lives on each employee model,
 * so whoever toggles it must call SelectedEmployeesChanged to refresh the count and the summary
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;

namespace GalbeRio.ViewModels
{
    /// <summary>
    /// Shared by the write page and the staff picker: the title and body, the delivery choices and
    /// the staff the message goes to.
    /// </summary>
    public class WriteBroadcastMessageViewModel : BaseViewModel
    {
        readonly IBroadcastMessageService _broadcastMessageService;
        readonly IEmployeeService _employeeService;

        string _title;
        string _body;
        bool _hasSms;
        bool _hasEmail;
        /// <summary>
        /// Push notification is the only channel on by default; SMS, email and confirmation start
        /// off.
        /// </summary>
        bool _hasNotification = true;
        bool _requiresConfirmation;
        /// <summary>
        /// Starts empty rather than null, so the count and summary work before any staff are
        /// loaded.
        /// </summary>
        List<BroadCastEmployeeModel> _employees = new List<BroadCastEmployeeModel>();

        /// <summary>
        /// Raised with the message to show when input is missing or a request fails.
        /// </summary>
        public EventHandler<string> ShowAlertView;

        /// <summary>
        /// Raised after a message was sent, so the message list can reload.
        /// </summary>
        public EventHandler ReloadBroadcastMessageListEvent;

        #region Message
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string Body
        {
            get { return _body; }
            set
            {
                _body = value;
                OnPropertyChanged(nameof(Body));
            }
        }

        public bool HasSms
        {
            get { return _hasSms; }
            set
            {
                _hasSms = value;
                OnPropertyChanged(nameof(HasSms));
            }
        }

        public bool HasEmail
        {
            get { return _hasEmail; }
            set
            {
                _hasEmail = value;
                OnPropertyChanged(nameof(HasEmail));
            }
        }

        public bool HasNotification
        {
            get { return _hasNotification; }
            set
            {
                _hasNotification = value;
                OnPropertyChanged(nameof(HasNotification));
            }
        }

        public bool RequiresConfirmation
        {
            get { return _requiresConfirmation; }
            set
            {
                _requiresConfirmation = value;
                OnPropertyChanged(nameof(RequiresConfirmation));
            }
        }
        #endregion

        #region Staff
        public List<BroadCastEmployeeModel> Employees
        {
            get { return _employees; }
            set
            {
                _employees = value;
                OnPropertyChanged(nameof(Employees));
                // A new list changes the count and the summary too, so both are raised here.
                SelectedEmployeesChanged();
            }
        }

        /// <summary>
        /// Counted on each read and never cached, so raising the change is enough to refresh it.
        /// </summary>
        public int SelectedEmployeesCount => Employees.Count(e => e.IsSelected);

        /// <summary>
        /// E.g. 3 selected out of 12 staff gives "3 of 12 selected".
        /// </summary>
        public string SelectedEmployeesText => string.Format("{0} of {1} selected", SelectedEmployeesCount, Employees.Count);
        #endregion

        public WriteBroadcastMessageViewModel()
        {
            _broadcastMessageService = DependencyService.Get<IBroadcastMessageService>();
            _employeeService = DependencyService.Get<IEmployeeService>();
        }

        /// <summary>
        /// A message needs both a title and a body before recipients can be picked.
        /// </summary>
        public bool IsTitleBodyValidated()
        {
            // Whitespace-only text counts as missing; the title is checked first, so at most one
            // alert is raised per call.
            if (string.IsNullOrWhiteSpace(Title))
            {
                ShowAlertView?.Invoke(this, "Please enter a title.");
                return false;
            }
            if (string.IsNullOrWhiteSpace(Body))
            {
                ShowAlertView?.Invoke(this, "Please enter a message.");
                return false;
            }
            return true;
        }

        public async Task GetActiveEmployees()
        {
            try
            {
                IsBusy = true;
                // A null list from the service becomes an empty one; if the call throws, the old
                // list is kept.
                Employees = await _employeeService.GetBroadCastMessageEmployeeList() ?? new List<BroadCastEmployeeModel>();
            }
            catch (NoInternetException)
            {
                ShowAlertView?.Invoke(this, Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "WriteBroadcastMessageViewModel.GetActiveEmployees" } });
                ShowAlertView?.Invoke(this, Constants.ALERTVIEW_FAILED_MESSAGE);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void SetAllEmployeesSelected()
        {
            // Only sets flags, so staff already selected stay selected; one change notice after
            // the loop covers every change.
            foreach (var employee in Employees)
            {
                employee.IsSelected = true;
            }
            SelectedEmployeesChanged();
        }

        public void SelectedEmployeesChanged()
        {
            OnPropertyChanged(nameof(SelectedEmployeesCount));
            OnPropertyChanged(nameof(SelectedEmployeesText));
        }

        /// <summary>
        /// Sends to the selected staff; true only when the server accepted the message.
        /// </summary>
        public async Task<bool> SendBroadcastMessage()
        {
            // Only the selected staff ids are sent; this check runs before IsBusy, so an empty
            // selection neither shows the busy state nor calls the server.
            var employeeIds = Employees.Where(e => e.IsSelected).Select(e => e.Id).ToList();
            if (!employeeIds.Any())
            {
                ShowAlertView?.Invoke(this, "Please select at least one staff member.");
                return false;
            }

            try
            {
                IsBusy = true;
                var isSent = await _broadcastMessageService.SendBroadcastMessage(Title, Body, employeeIds, HasSms, HasEmail, HasNotification, RequiresConfirmation);
                // A false reply without an exception means the message was not accepted; the list
                // is then not reloaded.
                if (!isSent)
                {
                    ShowAlertView?.Invoke(this, Constants.ALERTVIEW_FAILED_MESSAGE);
                    return false;
                }
                // Raised only on success, before true is returned.
                ReloadBroadcastMessageListEvent?.Invoke(this, EventArgs.Empty);
                return true;
            }
            catch (NoInternetException)
            {
                ShowAlertView?.Invoke(this, Constants.ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string> { { Constants.ANALYTICS_METHOD_KEY, "WriteBroadcastMessageViewModel.SendBroadcastMessage" } });
                ShowAlertView?.Invoke(this, Constants.ALERTVIEW_FAILED_MESSAGE);
            }
            finally
            {
                IsBusy = false;
            }
            // Reached only after a caught exception, whose alert has already been raised.
            return false;
        }
    }
}
