/*
 * Declares asynchronous payslip lookups for one employee: listing their pay period cycles, then
 * fetching payslip advice for a chosen pay calendar and date range.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Common.Models.Payslip;

namespace GalbeRio.Client.Interfaces
{
    public interface IPayslipService
	{
        Task<List<PayPeriodCycle>> RequestEmployeePayCycles(int employeeId);

        Task<List<PayslipAdvice>> RequestEmployeePayslipAdvice(int employeeId, int payCalendarId, DateTime startDate, DateTime endDate);
    }
}
