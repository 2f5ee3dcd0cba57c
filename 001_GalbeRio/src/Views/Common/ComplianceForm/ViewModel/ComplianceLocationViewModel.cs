/*
 * Wraps one assigned location for picking a site. Positions and Title read straight from the
 * model. GetDigitalOccurrenceTemplate fetches the chosen position's templates from the report form
 * service and picks the one whose id matches the occurrence template id kept in the user defaults.
 * It then writes the position and location onto that template, so the template carries where it is
 * being used. IsBusy stays on for the whole lookup and is cleared on every exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.Helpers;
using GalbeRio.ViewModels;

namespace GalbeRio.Views.Common.ComplianceForm.ViewModel
{
    /// <summary>
    /// The positions (sites) of one assigned location, for picking where a report or occurrence
    /// log entry is made.
    /// </summary>
    public class ComplianceLocationViewModel : BaseViewModel
    {
        readonly IIncidentReportFormService _incidentReportFormService;
        readonly IDialogService _dialogService;

        public readonly AssignedLocationModel assignedLocationModel;

        public List<PositionModel> Positions
        {
            // When the model has no positions, a new empty list is returned on each read, so
            // adding to it never changes the model.
            get { return assignedLocationModel.Positions ?? new List<PositionModel>(); }
        }

        public string Title
        {
            get { return assignedLocationModel.Name; }
        }

        public ComplianceLocationViewModel(AssignedLocationModel assignedLocationModel, IIncidentReportFormService incidentReportFormService, IDialogService dialogService)
        {
            this.assignedLocationModel = assignedLocationModel;
            _incidentReportFormService = incidentReportFormService;
            _dialogService = dialogService;
        }

        /// <summary>
        /// Finds the occurrence log template among the position's templates and stamps it with the
        /// position and its location. Returns null after showing an alert when the lookup fails or
        /// the position has no such template.
        /// </summary>
        public async Task<ComplianceTemplate> GetDigitalOccurrenceTemplate(PositionModel position)
        {
            try
            {
                IsBusy = true;
                // Only the position id varies here; the other arguments are always the same fixed
                // values.
                var templates = await _incidentReportFormService.GetTemplates(position.Id, false, string.Empty, false, null, null);
                // A null template list is handled the same as a list without a match.
                var digitalOccurrenceTemplate = templates?.FirstOrDefault(t => t.ComplianceFormTemplateID == UserDefaultsManager.IncidentReport.DigitalOccurenceTemplateId);
                if (digitalOccurrenceTemplate == null)
                {
                    await _dialogService.ShowFailedDisplayAlertView(false);
                    return null;
                }

                // The template object returned by the service is changed in place and returned.
                digitalOccurrenceTemplate.PositionId = position.Id;
                digitalOccurrenceTemplate.PositionName = position.Name;
                digitalOccurrenceTemplate.LocationId = assignedLocationModel.LocationId;
                digitalOccurrenceTemplate.LocationName = assignedLocationModel.Name;
                return digitalOccurrenceTemplate;
            }
            catch (NoInternetException)
            {
                // Both catch branches show their alert and then fall through to the null return
                // below.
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

            return null;
        }
    }
}
