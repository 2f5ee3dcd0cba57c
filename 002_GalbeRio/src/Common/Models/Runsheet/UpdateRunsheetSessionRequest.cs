namespace GalbeRio.Common.Models.Runsheet
{
    /// <summary>
    /// Changes a runsheet session's status, recording who changed it.
    /// </summary>
    public class UpdateRunsheetSessionRequest
    {
        public string Status { get; set; }
        public int UpdatedByEmployeeId { get; set; }
    }
}
