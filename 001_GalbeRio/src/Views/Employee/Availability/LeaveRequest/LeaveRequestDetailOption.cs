namespace GalbeRio.Views.Employee.Availability.LeaveRequest
{
    /// <summary>
    /// One choice in the leave request lists; Origin tells which list it came from.
    /// </summary>
    public class LeaveRequestDetailOption
    {
        public string Origin { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
