namespace GalbeRio.Interfaces
{
    /// <summary>
    /// The platform's alert service, which the Android head implements; it has no members, since
    /// the app shows its alerts through IDialogService.
    /// </summary>
    public interface IAlertService
    {
    }
}
