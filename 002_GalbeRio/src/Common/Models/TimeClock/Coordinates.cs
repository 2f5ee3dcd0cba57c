/*
 * A latitude and longitude with an accuracy error value and the time they were taken.
 */
using System;
namespace GalbeRio.Common.Models.TimeClock
{
	public class Coordinates
	{
		public double Latitude { get; set; }
		
		public double Longitude { get; set; }

		public double ErrorAccuracy { get; set; }
		
		public DateTime TimeStamp { get; set; }
	}
}
