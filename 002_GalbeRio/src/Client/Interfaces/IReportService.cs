/*
 * Declares timesheet report retrieval for a position and date range, either as export rows or as a
 * PDF stream; the PDF call also takes a location id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Interfaces
{
    public interface IReportService
    {
        Task<List<TimeClockEntryReportExport>> GetTimeSheetReport(int positionId, DateTime startDate, DateTime endDate);
        Task<Stream> GetTimeSheetReportPDF(int locationId, int positionId, DateTime startDate, DateTime endDate);
    }
}
