/*
 * Requests payslip data for one employee through the BaseService send helpers. The advice call
 * sends a request model as the payload, and the pay-cycle call sends the employee id as a query
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Common.Models.Payslip;

namespace GalbeRio.Client.Services
{
	public class PayslipService : BaseService, Interfaces.IPayslipService
	{
        public async Task<List<PayslipAdvice>> RequestEmployeePayslipAdvice(int employeeId, int payCalendarId, DateTime startDate, DateTime endDate)
        {
            // The model takes a list of employee ids; this method always sends a list holding only
            // the given id, plus the pay calendar and the date range.
            var requestModel = new PayslipAdviceRequest
            {
                EmployeeIds = new List<int>
                {
                    employeeId
                },
                PayCalendarId = payCalendarId,
                DateStart = startDate,
                DateEnd = endDate
            };
            return await CustomSendAsync<List<PayslipAdvice>>(BaseHttpClient.EndpointName.FirstEndpoints.RequestEmployeePayslipAdvice, null, requestModel);
        }

        public async Task<List<PayPeriodCycle>> RequestEmployeePayCycles(int employeeId)
        {
            var requestParams = new[] { new KeyValuePair<string, string>("employeeId", employeeId.ToString()) };
            
            return await CustomSendAsync<List<PayPeriodCycle>>(BaseHttpClient.EndpointName.FirstEndpoints.RequestEmployeePayCycles, requestParams);
        }
    }
}
