/*
 * Wage advancement calls for the signed-in user: checking the available fund, adding to it from a
 * time clock entry, withdrawing an amount and paging through the ledger history. The employee id
 * comes from UserDefaultsManager rather than a parameter. The fund check and the withdrawal also
 * send this device's identifier.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.BaseHttpClient;
using GalbeRio.Client.Services;
using GalbeRio.Common;
using GalbeRio.Common.Interfaces;
using Xamarin.Forms;
using GalbeRio.Helpers;
using GalbeRio.Client.Helpers;
using GalbeRio.Common.Models.WadgeAdvancement;

namespace GalbeRio.Client.Services
{
    public class WageAdvancementService : BaseService, GalbeRio.Client.Interfaces.IWageAdvancementService
    {
        public async Task<EmployeeAvailableFund> GetEmployeeAvailableFund()
        {
			var now = DateTime.Now.ToLocalTime();
			// Truncated to whole seconds before being formatted as DeviceTime, so 09:05:07.412
			// becomes 09:05:07.
			var currentDate = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);

            var arguments = new[]{
                new KeyValuePair<string, string>("EmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string , string>("DeviceTime", currentDate.ToString(Constants.DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT)),
                new KeyValuePair<string, string>("DeviceId", DependencyService.Get<IDeviceController>().GetIdentifier())
            };
            var result = await CustomSendAsync<EmployeeAvailableFund>(EndpointName.SecondEndpoints.GetEmployeeWadgeAdvancementAvailableFund, queryStringParameters: arguments);
            return result;
        }

		public async Task<EmployeeClockOutFund> AddFundWithTimeClockEntryId(int timeClockEntryId)
		{
			// Only the time clock entry id is sent, as a query value; the employee and device are
			// not included.
			var arguments = new[]{
                new KeyValuePair<string, string>("TimeClockEntryId", timeClockEntryId.ToString())
            };
			var result = await CustomSendAsync<EmployeeClockOutFund>(EndpointName.SecondEndpoints.AddWageAdvancementFundViaTimeClockEntryId, queryStringParameters: arguments);
			return result;
		}

		public async Task<Disbursement> WithdrawFund(decimal amount)
        {
            // The body is an anonymous object with just the employee, the amount and the device,
            // and the amount is sent exactly as given.
            var request = new
            {
                EmployeeId = UserDefaultsManager.CurrentUserEmployeeId,
                Amount = amount,
                DeviceId = DependencyService.Get<IDeviceController>().GetIdentifier()
            };
            var result = await CustomSendAsync<Disbursement>(EndpointName.SecondEndpoints.WithdraWageAdvancementFund, bodyRequest: request);
            return result;
        }        

        /// <summary>
        /// Pages the ledger with a caller-chosen page size instead of the shared constant, using
        /// the last entry's id and name as the cursor.
        /// </summary>
        public async Task<List<EmployeeWageAdvancementLedger>> GetEmployeeWageHistory(int? referenceId, string referenceName, int pageSize)
        {
            var arguments = new[]{
                new KeyValuePair<string, string>("EmployeeId", UserDefaultsManager.CurrentUserEmployeeId.ToString()),
                new KeyValuePair<string , string>("Limit", pageSize.ToString()),
                new KeyValuePair<string, string>("ReferenceId", referenceId?.ToString()),
                new KeyValuePair<string, string>("ReferenceName", referenceName)
            };
            var result = await CustomSendAsync<List<EmployeeWageAdvancementLedger>>(EndpointName.SecondEndpoints.GetEmployeeWadgeAdvancementHistory, queryStringParameters: arguments);
            return result;
        }
    }
}
