/*
 * Holds one page of staff, with its page number and the overall total count.
 */
using System.Collections.Generic;

namespace GalbeRio.Common.Models
{
	public class StaffListByBatch
	{
		public int PageNumber { get; set; }
		public List<EmployeeModel> StaffList { get; set; }
		public int TotalCount { get; set; }
	}
}
