namespace GalbeRio.Client.BaseHttpClient.APIVersion2
{
    /// <summary>
    /// Values are set in blocks. GenericException is 100, and the first block starts again at 1.
    /// Add new codes inside their own block, because the values after an explicit number are
    /// counted on from it, for example the QR block runs 1001, 1002, 1003.
    /// </summary>
    public enum ErrorCode
    {
        GenericException = 100,
        InvalidLocationId = 1,
        InvalidCompanyId,
        DuplicateEntryNotAllowed,
        RequiredName,
        InvalidActivity,

        /// <summary>
        /// This block starts at 500, so CompanyIdMismatched is 501.
        /// </summary>
        InvalidLoctionCheckPoint = 500,
        CompanyIdMismatched,

        InvalidVirtualAccountSetup = 600,

        InvalidQrRecord = 1001,
        InvalidQRRecordNotBase64Encoded,
        InvalidQRRecordUnableToDeserialize,

        /// <summary>
        /// This block starts at 2001, so InactiveNFCTag is 2007.
        /// </summary>
        InvalidNFCRecord = 2001,
        InvalidNFCSerialnumber,
        InvalidNFCRecordNotBase64Encoded,
        InvalidNFCRecordUnableToDeserialize,
        InvalidNFCCheckPointId,
        InvalidNFCTagNoRecordFound,
        InactiveNFCTag,

        /// <summary>
        /// The duplicate NFC detail code, 1817 as in the common error codes; a site checkpoint
        /// update reports it as NFCNewDuplicate and a patrol checkpoint save as DuplicateNfcDetail.
        /// </summary>
        NFCNewDuplicate = 1817,
        DuplicateNfcDetail = 1817
    }
}
