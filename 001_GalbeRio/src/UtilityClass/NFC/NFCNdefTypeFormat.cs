namespace GalbeRio.UtilityClass.NFC
{
    /// <summary>
    /// NFCNdef type format enum.
    /// </summary>
    public enum NFCNdefTypeFormat
    {
        /// <summary>
        /// Positions 0 to 7 match the NDEF type-name-format codes, so keep this order.
        /// </summary>
        Empty,
        WellKnown,
        Mime,
        Uri,
        External,
        Unknown,
        Unchanged,
        Reserved
    }
}
