/*
 * Declares runsheet session calls: reading the active session, searching sessions by key, starting
 * one from a template with an optional site, and ending one by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Common.Models.Runsheet;

namespace GalbeRio.Client.Interfaces
{
    public interface IRunsheetService
    {
        Task<RunsheetSession> GetActiveRunsheet();
        Task<List<RunsheetSession>> GetRunsheets(string searchKey);
        Task<RunsheetSession> StartRunsheetSession(int runsheetTemplateId, int? siteId);
        Task<RunsheetSession> EndRunsheetSession(int runsheetSessionId);
    }
}
