/*
 * Groups employee shifts under one location and position. The object is itself the list of shifts,
 * and HeaderName shows the two names as "Location - Position".
 */
using System;
using System.Collections.Generic;
using GalbeRio.Common.Models;

namespace GalbeRio.ViewModels
{
		public class GroupedEmployeeShiftModel:List<EmployeeShiftModel>
		{
				public int LocationId { get; set; }

				public string LocationName { get; set; }

				public int PositionId { get; set; }

				public string PositionName { get; set; }

				public List<EmployeeShiftModel> EmployeeShiftModels {
						// Returns the group itself, so items added through either name are the
						// same items.
						get { return this; }
				}

				public string HeaderName {
						get { return String.Format ("{0} - {1}", LocationName, PositionName); }
				}
		}
}
