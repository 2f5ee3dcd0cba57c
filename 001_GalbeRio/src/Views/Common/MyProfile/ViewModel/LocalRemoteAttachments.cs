using System.Collections.Generic;
using GalbeRio.Common.Models;

namespace GalbeRio.Views.Common.MyProfile.ViewModel
{
    /// <summary>
    /// The files picked on the device together with the employee whose bank and tax details hold
    /// the files already on the server, so one list can show both.
    /// </summary>
    public class LocalRemoteAttachments
    {
        public List<MultipartRequestFile> AddedAttachments { get; set; } = new List<MultipartRequestFile>();
        public EmployeeModel Employee { get; set; }
    }
}
