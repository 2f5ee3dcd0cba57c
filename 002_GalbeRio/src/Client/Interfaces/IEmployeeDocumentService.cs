/*
 * Declares a document listing filtered by search key, a nullable reference id and upload time,
 * with a page size. Also declares fetching one file as a StreamDetail.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using GalbeRio.Common.Models;
using GalbeRio.Client.Models.MyDocument;
using GalbeRio.Common.Models.MyDocument;

namespace GalbeRio.Client.Interfaces
{
    public interface IEmployeeDocumentService
    {

        Task<List<EmployeeDocument>> GetMyDocuments(string searchKey, int? referenceId, DateTime? uploadedDateTime, int pageSize);

        Task<StreamDetail> GetFile(int employeeDocumentId, FileContainerType fileContainerType);
    }
}
