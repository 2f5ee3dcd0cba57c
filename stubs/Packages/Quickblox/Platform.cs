// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
namespace Quickblox.Sdk.Platform
{
    /// <summary>
    /// Per-platform start-up hook. The in-memory stand-in has no native pieces to set up, so
    /// Init does nothing and may be called any number of times.
    /// </summary>
    public static class QuickbloxPlatform
    {
        public static void Init()
        {
        }
    }
}
