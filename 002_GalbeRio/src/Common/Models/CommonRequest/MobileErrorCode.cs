/*
 * Failure codes for mobile connectivity, NFC tag and QR scan handling, with NFC codes starting at
 * 10001 and QR codes at 11001.
 */
namespace GalbeRio.Common.Models.CommonRequest
{
    public enum MobileErrorCode
    {
        NoInternetConnection = 12029,

        //**********************************************************************************************************
        //                  Online NFC Error Code - 10001 .. 10010
        //**********************************************************************************************************
        NFCNotFound = 10001,
        NFCRecordNotFound = 10002,
        NFCRecordEmpty = 10003,
        NFCInvalidSerialNumber = 10004,
        NFCSiteLocationNull = 10005,
        NFCCheckpointFailed = 10006,
        NFCUpdateInvalidSiteID = 10007,
        //**********************************************************************************************************
        //                  Online QR Error Code - 11001 .. 11010
        //**********************************************************************************************************
        QRSiteLocationNull = 11001,
        QRRecordEmpty = 11003,
        /// <summary>
        /// The members from here on have no explicit value and continue from QRRecordEmpty as
        /// 11004, 11005, 11006 and 11007, so inserting a member above them shifts each one.
        /// </summary>
        NFCTagIsNotValidPatrolTag,
        ClockInShiftDoesNotExist,
        ClockInFailed,
        Incomplete
    }

}
