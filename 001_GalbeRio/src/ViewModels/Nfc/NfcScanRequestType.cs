namespace GalbeRio.ViewModels.Nfc
{
	/// <summary>
	/// Nfc scan request type.
	/// </summary>
	public enum NfcScanRequestType
	{
		/// <summary>
		/// ValidatingNfc is 0 and AddCheckpointDetail is 1, in declared order.
		/// </summary>
		ValidatingNfc,
		AddCheckpointDetail
	}
}
