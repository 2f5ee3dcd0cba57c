/*
 * Drives a paged, searchable staff picker for one shift. Each page of employees and subcontractors
 * comes from the schedule service and is wrapped in item view models that share the shift start,
 * the service, the optional shift id and a cell-refresh callback. LoadEmployees replaces Employees
 * with a new infinite-scroll collection. Its load-more delegate asks for the next page, updates
 * the page counter and the total count, then sets IsFirstIndex on the first item of each group
 * across all loaded items. The grouping is by compliance when the company config enables critical
 * compliance matching, and by preferred, blacklisted and neutral otherwise. RefreshCommand resets
 * paging and reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GalbeRio.Client.BaseHttpClient.APIVersion1;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Helpers;

namespace GalbeRio.ViewModels.ManagerSchedule
{
    public class ManagerStaffSelectionListPageViewModel : BaseViewModel
    {
        private string _searchText = string.Empty;
        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        /// <summary>
        /// These filters are set once in the constructor and sent unchanged with every page
        /// request.
        /// </summary>
        private readonly int _siteId;
        private readonly int? _roleTemplateId;
        private readonly DateTime _startShift;

        /// <summary>
        /// _currentPage is the next page number to request; _totalItemCount is the server's total,
        /// which OnCanLoadMore compares against.
        /// </summary>
        private int _currentPage;
        private int _totalItemCount;
        private readonly int? _scheduleShiftId;

        /// <summary>
        /// Passed to every item view model, this handler calls the constructor's handler with a
        /// null sender and null args, and does nothing when that handler is null.
        /// </summary>
        EventHandler ForceViewCellUpdateHandler;
        private readonly IScheduleService _scheduleService;
        private readonly IDialogService _dialogService;

		private InfiniteScrollCollection<StaffSelectionItemViewModel> _employees = new InfiniteScrollCollection<StaffSelectionItemViewModel>();
        public InfiniteScrollCollection<StaffSelectionItemViewModel> Employees
        {
            get => _employees;
            set
            {
                _employees = value;
                OnPropertyChanged(nameof(Employees));
            }
        }

        public ManagerStaffSelectionListPageViewModel(int siteId, int? roleTemplateId, int? scheduleShiftId, DateTime startShift, IScheduleService scheduleService, IDialogService dialogService, EventHandler forceViewCellUpdateHandler)
        {
            _siteId = siteId;
            _roleTemplateId = roleTemplateId;
            _startShift = startShift;
            _dialogService = dialogService;
            _scheduleService = scheduleService;
            _scheduleShiftId = scheduleShiftId;
            ForceViewCellUpdateHandler += (o, e) =>
            {
                forceViewCellUpdateHandler?.Invoke(null, null);
            };
        }

        /// <summary>
        /// Both commands are expression-bodied, so each read of the property builds a new Command
        /// instance.
        /// </summary>
        public ICommand LoadEmployeesCommand => new Command(async item =>
        {
            await LoadEmployees();
        });

        public ICommand RefreshCommand => new Command(item =>
        {
            // The page resets to 0 before the reload so that the new collection starts from the
            // first page.
            _currentPage = 0;
            LoadEmployeesCommand.Execute(null);
        });

        private async Task LoadEmployees()
        {
            // Replacing the collection and the first LoadMoreAsync are queued on the main thread,
            // and this method returns without waiting for them.
            Device.BeginInvokeOnMainThread(() => 
            {
                Employees = new InfiniteScrollCollection<StaffSelectionItemViewModel>
                {
                    OnLoadMore = async () =>
                    {
                        IsBusy = true;
                        var items = new List<StaffSelectionItemViewModel>();
                        try
                        {
                            var results = await _scheduleService.GetEmployeesByShiftDetailsV2(SearchText, _roleTemplateId, _siteId, _startShift, _currentPage);
                            // A null result returns an empty list and leaves the page number and
                            // the total unchanged.
                            if (results == null)
                            {
                                return items;
                            }

                            // For example, the response for page 0 reports Page 0, so the next
                            // request asks for page 1.
                            _currentPage = results.Page + 1;
                            _totalItemCount = results.TotalItemCount;

                            items = results.Items.Select(s => new StaffSelectionItemViewModel(s, _startShift, _scheduleService, ForceViewCellUpdateHandler, _scheduleShiftId)).ToList();
                            List<StaffSelectionItemViewModel> models = new List<StaffSelectionItemViewModel>();
                            // _employees is the collection shown so far, so grouping covers the
                            // earlier pages plus this one, while only the new items are returned
                            // to be appended.
                            models.AddRange(_employees);
                            models.AddRange(items);
                                
                            var groupedSubcontractors = models.Where(sub => sub.ShiftEmployeeOrSubcontractor.Type == ShiftEmployeeOrSubcontractorType.Subcontractor).ToList();
                            var employeeTypeList = models.Where(emp => emp.ShiftEmployeeOrSubcontractor.Type == ShiftEmployeeOrSubcontractorType.Employee).ToList();
                            // With compliance matching on, the preferred and blacklist pass is
                            // skipped; on both paths finally clears IsBusy before the new items
                            // are returned.
                            if (CachedData.Instance.CompanyConfig.CriticalComplianceMatchingEnabled)
                            {
                                CriticalStaffList(employeeTypeList, groupedSubcontractors);
                                return items;
                            }

                            PrefferedAndBlackListStaffList(employeeTypeList, groupedSubcontractors);
                    }
                        catch (ApiValidationException validationException)
                        {
                            // Only the first validation result is shown, with its message and its
                            // error code.
                            ApiValidationResult message = validationException.GetFirstValidationResult();
                            await _dialogService.ShowFailedDisplayAlertView(message.ErrorMessage, message.ErrorCode, false);
                        }
                        catch (NoInternetException)
                        {
                            await _dialogService.ShowNoInternetExceptionAlertView();
                        }
                        catch (Exception)
                        {
                            await _dialogService.ShowFailedDisplayAlertView(false);
                        }
                        finally
                        {
                            IsBusy = false;
                        }
                        return items;
                    },
                    OnCanLoadMore = () => 
                    {
                        // For example, with a total of 45 and 20 items loaded, 20 < 45, so another
                        // page may load.
                        return Employees.Count < _totalItemCount;
                    }
                };
                Employees.LoadMoreAsync();
            });
        }

        /// <summary>
        /// Sets IsFirstIndex on the first subcontractor and on the first employee in each of the
        /// preferred, blacklisted and neutral groups, and skips empty groups. An employee who is
        /// both preferred and blacklisted is counted in both groups. Flags are only ever set to
        /// true here, never cleared.
        /// </summary>
        private void PrefferedAndBlackListStaffList(List<StaffSelectionItemViewModel> employeeTypeList, List<StaffSelectionItemViewModel> groupedSubcontractors)
        {
            var preferred = employeeTypeList.Where(emp => emp.ShiftEmployeeOrSubcontractor.IsPreferred).ToList();
            var blackListed = employeeTypeList.Where(emp => emp.ShiftEmployeeOrSubcontractor.IsBlacklisted).ToList();
            var neutral = employeeTypeList.Where(emp => !emp.ShiftEmployeeOrSubcontractor.IsBlacklisted && !emp.ShiftEmployeeOrSubcontractor.IsPreferred).ToList();

            var subContractor = groupedSubcontractors.FirstOrDefault();
            if(subContractor != null)
            {
                subContractor.ShiftEmployeeOrSubcontractor.IsFirstIndex = true;
            }

            var preferredUser = preferred.FirstOrDefault();
            if (preferredUser != null)
            {
                preferredUser.ShiftEmployeeOrSubcontractor.IsFirstIndex = true;
            }

            var blackListedUser = blackListed.FirstOrDefault();
            if (blackListedUser != null)
            {
                blackListedUser.ShiftEmployeeOrSubcontractor.IsFirstIndex = true;
            }

            var neutralUser = neutral.FirstOrDefault();
            if (neutralUser != null)
            {
                neutralUser.ShiftEmployeeOrSubcontractor.IsFirstIndex = true;
            }
        }

        /// <summary>
        /// Uses the same flagging with employees split into compliant and non-compliant, and every
        /// employee falls into exactly one of the two groups.
        /// </summary>
        private void CriticalStaffList(List<StaffSelectionItemViewModel> employeeTypeList, List<StaffSelectionItemViewModel> groupedSubcontractors)
        {
            var compliant = employeeTypeList.Where(emp => emp.ShiftEmployeeOrSubcontractor.IsCompliant).ToList();
            var nonCompliant = employeeTypeList.Where(emp => !emp.ShiftEmployeeOrSubcontractor.IsCompliant).ToList();

            var subContractor = groupedSubcontractors.FirstOrDefault();
            if (subContractor != null)
            {
                subContractor.ShiftEmployeeOrSubcontractor.IsFirstIndex = true;
            }

            var compliantUser = compliant.FirstOrDefault();
            if (compliantUser != null)
            {
                compliantUser.ShiftEmployeeOrSubcontractor.IsFirstIndex = true;
            }

            var nonCompliantUser = nonCompliant.FirstOrDefault();
            if (nonCompliantUser != null)
            {
                nonCompliantUser.ShiftEmployeeOrSubcontractor.IsFirstIndex = true;
            }
        }
    }
}
