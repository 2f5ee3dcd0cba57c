namespace GalbeRio.Common.Models
{
	/// <summary>
	/// Time clock input kinds, with Unknown as the default zero value.
	/// </summary>
	public enum TimeClockInputType
	{
		Unknown,
		Mobile,
		Tablet
	}
}
