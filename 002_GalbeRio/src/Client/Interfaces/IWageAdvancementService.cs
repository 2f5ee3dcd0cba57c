/*
 * Declares wage advance calls: reading available funds, adding funds tied to a time clock entry,
 * withdrawing an amount, and paging wage history by an optional reference.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Common.Models.WadgeAdvancement;

namespace GalbeRio.Client.Interfaces
{
    public interface IWageAdvancementService
    {
        Task<EmployeeAvailableFund> GetEmployeeAvailableFund();
        Task<EmployeeClockOutFund> AddFundWithTimeClockEntryId(int timeClockEntryId);
        Task<Disbursement> WithdrawFund(decimal amount);
        Task<List<EmployeeWageAdvancementLedger>> GetEmployeeWageHistory(
            int? referenceId,
            string referenceName,
            int pageSize
        );
    }
}
