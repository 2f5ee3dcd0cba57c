/*
 * Kinds of ledger movement: clock-out, withdrawal or payment; Unknown is 0.
 */
namespace GalbeRio.Common.Models.WadgeAdvancement
{
    public enum LedgerAction
    {
        Unknown = 0,
        ClockOut = 1,
        Withdraw = 2,
        Payment = 3,
    }
}
