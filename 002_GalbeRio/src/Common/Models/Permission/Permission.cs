namespace GalbeRio.Common.Models.Permission
{
    /// <summary>
    /// Each permission is a distinct number, so an equality test against Location does not match
    /// LocationAlways or LocationWhenInUse, even though the Location summary says it includes both.
    /// A check that should accept any location permission has to list all three.
    /// </summary>
    public enum Permission
    {
        /// <summary>
        /// Unknown is 0 and is the default, so an unset permission names no real permission.
        /// </summary>
        Unknown = 0,
        //
        // Summary:
        //     The calendar permission, used to access calendar events.
        Calendar = 1,
        //
        // Summary:
        //     The camera permission, which includes the flashlight.
        Camera = 2,
        //
        // Summary:
        //     The contacts permission, used to access contacts.
        Contacts = 3,
        //
        // Summary:
        //     The location permission, which includes always and when in use.
        Location = 4,
        //
        // Summary:
        //     The microphone.
        Microphone = 5,
        //
        // Summary:
        //     The phone permission, used for dialing, placing calls, and voicemail.
        Phone = 6,
        //
        // Summary:
        //     The photos permission, used to access the device gallery.
        Photos = 7,
        //
        // Summary:
        //     The reminders permission, used to access calendar reminders.
        Reminders = 8,
        //
        // Summary:
        //     Access to the body sensors, such as a heart rate monitor, for fitness applications.
        Sensors = 9,
        //
        // Summary:
        //     The sms permission, used to allow the app to send and receive SMS messages.
        Sms = 10,
        //
        // Summary:
        //     The storage permission, used to read and write to the device.
        Storage = 11,
        //
        // Summary:
        //     The speech permission, used to record speech as well perform speech recognition.
        Speech = 12,
        //
        // Summary:
        //     The location permission allowing location updates in the background.
        LocationAlways = 13,
        //
        // Summary:
        //     The location permission allowing location updates while the app is running in
        //     the foreground.
        LocationWhenInUse = 14,
        //
        // Summary:
        //     Media Library
        MediaLibrary = 15,
        //
        // Summary:
        //     Read Media Photos
        ReadMediaPhoto = 16
    }
}
