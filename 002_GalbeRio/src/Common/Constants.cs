/*
 * Gathers the app's fixed values into one static class and several nested static classes grouped
 * by feature: message and label texts, composite format strings with numbered placeholders, .NET
 * custom date-time patterns, regular-expression patterns, storage folder and file names, numeric
 * limits, configuration key names and one enum. No member changes after initialization. Const
 * members are copied into each caller when that caller is compiled, while static readonly members
 * are assigned once by the type initializer in declaration order. A format string given fewer
 * arguments than its highest placeholder index plus one makes string.Format throw FormatException.
 */
using System;

namespace GalbeRio.Common
{
    /// <summary>
    /// Static, so it is never instantiated. Members are read through the type name, and nested
    /// groups through two names, as in Constants.Schedule.CONFIRMED_STATUS. Const and static
    /// readonly members are mixed throughout, so check which kind a member is before using it where
    /// C# demands a compile-time constant, such as a switch case label or an attribute argument.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// A static readonly field is read from this class at run time, so only this assembly needs
        /// rebuilding when its value changes. A const is baked into every compiled caller, which
        /// keeps the old value until it is recompiled. Neither kind can be reassigned after the
        /// type initializer has run.
        /// </summary>
        public static readonly string APP_NAME = "GuardhouseMobile";
        /// <summary>
        /// Custom .NET pattern: MMM is the formatting culture's abbreviated month name, dd a
        /// two-digit day, yyyy a four-digit year and HH a 24-hour hour with a leading zero. A value
        /// at 14:07:09 on day 5 prints the month's short name, then 05, the year and 14:07:09.
        /// Because the month name follows the culture, text made under one culture may not parse
        /// under another.
        /// </summary>
        public static readonly string DEFAULT_DATE_REQUEST = "MMM dd yyyy HH:mm:ss";
        /// <summary>
        /// Three dashes, unlike EMPTY_STRING further down, which is a single dash. Neither equals
        /// String.Empty, so string.IsNullOrEmpty and IsNullOrWhiteSpace both return false for them,
        /// and an emptiness check will not treat either as blank.
        /// </summary>
        public static readonly string DEFAULT_EMPTY_LABEL = "---";
        /// <summary>
        /// Hyphens and the letter T are not format specifiers, so they are copied as written: day 5
        /// of month 3 at 14:07:09 prints the four-digit year followed by -03-05T14:07:09. No offset
        /// or Z is written, so the text records no time zone. The colons are the culture's time
        /// separator, and passing CultureInfo.InvariantCulture keeps them as colons.
        /// </summary>
        public static readonly string DEFAULT_DATE_MONTH_YEAR_TIME_REQUEST_FORMAT = "yyyy-MM-ddTHH:mm:ss";
        /// <summary>Keeps fractional seconds, so a paging cursor tells apart items created within the same second.</summary>
        public static readonly string PRECISE_DATE_TIME_REQUEST_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffffff";
        /// <summary>
        /// Date only. DateTime.ParseExact with this pattern returns midnight as the time of day. A
        /// DateTime formatted with it drops its time part, so two values on the same day produce
        /// identical text.
        /// </summary>
        public static readonly string DEFAULT_DATE_MONTH_YEAR_REQUEST_FORMAT = "yyyy-MM-dd";
        /// <summary>
        /// In a .NET custom pattern, '/' stands for the culture's date separator, not a literal
        /// slash. Under a culture whose separator is '.', day 5 of month 3 prints as 05.03. and
        /// then the year. Formatting or parsing with CultureInfo.InvariantCulture keeps the
        /// slashes, and the same applies to every slash pattern below.
        /// </summary>
        public static readonly string DEFAULT_DAY_MONTH_YEAR_FORMAT = "dd/MM/yyyy";
        /// <summary>
        /// Adds a 24-hour hour and minute after one space but no seconds, so text parsed back with
        /// this pattern always has zero seconds. DateTime.ParseExact rejects text that carries
        /// seconds, because the input must match the pattern exactly.
        /// </summary>
        public static readonly string DEFAULT_DAY_MONTH_YEAR_TIME_FORMAT = "dd/MM/yyyy HH:mm";
        /// <summary>
        /// Same shape as the pattern above plus :ss. A value formatted here cannot be parsed with
        /// the seconds-less pattern, and the reverse also fails, since exact parsing accepts
        /// neither extra nor absent fields.
        /// </summary>
        public static readonly string DEFAULT_DAY_MONTH_YEAR_TIME_SECONDS_FORMAT = "dd/MM/yyyy HH:mm:ss";
        /// <summary>
        /// Two-digit 24-hour clock from 00 to 23: a quarter past nine in the evening prints as
        /// 21:15, and midnight as 00:00.
        /// </summary>
        public static readonly string DEFAULT_TIME_FORMAT = "HH:mm";
        public static readonly string DEFAULT_LINK_REGEX = @"\b(?:https?://|www\.)\S+\b";
        /// <summary>
        /// MMM follows the culture, as above, and no year is written, so the year cannot be
        /// recovered from text made with this pattern.
        /// </summary>
        public static readonly string DEFAULT_MONTH_DAY_FORMAT = "MMM dd";
        /// <summary>
        /// ddd is the culture's abbreviated day name and MMMM its full month name, so the same
        /// value prints in different languages on devices with different culture settings. No year
        /// is included.
        /// </summary>
        public static readonly string DEFAULT_ROW_DAY_FORMAT = "ddd dd MMMM";
        /// <summary>
        /// Two placeholders: {0} inside square brackets, then ' : ' and {1}, with a trailing space
        /// kept in the result. Arguments 404 and 'Not Found' give '[404] : Not Found ', including
        /// that final space.
        /// </summary>
        public static readonly string DEFAULT_API_EXCEPTION_FORMAT = "[{0}] : {1} ";
        /// <summary>
        /// Includes the leading dot, so it is appended straight to a base name: 'photo' plus this
        /// value gives 'photo.jpeg'. Adding another dot first would produce two dots.
        /// </summary>
        public static readonly string DEFAULT_PHOTO_EXTENSION = ".jpeg";
        /// <summary>
        /// Time first, then two spaces, then the slash date. 21:15 on day 5 of month 3 prints
        /// 21:15, two spaces, 05/03/ and the year, with the slashes subject to the culture's date
        /// separator.
        /// </summary>
        public static readonly string DEFAULT_TIME_DATE_FORMAT = "HH:mm  dd/MM/yyyy";
        /// <summary>
        /// Four characters long, so .NET treats it as a custom pattern and prints the year padded
        /// to four digits. A one-letter string such as 'y' would instead be read as a standard
        /// format and print month and year.
        /// </summary>
        public static readonly string DEFAULT_YEAR_FORMAT = "yyyy";


        //Limits
        public static readonly int ATTACHMENT_LIMIT_COUNT = 6;
        public static readonly int DEFAULT_SUCCESS_ANIMATION_DURATION = 2000;
        /// <summary>
        /// Holds the same 200 as TIMECLOCK_GPS_ACCURACY_LIMIT below, but the two are separate
        /// fields, so changing one leaves the other as it is. This one is static readonly and that
        /// one is const.
        /// </summary>
        public static readonly int MAX_GPS_ERROR_ACCURACY = 200; //in meters
        public static readonly int MAX_REFRESH_COUNTER = 2;
        public static readonly int MAX_GPS_TIME_DIFFERENCE_MINUTE_REFRESH_LIMIT = 3; //in minutes
        /// <summary>
        /// A const, so 20 is copied into each compiled caller. Paging 45 items by 20 takes three
        /// pages, holding 20, 20 and 5 items.
        /// </summary>
        public const int PAGINATION_PAGE_SIZE = 20;

        //Timeclock GPS 
        public const string ALERTVIEW_TIMECLOCK_GPS_HIGH_ERROR_ACCURACY = @"({0} of 3) Your location reading is too inaccurate to record a timeclock.";
        public const string ALERTVIEW_TIMECLOCK_GPS_HIGH_ERROR_ACCURACY_TITLE = "GPS Accuracy Low";
        /// <summary>
        /// Built by joining literals at compile time, which a const allows only between constants.
        /// The static readonly ALERTVIEW_NO cannot take part, so the literal No appears here
        /// instead and does not follow a change to ALERTVIEW_NO. The result ends with a space after
        /// 'Timeclock.'.
        /// </summary>
        public const string ALERTVIEW_TIMECLOCK_GPS_UNABLE_TO_FETCH_LOW_ERROR_ACCURACY = "Your location reading is too inaccurate. Do you want to proceed on saving using this location? Choosing '"
        + "No" + "' will result to unsaved Timeclock. ";
        /// <summary>
        /// Const twin of MAX_GPS_ERROR_ACCURACY above, set to the same 200; the two values are not
        /// linked in code.
        /// </summary>
        public const int TIMECLOCK_GPS_ACCURACY_LIMIT = 200; // in meters
        public const int TIMECLOCK_TIME_DIFFERENCE_THRESHOLD_MINUTES = 5;
        /// <summary>
        /// Const base address ending in '/', so a relative path, such as a folder name below
        /// followed by a file name, joins to it with no extra separator. BLOB_DEV_URL keeps the
        /// same trailing slash, so either base can be joined the same way.
        /// </summary>
        public const string BLOB_URL = "https://files.example/";
        public const string BLOB_DEV_URL = "https://files-test.example/";

        //types of roles
        public static readonly string ROLE_SUPER_ADMIN_TYPE = "SuperAdmin";
        /// <summary>
        /// Role names are plain strings. Ordinal equality, which string == uses, treats 'admin' and
        /// ROLE_ADMIN_TYPE as different, so any match depends on exact case.
        /// </summary>
        public static readonly string ROLE_ADMIN_TYPE = "Admin";
        public static readonly string ROLE_MANAGER_TYPE = "Manager";

        //attachment types
        public static readonly string ATTACHMENT_TYPE_POLICY_DOCUMENT = "pdocs";
        /// <summary>
        /// Short lowercase tokens, one per attachment kind and all distinct from each other, so a
        /// token read back maps to exactly one kind. They differ from the folder names further
        /// down, such as FILE_ATTACHMENT_FOLDER_NAME, and are not interchangeable with them.
        /// </summary>
        public static readonly string ATTACHMENT_TYPE_PATROL_SITE_POLICY_DOCUMENT = "patrolsitedocument";
        public static readonly string ATTACHMENT_TYPE_INCIDENT_REPORT_ATTACHMENT = "irattach";
        public static readonly string ATTACHMENT_TYPE_INCIDENT_REPORT_SIGNATURE = "irsign";
        public static readonly string ATTACHMENT_TYPE_FRESHCHAT = "fchat";

        //Azure photo prefix
        public static readonly string PHOTO_PROFILE_BASE_PATH = "photos/";
        /// <summary>
        /// These names carry no slash, and PHOTO_PROFILE_BASE_PATH ends in one. Joining them gives
        /// 'photos/icon_user.jpg' and 'photos/icon_femaleUser.jpg' with no separator added.
        /// </summary>
        public static readonly string PHOTO_MALE_PATH = "icon_user.jpg";
        public static readonly string PHOTO_FEMALE_PATH = "icon_femaleUser.jpg";
        public static readonly string PHOTO_OTHER_PATH = "icon_other";

        //Photo Paths
        public static readonly string PHOTO_CHECKED_BOX = "checked.png";
        public static readonly string PHOTO_UNCHECKED_BOX = "unchecked.png";
        public static readonly string PHOTO_CHECKED_BOX_WHITE = "icon_checked_white.png";
        public static readonly string PHOTO_UNCHECKED_BOX_WHITE = "icon_unchecked_white.png";
        public static readonly string ICON_LOCK_PATH = "icon_lock";

        //Regular expressions
        public static readonly string REGEX_LETTERS = @"^[\wA-Za-z ]+$";
        public static readonly string REGEX_EMAIL = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";
        /// <summary>
        /// Digits and spaces only. The * quantifier lets an empty string match, so this pattern
        /// alone does not reject blank input. '12 34' matches; '-1' and '1.5' do not.
        /// </summary>
        public static readonly string REGEX_NUMBER = @"^[0-9 ]*$";

        /// <summary>
        /// Two spellings of one folder. This one ends in '/', ready for a file name to be appended,
        /// while BLOB_BANKTAX_ATTACHMENT_FOLDER_TYPE below is the bare name without it.
        /// </summary>
        public static readonly string BLOB_BANKTAX_ATTACHMENT_FOLDER = "banktaxinformationattachments/";
        public static readonly string BLOB_BANKTAX_ATTACHMENT_FOLDER_TYPE = "banktaxinformationattachments";
        /// <summary>
        /// Ends in '/', like the folder above, so a file name appends directly.
        /// </summary>
        public static readonly string BLOB_TRAINING_VIDEO_FOLDER = "training-video/";

        /// <summary>
        /// Const, unlike the two static readonly folder names after it. All three lack a trailing
        /// slash, so building a path from them needs a separator added.
        /// </summary>
        public const string FILE_ATTACHMENT_FOLDER_NAME = "fileattachments";
        public static readonly string FILE_ATTACHMENT_FRESCHAT_FOLDER_NAME = "freshchat";
        public static readonly string FILE_ATTACHMENT_POLICY_DOCUMENT_FOLDER_NAME = "policydocumentattachments";

        /// <summary>
        /// Both previewer prefixes end in an open query parameter, 'url=' here and 'src=' below, so
        /// whatever is appended becomes that parameter's value. Characters such as &amp; or ?
        /// inside the appended address would otherwise end the value early; Uri.EscapeDataString
        /// escapes them first.
        /// </summary>
        public static readonly string GOOGLE_PREVIEWER_URL = "https://docs.google.com/gview?embedded=true&url=";
        public static readonly string OFFICE_PREVIEWER_URL = "https://view.officeapps.live.com/op/embed.aspx?src=";

        /// <summary>
        /// Eight placeholders, {0} to {7}. {0} is followed directly by 'mvc/', so it must carry its
        /// own trailing slash. string.Format inserts each argument as text without URL escaping,
        /// and a bool passed for {4} prints as True or False.
        /// </summary>
        public static readonly string PREVIEW_URL = "{0}mvc/fileViewer/LoginForFileViewing?employeeID={1}&gHFileType={2}&attachmentSrcFolder={3}&isDownload={4}&azureFileName={5}&email={6}&fileViewingKey={7}";
        /// <summary>
        /// Same as PREVIEW_URL with two more parameters, {8} and {9}, so it needs ten arguments.
        /// Passing the eight that suit PREVIEW_URL throws FormatException.
        /// </summary>
        public static readonly string PREVIEW_PATROL_SITE_URL = "{0}mvc/fileViewer/LoginForFileViewing?employeeID={1}&gHFileType={2}&attachmentSrcFolder={3}&isDownload={4}&azureFileName={5}&email={6}&fileViewingKey={7}&documentIdentifier={8}&companyId={9}";

        //AlertView 
        public static readonly string ALERTVIEW_GUARDHOUSE_TITLE = "Guardhouse";
        public static readonly string ALERTVIEW_OK = "Ok";
        public static readonly string ALERTVIEW_YES = "Yes";
        public static readonly string ALERTVIEW_NO = "No";
        public static readonly string ALERTVIEW_CANCEL = "Cancel";
        public static readonly string ALERTVIEW_RETRY = "Retry";
        public static readonly string ALERTVIEW_WAIT = "Wait";

        public static readonly string ALERTVIEW_SUCCESS_TITLE = "Success!";

        //default Alertview messages
        public static readonly string ALERTVIEW_NO_INTERNET_CONNECTION_MESSAGE = $"Please check your internet connection and try again.";
        /// <summary>
        /// The $ prefix with no {...} holes yields exactly the literal text, so this and the other
        /// brace-free $ strings in this class behave like plain literals.
        /// </summary>
        public static readonly string ALERTVIEW_DEVICE_SESSION_EXPIRED_RELOGIN_MESSAGE = $"Device session has been expired. Please Tap Ok to refresh";
        public static readonly string ALERTVIEW_PROCEED = "Proceed";
        public static readonly string ALERTVIEW_WARNING_TITLE = "Hold Up!";
        public static readonly string ALERTVIEW_FAILED_TITLE = "Oops!";
        public static readonly string ALERTVIEW_FAILED_MESSAGE = "Something has gone wrong, please try again";
        /// <summary>
        /// One placeholder inside brackets: an argument of 500 gives '[500] Something has gone
        /// wrong, Please try again.'.
        /// </summary>
        public static readonly string ALERTVIEW_ERROR_CODE_FAILED_MESSAGE = "[{0}] Something has gone wrong, Please try again.";
        public static readonly string ALERTVIEW_UNSAVED_DATA_WILL_BE_LOST_MESSAGE = "Unsaved data will be lost. Do you want to continue?";

        //Login messages
        public static readonly string ALERTVIEW_LOGIN_INCORRECT_CREDENTIALS_MESSAGE = "The username or password is incorrect.";
        public static readonly string ALERTVIEW_LOGIN_ACCOUNT_DETAILS_ERROR_MESSAGE = "Something error has been occured on getting account details.";
        public static readonly string ALERTVIEW_LOGIN_COMPANY_CONFIGURATIONS_ERROR_MESSAGE = "Something error has been occured on getting your company configurations.";
        public static readonly string ALERTVIEW_LOGIN_DOMAIN_REQUIRED_ERROR_MESSAGE = "Domain is required.";
        public static readonly string ALERTVIEW_LOGIN_INVALID_DOMAIN_ERROR_MESSAGE = "Invalid domain.";
        public static readonly string ALERTVIEW_LOGIN_SSO_LOGIN_ONLY_MESSAGE = "Your company only allows SSO Login.";
        public static readonly string ALERTVIEW_LOGIN_REQUIRED_FIELDS_MESSAGE = "Username and Password are required.";

        // Default timeclock messages
        public static readonly string ALERTVIEW_SUCCESS_CLOCKIN_MESSAGE = "Successfully Clocked In!";
        /// <summary>
        /// A regular, non-verbatim literal, so \n is a real line break. With {0} = 'X' the text is
        /// 'Successfully Clocked In! ', a newline, then ' Reminder : Working For X', keeping the
        /// spaces on both sides of the break. The clock-out form below works the same way.
        /// </summary>
        public static readonly string ALERTVIEW_SUCCESS_CLOCKIN_SUBCONTRACTOR_MESSAGE = "Successfully Clocked In! \n Reminder : Working For {0}";
        public static readonly string ALERTVIEW_SUCCESS_CLOCKOUT_MESSAGE = "Successfully Clocked Out!";
        public static readonly string ALERTVIEW_SUCCESS_CLOCKOUT_SUBCONTRACTOR_MESSAGE = "Successfully Clocked Out! \n Reminder : Working For {0}";
        public static readonly string ALERTVIEW_SUCCESS_START_BREAK_MESSAGE = "Successfully Start Break!";
        public static readonly string ALERTVIEW_SUCCESS_END_BREAK_MESSAGE = "Successfully End Break!";
        public static readonly string ALERTVIEW_SIGNATURE_REQUIRED_MESSAGE = "Signature is required for this site";
        public static readonly string ALERTVIEW_CUSTOMER_SIGNATURE_REQUIRED_MESSAGE = "Manager signature is required for this site";
        public static readonly string ALERTVIEW_CUSTOMER_NAME_REQUIRED_MESSAGE = "Manager name is required";
        public static readonly string ALERTVIEW_TIMECLOCK_PHOTO_REQUIRED_MESSAGE = "You must take a photo in order to Clock In/Out";
        public static readonly string ALERTVIEW_CLOCKIN_AFTER_END_SHIFT_TIME = "You can only Clock In before the Shift End Time.";
        public static readonly string ALERTVIEW_CLOCKOUT_BEFORE_CLOCK_IN_TIME_MESSAGE = "You can only Clock Out before your Clock In Time.";
        /// <summary>
        /// Contains a line break from \n and one placeholder at the end. A DateTime passed as {0}
        /// prints with the current culture's default pattern, since the placeholder has no format
        /// specifier.
        /// </summary>
        public static readonly string ALERTVIEW_CLOCKOUT_BEFORE_START_SHIFT_TIME_MESSAGE = "You can only Clock Out after your Clock In time.\n Shift Start Time : {0}";
        public static readonly string ALERTVIEW_CLOCKOUT_HAVE_DRAFT_INCIDENT_REPORT_MESSAGE = "You still have unfinished incident reports. Please submit before clocking out.";
        public static readonly string ALERTVIEW_CUSTOM_ID_REQUIRED_MESSAGE = "CustomID Required.";
        public static readonly string ALERTVIEW_TIMECLOCK_EXISTING_SCHEDULE_FORCE_CLOCK_OUT_MESSAGE = "Staff have existing shift that needs to be Clock Out first";
        public static readonly string ALERTVIEW_TIMECLOCK_EXISTING_TIMECLOCK_MESSAGE = "Shift has already a TimeClock, Please close the page";
        public static readonly string ALERTVIEW_TIMECLOCK_HAS_INVALID_VIRTUAL_ACCOUNT_SETUP_MESSAGE = "Encountered issue on Wage Advancement(Virtual account is not setup)";
        public static readonly string ALERTVIEW_TIMECLOCK_UNSCHEDULED_SHIFT_NOT_ENABLED ="You don't have a shift at this time. Speak to your roster manager if you need to start a shift.";
        /// <summary>
        /// Three placeholders: {0} follows 'Hi', {1} sits inside the first parentheses and {2}
        /// inside the second. All three arguments are needed, or string.Format throws.
        /// </summary>
        public static readonly string ALERTVIEW_TIMECLOCK_EARLY_CLOCKIN_MESSAGE = "Hi {0}! You are clocking in early on your schedule, Do you want to clock in on schedule time({1}) or now({2})";
        /// <summary>
        /// A sentence fragment with no subject and no leading space, so the text before it must
        /// supply both. For example, 'Badge Number' + ' ' + this gives 'Badge Number is required.'.
        /// The next field is the plural form, for two or more items.
        /// </summary>
        public static readonly string ALERTVIEW_TIMECLOCK_CUSTOMID_ANSWER_REQUIRED_MESSAGE = "is required.";
        public static readonly string ALERTVIEW_TIMECLOCK_MULTIPLE_CUSTOMID_ANSWER_REQUIRED_MESSAGE = "are required.";
        public static readonly string ALERTVIEW_TIMECLOCK_NEEDS_GPS_MESSAGE = $"Before you continue, GUARDHOUSE needs to access your location. Turn on Location Services in your device settings.";
        public static readonly string ALERTVIEW_TIMECLOCK_NEEDS_HIGH_GPS_ACCURACY_MESSAGE = $"Location GPS is still Calibrating. Please Try Again.";
        public static readonly string ALERTVIEW_TIMECLOCK_MOCK_LOCATION_DETECTED_MESSAGE = $"Turn off your GPS location changing application. Management have been notified of this attempt.";
        public static readonly string ALERTVIEW_TIMECLOCK_OUTOFRANGE_CLOCKIN_MESSAGE = $"You must be on site to clock in to your shift";
        public static readonly string ALERTVIEW_TIMECLOCK_OUTOFRANGE_CLOCKOUT_MESSAGE = $"You must be on site to clock out to your shift";
        /// <summary>
        /// Two placeholders, inside the two parentheses in order: {0} after 'schedule time' and {1}
        /// after 'now'.
        /// </summary>
        public static readonly string ALERTVIEW_TIMECLOCK_LATE_CLOCKOUT_MESSAGE = "You are finishing up your schedule late, Do you want to clock out on schedule time({0}) or now({1})";
        public static readonly string ALERTVIEW_TIMECLOCK_NO_SHIFT_AT_MOMENT_TITLE = "You have no shifts at this time";
        public static readonly string ALERTVIEW_TIMECLOCK_NO_SHIFT_AT_MOMENT_MESSAGE = "Do you want to start an unscheduled shift?";
        public static readonly string ALERTVIEW_TIMECLOCK_LOCATION_PERMISSION_DENIED_MESSAGE = $"Location Permission Denied, Without the location permission the Guardhouse app will not be able to complete the Time Clock.";
        public static readonly string ALERTVIEW_TIMECLOCK_NO_CUSTOMER_MESSAGE = "Customer is required";
        public static readonly string ALERTVIEW_TIMECLOCK_NO_SITE_MESSAGE = "Site is required";
        public static readonly string ALERTVIEW_TIMECLOCK_NO_TIMESHEETNOTE_MESSAGE = "Clocking out off site. Note is required.";
        public static readonly string ALERTVIEW_TIMECLOCK_MANAGER_CLOCKIN_NO_TIMESHEETNOTE_MESSAGE = "Manager note is required.";
        public static readonly string ALERTVIEW_TIMECLOCK_OFFSITE_TITLE = "Unable to find accurate location";
        /// <summary>
        /// The four offsite prompts differ only in the action named: clock in, start break, end
        /// break and clock out.
        /// </summary>
        public static readonly string ALERTVIEW_TIMECLOCK_OFFSITE_CLOCKIN_MESSAGE = "Proceed with offsite Clock in?";
        public static readonly string ALERTVIEW_TIMECLOCK_OFFSITE_START_BREAK_MESSAGE = "Proceed with offsite Start break?";
        public static readonly string ALERTVIEW_TIMECLOCK_OFFSITE_END_BREAK_MESSAGE = "Proceed with offsite End break?";
        public static readonly string ALERTVIEW_TIMECLOCK_OFFSITE_CLOCKOUT_MESSAGE = "Proceed with offsite Clock out?";
        public static readonly string ALERTVIEW_TIMECLOCK_TIMEIN_GREATERTHAN_PUBLISHEDSHIFT_ENDTIME_MESSAGE = "Shift is already finished.";
        public static readonly string ALERTVIEW_TIMECLOCK_DEVICE_TIME_TAMPERED_MESSAGE = "Device Time does not match with the Site Time. Please correct the device time to complete the timeclock.";
        /// <summary>
        /// Seconds in one minute. In integer arithmetic, 150 / MINUTE_IN_SECONDS is 2 and 150 %
        /// MINUTE_IN_SECONDS is 30.
        /// </summary>
        public static readonly int MINUTE_IN_SECONDS = 60;
        /// <summary>
        /// Plural and singular unit words as a pair, e.g. 1 Minute but 2 Minutes. Nothing here
        /// picks between them.
        /// </summary>
        public static readonly string MINUTES = "Minutes";
        public static readonly string MINUTE = "Minute";

        //Default force clockout messages
        public static readonly string ALERTVIEW_FORCE_CLOCKOUT_TITLE = "Clock Out";
        public static readonly string ALERTVIEW_FORCE_CLOCKOUT_STILLWORKING_MESSAGE = "Still Working";

        //return strings
        public static readonly string EMPTY_STRING = "-";

        //Default End runsheet messages
        public static readonly string ALERTVIEW_TIMECLOCK_END_RUNSHEET_MESSAGE = "You currently have an on going Runsheet {0}. If you clock out now, this will end the Patrol as well.";

        //Default End patrol messages
        public static readonly string ALERTVIEW_TIMECLOCK_END_PATROLS_MESSAGE = "You currently have an on going Patrol {0}. If you clock out now, this will end the Runsheet as well.";        

        //Timesheet
        public static readonly string ALERTVIEW_TIMESHEET_APPROVED_MESSAGE = "Timesheet is Approved";
        public static readonly string ALERTVIEW_TIMESHEET_LOCKED_MESSAGE = "Timesheet is Locked";
        public static readonly string ALERTVIEW_TIMESHEET_SUCCESS_CREATE = "Timesheet successfully created.";
        public static readonly string ALERTVIEW_TIMESHEET_SUCCESS_EDIT = "Timesheet successfully updated.";
        public static readonly string ALERTVIEW_TIMESHEET_SUCCESS_DELETE = "Timesheet successfully deleted.";

        public static readonly string TIMESHEET_UNSCHEDULED_ENTRY = "Unscheduled Entry";
        public static readonly string TIMESHEET_NO_ENTRY = "No Timeclock Entry";
        public static readonly string TIMESHEET_LOADING_SITE = "Loading Sites...";
        public static readonly string TIMESHEET_TABBED_TITLE = "My Timesheet";

        //Unpublished shift 
        public static readonly string ALERTVIEW_TIMESHEET_NO_SITE_MESSAGE = "Site is required";

        //added constant for adding note my roster
        public static readonly string ALERTVIEW_MYROSTER_ADD_NOTES_SUCCESS_MESSAGE = "Succesfully Added Notes.";
        //confirm shift 
        public static readonly string ALERTVIEW_SHIFT_ACCEPT_CONFIRMATION_MESSAGE = "Shift is rejected, Are you sure you want to confirm it?";

        public static readonly string ALERTVIEW_SHIFT_ACCEPT_CONFIRMATION_ALL_MESSAGE = "1 or more shifts are rejected, Do you want to confirm all shifts?";

        //StaffDetail
        public static readonly string ALERTVIEW_STAFF_DETAIL_SEND_PIN_SUCCESS_MESSAGE = "Successfully Sent Pin";

        //MyProfile Edit
        public static readonly string ALERTVIEW_MYPROFILE_INCORRECT_EMAIL_FORMAT_MESSAGE = "Incorrect Email format.";
        public static readonly string ALERTVIEW_MYPROFILE_INCORRECT_FIRSTNAME_FORMAT_MESSAGE = "Incorrect First Name format.";
        public static readonly string ALERTVIEW_MYPROFILE_INCORRECT_LASTNAME_FORMAT_MESSAGE = "Incorrect Last Name format.";
        public static readonly string ALERTVIEW_MYPROFILE_PICK_COUNTRY_FIRST = "Pick Country first.";
        public static readonly string ALERTVIEW_MYPROFILE_SAVE_HR_DETAILS_SUCCESS_MESSAGE = "Successfully Save Human Resource Detail";
        public static readonly string ALERTVIEW_MYPROFILE_SAVE_BANK_DETAILS_SUCCESS_MESSAGE = "Successfully Save Bank Detail";

        //timesheet
        public static readonly string SELECTION_DATE_CYLE = "Select a cycle date";

        //Incident report validation
        public static readonly string ALERTVIEW_COMPLIANCE_EMPLOYEE_STATUS_CLOCKED_OUT_MESSAGE = "Please clock in to submit new incident report.";
        public static readonly string ALERTVIEW_COMPLIANCE_EMPLOYEE_STATUS_INELIGIBLE_MESSAGE = "You are not allowed to use Incident Report";
        /// <summary>
        /// Initialized from another static readonly field, which works only because that field is
        /// declared earlier in this class. Static field initializers run in textual order, so
        /// moving this line above ALERTVIEW_TIMECLOCK_NEEDS_HIGH_GPS_ACCURACY_MESSAGE would leave
        /// it null. It copies the reference once, during type initialization.
        /// </summary>
        public static readonly string ALERTVIEW_WAITING_GPS_RETURN_MESSAGE = ALERTVIEW_TIMECLOCK_NEEDS_HIGH_GPS_ACCURACY_MESSAGE;

        //Incident Report Flags
        public static readonly string INCIDENT_REPORT_TABBED_TITLE = "Incident / Forms";
        public static readonly string INCIDENT_REPORT_TYPE_MY_REPORT = "My Reports";
        public static readonly string INCIDENT_REPORT_TYPE_SITE_REPORT = "Site Reports";
        /// <summary>
        /// 'Failed to Upload' is a prefix of 'Failed to Upload Update' two lines down, so a
        /// StartsWith test on the first also matches the second. Only exact equality tells them
        /// apart.
        /// </summary>
        public static readonly string INCIDENT_REPORT_UPLOAD_REPORT_STATUS = "Uploading Report...";
        public static readonly string INCIDENT_REPORT_FAILED_REPORT_STATUS = "Failed to Upload";
        public static readonly string INCIDENT_REPORT_UPLOAD_UPDATE_REPORT_STATUS = "Failed to Upload Update";
        /// <summary>
        /// 'Submitted' is also the value of the const COMPLIANCE_RENEWAL_STATUS_SUBMITTED. Equal
        /// strings compare equal, so a status value alone does not show which feature it came from.
        /// </summary>
        public static readonly string INCIDENT_REPORT_SUBMITTED_REPORT_STATUS = "Submitted";
        public static readonly string INCIDENT_REPORT_MANAGER_ACCESS_SITES = "Site";
        public static readonly string INCIDENT_REPORT_MANAGER_ACCESS_PATROL = "Patrol";

        // Checkpoint details feature
        public const string GPS_HIGH_ERROR_ACCURACY = @"({0} of 3) Your location reading is too inaccurate to record a checkpoint.";
        public const string GPS_HIGH_ERROR_ACCURACY_TITLE = "GPS Accuracy Low";
        /// <summary>
        /// Const concatenation of literals, as in the timeclock variant. The result ends in
        /// 'unsaved Checkpoint. ' with a trailing space, and the patrol variant below differs only
        /// in naming Patrol.
        /// </summary>
        public const string GPS_UNABLE_TO_FETCH_LOW_ERROR_ACCURACY = "Your location reading is too inaccurate. Do you want to proceed on saving using this location? Choosing '"
        + "No" + "' will result to unsaved Checkpoint. ";
        public const string GPS_UNABLE_TO_FETCH_LOW_ERROR_ACCURACY_PATROL = "Your location reading is too inaccurate. Do you want to proceed on saving using this Patrol? Choosing '"
        + "No" + "' will result to unsaved Patrol. ";
        /// <summary>
        /// The 3 in '({0} of 3)' is literal text, tied to no field. {0} is filled before ' of 3',
        /// so an argument of 2 gives '(2 of 3) Your location reading...'.
        /// </summary>
        public const string GPS_HIGH_ERROR_ACCURACY_PATROL = @"({0} of 3) Your location reading is too inaccurate to record a Patrol.";
        public const string GPS_GETTING_GPS_MESSAGE = "Getting accurate GPS record...";
        /// <summary>
        /// Same text as NFC_CHECKPOINT_SCAN_SUCCESS_MESSAGE, and the title below matches
        /// NFC_CHECKPOINT_SCAN_SUCCESS_TITLE. Each pair is two separate fields, so editing one
        /// leaves its twin unchanged.
        /// </summary>
        public static readonly string ALERTVIEW_QRCODE_ADDCOMMENT_MESSAGE = "Would you like to add a note?";
        public static readonly string ALERTVIEW_QRCODE_SUCCESS_SCAN_TITLE = "Checkpoint Scan Successful";
        public static readonly string ALERTVIEW_QRCODE_SUCCESS_SAVE_TITLE = "Checkpoint Saved";

        public static readonly string ALERTVIEW_QRCODE_RESULT_SCAN_NULL_MESSAGE = "Scan failed";
        public static readonly string ALERTVIEW_QRCODE_RESULT_FAILED = "Saving failed";
        public static readonly string ALERTVIEW_QRCODE_RESULT_SITELOCATION_NULL_MESSAGE = "SiteLocation cannot be found";
        public static readonly string ALERTVIEW_PATROL_SITE_QRCODE_RESULT_SITELOCATION_NULL_MESSAGE = "Patrol site cannot be found";

        //File preview feature
        public static readonly string ALERTVIEW_FILEPREVIEWER_INVALID_FILE_NAME_MESSAGE = "File name contains whitespace. Please upload the document to preview it.";

        //Policy Document feature
        public const string POLICY_AGREEMENT_MESSAGE = "I agree that I have read and understood the information contained in this document.";
        public const string ALERTVIEW_POLICY_DOCUMENT_UNACKNOWLEDGED = "Please tap the disclaimer to proceed.";
        public const string POLICY_BUTTON_READ = "Done";
        public const string POLICY_BUTTON_SIGN_REQUIRED = "Sign This Document";
        public const string POLICY_SIGNATURE_REQUIRED = "Please Provide your Signature.";
        public const string POLICY_REQUIRED_AGREEMENT_ACCEPT = "Please tap the checkbox to agree.";
        public const string POLICY_UNSIGNED_LABEL = "Unsigned";
        public const string POLICY_UNREAD_LABEL = "Unread";
        /// <summary>
        /// {0} takes the count. The wording 'document/s' covers both singular and plural, so 1
        /// gives 'You have 1 document/s ...' with the rest unchanged.
        /// </summary>
        public const string POLICY_REVIEW_DIALOG = "You have {0} document/s to review/sign";
        public const string POLICY_REVIEW_DIALOG_BUTTON = "Check document";

        //Policy Document Library feature
        public const string POLICY_DOCUMENT_TYPE_SITE = "Site";
        public const string POLICY_DOCUMENT_TYPE_CUSTOMER = "Customer";
        public const string POLICY_DOCUMENT_TYPE_COMPANY = "Company";
        public const string POLICY_DOCUMENT_TYPE_SHIFT_DOCS = "Shift Docs";
        public const string POLICY_DOCUMENT_TYPE_CONFIRMED_SHIFT_DOCS = "Required";
        public const string POLICY_DOCUMENT_TABBED_TITLE = "Document Library";
        public const string POLICY_DOCUMENT_STATUS_VIEW_ONLY = "View Only";
        public const string POLICY_DOCUMENT_STATUS_SIGNED = "Signed";
        /// <summary>
        /// The placeholder has no format specifier, so a DateTime argument prints with the current
        /// culture's default date and time pattern. Pass preformatted text, for example made with
        /// DEFAULT_DAY_MONTH_YEAR_FORMAT, to control the shape. The acknowledged form below behaves
        /// the same.
        /// </summary>
        public const string POLICY_DOCUMENT_STATUS_DATE_SIGNED = "Date Signed : {0}";
        public const string POLICY_DOCUMENT_STATUS_UNSIGNED = "Unsigned";
        public const string POLICY_DOCUMENT_STATUS_ACKNOWLEDGED = "Acknowledged";
        public const string POLICY_DOCUMENT_STATUS_DATE_ACKNOWLEDGED = "Date Acknowledged : {0}";
        /// <summary>
        /// 'Unread' equals POLICY_UNREAD_LABEL, and POLICY_DOCUMENT_STATUS_UNSIGNED equals
        /// POLICY_UNSIGNED_LABEL. All four are const, so two with the same value cannot both be
        /// case labels in one switch; C# reports a duplicate case label.
        /// </summary>
        public const string POLICY_DOCUMENT_STATUS_UNACKNOWLEDGED = "Unread";
        public const string POLICY_DOCUMENT_SHIFT_DOCS_HEADER_SITE = "Site Policy";
        public const string POLICY_DOCUMENT_SHIFT_DOCS_HEADER_CUSTOMER = "Customer Policy";
        public const string POLICY_DOCUMENT_SHIFT_DOCS_HEADER_COMPANY = "Company Policy";
        /// <summary>
        /// {0} is placed at the very start of the sentence, so 'Site A' gives 'Site A requires you
        /// to acknowledge the following document before clocking in.'.
        /// </summary>
        public const string POLICY_DOCUMENT_ACKNOWLEDGEMENT_CONTEXT = "{0} requires you to acknowledge the following document before clocking in.";
        public const string POLICY_DOCUMENT_UNACKNOWLEDGEMENT_CHECKER = "Please acknowledge the following document before clocking in.";
        // Scan feature
        public static readonly string ALERTVIEW_PICK_PHOTO_NOT_SUPPORTED_MESSAGE = "Picking of photos not enabled";
        public static readonly string ALERTVIEW_TAKE_PHOTO_NOT_SUPPORTED_MESSAGE = "Taking of photos not enabled";
        public static readonly string ALERTVIEW_TIMECLOCK_INVALID_SITE_MESSAGE = "Site not found";
        public static readonly string ACTIONSHEETVIEW_PICK_PHOTO_TITLE_MESSAGE = "Select a Photo";
        /// <summary>
        /// Same text as ALERTVIEW_CANCEL, but a separate field.
        /// </summary>
        public static readonly string ACTIONSHEETVIEW_CANCEL = "Cancel";
        public static readonly string ACTIONSHEETVIEW_STAFFDETAIL_MOBILE_NUMBER_ACTION_EMERGENCY_CONTACT_TITLE = "Contact Staff's Emergency Contact";
        public static readonly string ACTIONSHEETVIEW_STAFFDETAIL_MOBILE_NUMBER_ACTION_TITLE = "Contact Staff";
        public static readonly string ACTIONSHEETVIEW_STAFFDETAIL_OPTION_SMS = "SMS";
        public static readonly string ACTIONSHEETVIEW_STAFFDETAIL_OPTION_CALL = "Call";
        /// <summary>
        /// Gallery and Camera are const while File and Image are static readonly, so only the first
        /// two can serve as switch case labels or attribute arguments.
        /// </summary>
        public const string ACTIONSHEETVIEW_PHOTO_OPTION_GALLERY = "Gallery";
        public const string ACTIONSHEETVIEW_PHOTO_OPTION_CAMERA = "Camera";
        public static readonly string ACTIONSHEETVIEW_PHOTO_OPTION_FILE = "File";
        public static readonly string ACTIONSHEETVIEW_PHOTO_OPTION_IMAGE = "Image";

        //LiveOperations Status
        public static readonly string LIVE_OPERATION_UNKNOWN_STATUS_LABEL = "Unknown";
        /// <summary>
        /// Regular literals, so each \n is a line break. These labels span two lines with a space
        /// on each side of the break; the missed-welfare-check label spans three.
        /// </summary>
        public static readonly string LIVE_OPERATION_AWAITING_CLOCK_IN_LABEL = "AWAITING \n CLOCK IN";
        public static readonly string LIVE_OPERATION_MISSED_CLOCK_IN_LABEL = "MISSED \n CLOCK IN";
        public static readonly string LIVE_OPERATION_CLOCKED_IN_LABEL = "CLOCKED \n IN";
        public static readonly string LIVE_OPERATION_CLOCKED_IN_ON_SITE_LABEL = "CLOCKED IN \n ON SITE";
        public static readonly string LIVE_OPERATION_CLOCKED_OUT_LABEL = "CLOCKED \n OUT";
        public static readonly string LIVE_OPERATION_CLOCKED_OUT_OFF_SITE_LABEL = "CLOCKED OUT \n OFF SITE";
        public static readonly string LIVE_OPERATION_CHECKING_WELFARE_LABEL = "CHECKING \n WELFARE";
        public static readonly string LIVE_OPERATION_MISSED_WELFARE_CHECK_LABEL = "MISSED \n WELFARE \n CHECK";

        //Loading screen messages
        public static readonly string LOADING_GENERIC_MESSAGE = "Getting Information...";
        public static readonly string SAVING_GENERIC_MESSAGE = "Saving...";
        public static readonly string LOGIN_GET_ACCESS_TOKEN_MESSAGE = $"Validating Username and Password...";
        public static readonly string LOGIN_GET_USER_INFORMATION_MESSAGE = $"Getting Account Details...";
        public static readonly string LOGIN_GET_USER_ACCOUNTS_MESSAGE = $"Getting User Accounts...";
        public static readonly string LOGIN_GET_COMPANY_CONFIGURATIONS_MESSAGE = $"Getting Company Configurations...";
        public static readonly string LOGIN_GET_VERSION_UPDATE_MESSAGE = $"Checking for Updates...";
        public static readonly string LOGIN_GET_ACTIVE_EMPLOYEES_MESSAGE = $"Getting Active Employees...";
        public static readonly string LOGIN_GET_EMPLOYEE_CONFIG_MESSAGE = $"Getting Employee Configurations...";
        public static readonly string LOGIN_SWITCH_COMPANY_MESSAGE = $"Switching Company...";

        public static readonly string TIMECLOCK_UNSCHEDULED_PSDETAILS = "N/A";
        public static readonly string TIMECLOCK_CLOCK_IN_TIME_LABEL = "Clock In Time";
        public static readonly string TIMECLOCK_CLOCK_OUT_TIME_LABEL = "Clock Out Time";        
        public static readonly string TIMECLOCK_CLOCK_IN_LABEL = "Clock In";
        public static readonly string TIMECLOCK_CLOCK_OUT_LABEL = "Clock Out";
        public static readonly string TIMECLOCK_MANAGER_CLOCK_IN_COMMENT = "Clocked In by manager/admin";
        public static readonly string TIMECLOCK_MANAGER_CLOCK_OUT_COMMENT = "Clocked Out by manager/admin";
        public static readonly string TIMECLOCK_CLOCK_IN_BUTTON_TEXT = "CLOCK IN";
        public static readonly string TIMECLOCK_CLOCK_OUT_BUTTON_TEXT = "CLOCK OUT";
        public static readonly string TIMECLOCK_CLOCK_IN_OUT_BUTTON_TEXT = "CLOCK IN/OUT";
        /// <summary>
        /// In a regular literal '\\' is one backslash, so the stored text is CLOCK IN\OUT. It
        /// differs from CLOCK_IN_OUT_BUTTON_TEXT only by that character in place of '/'.
        /// </summary>
        public static readonly string TIMECLOCK_CLOCK_IN_OUT_ERROR_BUTTON_TEXT = "CLOCK IN\\OUT";

        public static readonly string LOADING_TIMECLOCK_CLOCKINGIN_MESSAGE = "Clocking In...";
        public static readonly string LOADING_TIMECLOCK_START_BREAK_MESSAGE = "Starting Break...";
        public static readonly string LOADING_TIMECLOCK_END_BREAK_MESSAGE = "Ending Break...";        
        public static readonly string LOADING_TIMECLOCK_CLOCKINGOUT_MESSAGE = "Clocking Out...";
        public static readonly string LOADING_TIMECLOCK_GET_USER_LOCATION_PERMISSION_MESSAGE = $"Verfying Location Permission...";
        public static readonly string LOADING_TIMECLOCK_GET_USER_LOCATION_MESSAGE = $"Getting User Location...";
        public static readonly string LOADING_TIMECLOCK_VALIDATE_DATA_MESSAGE = $"Validating Information...";
        public static readonly string LOADING_TIMECLOCK_GET_SITE_INFORMATION_MESSAGE = $"Getting Site Information...";

        public static readonly string LOADING_MYROSTER_GET_SHIFT = "Loading Shift...";
        public static readonly string LOADING_MYROSTER_GET_SHIFTS = "Loading Shifts...";
        public static readonly string LOADING_MYROSTER_CONFIRM_SHIFT = "Confirming Shift...";
        public static readonly string LOADING_MYROSTER_CONFIRM_ALL_SHIFT = "Confirming All Shift...";
        public static readonly string LOADING_MYROSTER_REJECT_SHIFT = "Rejecting Shift...";
        public static readonly string LOADING_MYROSTER_ADD_NOTES = "Adding Notes...";
        public static readonly string ALERTVIEW_NO_LONGITUDE_LATITUDE_AVAILABLE = "Address information not available.";

        public static readonly string LOADING_MYPROFILE_SAVE_USER = "Saving User Information...";
        public static readonly string LOADING_MYPROFILE_LOGOUT = "Logging Out...";

        /// <summary>
        /// Lowercase tag words. Default ordinal comparison distinguishes case, so 'Reload' would
        /// not equal this tag.
        /// </summary>
        public static readonly string NOTIFICATION_RELOAD_TAG = "reload";
        public static readonly string INCIDENT_REPORT_SUBMIT_TAG = "submit";

        public static readonly string LOADING_INCIDENT_PICK_ATTACHMENT_MESSAGE = $"Please pick type of attachment.";
        public static readonly string LOADING_INCIDENT_PHOTO_NOT_SUPPORTED_TITLE = "Not supported";
        public static readonly string LOADING_INCIDENT_PHOTO_NOT_SUPPORTED_MESSAGE = "Your device does not currently support this functionality";
        public static readonly string LOADING_INCIDENT_REQUIRED_FIELDS = $"Please fill up the required fields";

        public static readonly string INCIDENT_NO_REPORT = "No report was submitted on the selected date";
        public static readonly string INCIDENT_REPORT_UPDATE_REPORT_TITLE = "Check Report";

        public static readonly string INCIDENT_REPORT_UPDATE_REPORT_SHARE = "Share";
        public static readonly string INCIDENT_REPORT_UPDATE_REPORT_SHARE_FAILED = "No report data available.";

        /// <summary>
        /// A file name with its .pdf extension already included, so it needs only a folder path in
        /// front of it.
        /// </summary>
        public static readonly string INCIDENT_REPORT_FILE_NAME = "IncidentReport.pdf";
        public static readonly string INCIDENT_REPORT_CREATE_PDF_LOADING = "Creating PDF Report...";

        public static readonly string INCIDENT_REPORT_LOADING_QUESTIONS = "Please wait until all questions are loaded.";
        public static readonly string INCIDENT_REPORT_ATTACHMENT_STILL_UPLOADING_MESSAGE = "Please wait until all attachments are uploaded.";
        public static readonly string INCIDENT_REPORT_ATTACHMENT_FAILED_UPLOAD_MESSAGE = "One of the attachments was not uploaded. Please reupload.";
        /// <summary>
        /// The 5 in this text is literal and does not come from ATTACHMENT_LIMIT_COUNT, so changing
        /// either one leaves the other as it is.
        /// </summary>
        public static readonly string INCIDENT_REPORT_ATTACHMENT_MAX_LIMIT_MESSAGE = "Maximum of 5 attachments only.";

        public static readonly string ALERTVIEW_NO_EMAIL = "The Email field is required.";
        public static readonly string ALERTVIEW_EMAIL_NOT_EXIST = "The user either does not exist or is not confirmed.";
        public static readonly string ALERTVIEW_EMAIL_RESET_TITLE = "Password Reset";
        public static readonly string ALERTVIEW_EMAIL_RESET_MESSAGE = "You should receive an email shortly with a link to reset your password.";
        public static readonly string ALERTVIEW_EMAIL_RESET_STANDARD_LOGIN_NOT_ALLOWED_MESSAGE = "Standard login access not allowed.";
        public static readonly string ALERTVIEW_INVALID_EMAIL = "The Email field is not a valid e-mail address.";

        public static readonly string ALERTVIEW_PENDING_UPLOAD = "Unable to open Report when uploading";
        public static readonly string ALERTVIEW_FAILED_REPORT_STILL_EXISTING = "Leaving the current profile will clear all the unsaved Reports. Proceed?";
        public static readonly string ALERTVIEW_EXISTING_REPORT = "This report has an unsaved copy. Save the previous report before creating new update.";

        /// <summary>
        /// Each push-notification format takes a single {0}. The forms with WAIT_LABEL add a
        /// sentence after it. The success and failure forms below put {0} right after the colon
        /// with no space, so 'R1' gives 'Uploaded Report:R1'.
        /// </summary>
        public static readonly string PUSH_NOTIFICATION_IR_PENDING =  "Sending report : {0}.";
        public static readonly string PUSH_NOTIFICATION_IR_PENDING_WITH_WAIT_LABEL =  "Sending report : {0}. Wait until the app finishes the upload";
        public static readonly string PUSH_NOTIFICATION_IR_PENDING_UPDATE = "Updating report : {0}";
        public static readonly string PUSH_NOTIFICATION_IR_PENDING_UPDATE_WITH_WAIT_LABEL = "Updating report : {0}. Wait until the app finishes the upload";
        public static readonly string PUSH_NOTIFICATION_IR_SUCCESS = "Uploaded Report:{0}";
        public static readonly string PUSH_NOTIFICATION_IR_UPDATE_SUCCESS = "Updated Report:{0}";
        public static readonly string PUSH_NOTIFICATION_IR_FAILED = "Failed Report:{0}";
        public static readonly string PUSH_NOTIFICATION_IR_UPDATE_FAILED = "Failed Update:{0}";
        public static readonly string PUSH_NOTIFICATION_IR_NO_INTERNET = "Incident report : No Internet";

        //Leave Request
        public static readonly string LOADING_DETAILS = "Loading details...";
        public static readonly string LOADING_SAVE_REQUEST = "Sending Request...";
        public static readonly string ALERTVIEW_LEAVE_REQUEST_SUCCESS = "Leave Request Sent.";
        public static readonly string LEAVE_REQUEST_EMPTY = "Please fill up all the fields.";
        public static readonly string LEAVE_UNAVAILABILITY_PREVIOUS_DAYS_DENIED = "Unable to submit Partial Unavailablity for previous days.";
        public static readonly string LEAVE_PARTIAL_UNAVAILABILITY_PREVIOUS_DAYS_DENIED = "Unable to submit Unavailablity for previous days.";

        //Notification
        public static readonly string WELFARE_CHECK_RESPONSE_PUSH_NOTIFICATION_KEY = "pn";
        /// <summary>
        /// The two response keys, 'pn' and 'sms', are short lowercase tokens distinct from each
        /// other. A key therefore names one channel by its exact spelling.
        /// </summary>
        public static readonly string WELFARE_CHECK_RESPONSE_SMS_KEY = "sms";
        /// <summary>
        /// {0} fills the end of the sentence. The apostrophes need no escaping in a regular
        /// literal.
        /// </summary>
        public static readonly string WELFARE_CHECK_MESSAGE = "Click the 'I'm Ok' button to acknowledge the welfare check for {0}";
        public static readonly string WELFARE_CHECK_IM_OK = "I'm Ok";
        public static readonly string WELFARE_CEHECK_NOTIFICATION_BODY = "Respond to Welfare Check";
        public static readonly string WELFARE_CHECK_NO_ACTIVE_REQUEST = "There is no active request.";
        public static readonly string WELFARE_CHECK_ERROR_DETAILS = "An error occured while getting the Welfare Check details.";
        public static readonly string WELFARE_CHECK_NO_LIST_MESSAGE = "No Welfare Check details";
        public static readonly string WELFARE_CHECK_NO_RESPONSE_MESSAGE = "No Response";
        public static readonly string WELFARE_CHECK_OK_RESPONSE_MESSAGE = "Responded OK";

        //Notification
        //Compliance Renewal
        public static readonly string COMPLIANCE_RENEWAL_REQUEST_MESSAGE = "You have {0} new Compliance request/s.";
        public static readonly string COMPLIANCE_RENEWAL_CLOSE = "Close";
        public static readonly string COMPLIANCE_RENEWAL_ACCESS = "Submit Now";
        /// <summary>
        /// Const, so these statuses can be switch case labels. 'Rejected' also equals
        /// Schedule.REJECTED_STATUS and 'Submitted' equals INCIDENT_REPORT_SUBMITTED_REPORT_STATUS,
        /// so equal text from different features compares equal.
        /// </summary>
        public const string COMPLIANCE_RENEWAL_STATUS_REJECTED = "Rejected";
        public const string COMPLIANCE_RENEWAL_STATUS_APPROVED = "Approved";
        public const string COMPLIANCE_RENEWAL_STATUS_SUBMITTED = "Submitted";
        public const string COMPLIANCE_RENEWAL_STATUS_FOLLOW_UP = "Follow up";
        public const string COMPLIANCE_RENEWAL_STATUS_REQUESTED = "Requested";
        public const string COMPLIANCE_RENEWAL_STATUS_EXPIRED = "Expired";
        public const string COMPLIANCE_RENEWAL_STATUS_WILL_EXPIRE = "Expiring soon";
        public const string INCIDENT_REPORT = "Incident report";
        public const string COMPLIANCE_RENEWAL_MISSING_REFERENCE_NUMBER = "Reference number is required.";
        public const string COMPLIANCE_RENEWAL_MISSING_ATTACHMENT = "Attachment is required.";
        public const string COMPLIANCE_RENEWAL_MISSING_CORRECT_DESCRIPTION = "Please select an appropriate Description.";
        public const string COMPLIANCE_RENEWAL_TAP_TO_ADD_DESCRIPTION = "Tap to Change Decription";
        public const string COMPLIANCE_RENEWAL_ALREADY_SUBMITTED_REQUEST = "Already submitted request.";

        //VariousText
        public const string DEFAULT_SITE_SELECT_TEXT = "Select Site";
        public const string DEFAULT_STAFF_NAME_TEXT = "--- Select Staff ---";
        public static readonly string BACK_BUTTON_TITLE = "Back";
        public static readonly string ADD_BUTTON_TITLE = "Add";
        public static readonly string SAVE_BUTTON_TITLE = "Save";

        //PatrolActivity
        public const string PATROL_SITE_TAB_NAME = "Patrol Sites";

        //Loading Screens
        public static readonly string LOADING_START_PATROL_ACTIVITY_MESSAGE = "Starting Patrol Activity...";
        public static readonly string LOADING_END_PATROL_ACTIVITY_MESSAGE = "Ending Patrol Activity...";

        //Button titles
        public static readonly string MOBILETIMECLOCK_BUTTON_CLOCKINOUT_TITLE = "CLOCK IN/OUT";

        //Analytics
        public static readonly string ANALYTICS_METHOD_KEY = "Method_Name";
        public static readonly string ANALYTICS_MOBILETIMECLOCK_CLOCKIN_SUCCESS_KEY = "MobileTimeClockClockInSuccess";
        public static readonly string ANALYTICS_MOBILETIMECLOCK_CLOCKOUT_SUCCESS_KEY = "MobileTimeClockClockOutSuccess";
        public static readonly string ANALYTICS_MOBILETIMECLOCK_CLOCKIN_FAILED_KEY = "MobileTimeClockClockInFailed";
        public static readonly string ANALYTICS_MOBILETIMECLOCK_CLOCKOUT_FAILED_KEY = "MobileTimeClockClockOutFailed";
        public static readonly string ANALYTICS_MOBILETIMECLOCK_OUTOFRANGE_FAILED_KEY = "MobileTimeClockOutOfRangeFailed";
        public static readonly string ANALYTICS_MOBILETIMECLOCK_ISMOCKLOCATION_KEY = "MobileTimeClockUsingMockLocation";

        public static readonly string ANALYTICS_API_V2_LOGIN_SUCCESS_KEY = "ApiV2AuthenticationSuccess";
        public static readonly string ANALYTICS_API_V2_LOGIN_FAILED_KEY = "ApiV2AuthenticationFailed";
        public static readonly string ANALYTIC_INCIDENT_REPORT_LOCATION = "PositionCheck";

        //Incident Report feature
        public static readonly string ANALYTIC_INCIDENT_REPORT_COMPLIANCE_TEMPLATE = "ComplianceTemplate";
        public static readonly string ANALYTIC_INCIDENT_REPORT_PDF = "IncidentReportReportPdf";

        //Policy Document feature
        public static readonly string ANALYTIC_POLICY_DOCUMENT_TEMPLATE = "PolicyDocumentTemplate";

        //MenuIcons
        public static readonly string ADD_ICON = "icon_upload.png";
        public static readonly string ADD_FILE = "icon_file.png";
        public static readonly string ICON_OPTION = "icon_options.png";

        //Permission Request
        public static readonly string ALERTVIEW_CAMERA_PERMISSION_NEEDED_MESSAGE = $"Before you continue, GUARDHOUSE needs to access your Camera. Turn on Camera Services in your device settings.";

        //Push notification 
        public static readonly string PUSH_NOTIFICATION_STATUS_RECEIVED = "received";
        /// <summary>
        /// Sound file names with their .wav extension included; the three names are distinct.
        /// </summary>
        public static readonly string PUSH_NOTIFICATION_CUSTOM_SOUND_NAME = "coins.wav";
        public static readonly string PUSH_NOTIFICATION_WELFARE_CHECK_SOUND_NAME = "welfare_check.wav";
        public static readonly string PUSH_NOTIFICATION_WELFARE_CHECK_MANAGER = "welfare_check_manager.wav";

        //Subcontractor
        public static readonly string SUBCONTRACTOR_NO_MASTER_LICENCE_MESSAGE = "No inputted licence";

        //freshchat
        public const string FRESHCHAT_MESSAGE_TYPE_NORMAL = "normal";
        public const string FRESHCHAT_MESSAGE_TYPE_SYSTEM = "system";
        /// <summary>
        /// Same text as the message-type 'system' just above. Both are const, so they cannot be two
        /// case labels in one switch, and a value of 'system' alone does not tell which of the two
        /// it is.
        /// </summary>
        public const string FRESHCHAT_ACTOR_TYPE_SYSTEM = "system";
        public const string FRESHCHAT_ACTOR_TYPE_AGENT = "agent";
        public const string FRESHCHAT_ACTOR_TYPE_USER = "user";
        public const string FRESHCHAT_AGENT_ROLE_OWNER = "owner";
        public const string FRESHCHAT_INITIAL_MESSAGE_TAG = "initial";
        public static readonly string FRESHCHAT_REMINDER_TITLE = "Reminder";
        public static readonly string FRESHCHAT_REMINDER_BODY = "Please keep the app open. Restarting the app will create a new conversation thread to the support team.";
        /// <summary>
        /// The five in this text is literal and is not taken from ATTACHMENT_LIMIT_COUNT or any
        /// other field.
        /// </summary>
        public static readonly string FRESHCHAT_ATTACHMENT_LIMIT = "Can only add 5(five) attachments per message.";

        //MultiContractor
        public static readonly string ALERTVIEW_LICENCE_CHARACTER_COUNT_EXCEED_MESSAGE = "Licence number must be 16 numeric character.";

        //Tabbed View Constants
        public const string TABBED_VIEW_EMPTY = "Empty Views";
        public const string TABBED_VIEW_EMPTY_ACTIVE = "Provide a view";
        /// <summary>
        /// Holds 'normal', the same text as the chat message type 'normal' above, though the two
        /// fields are unrelated in code.
        /// </summary>
        public const string TABBED_VIEW_MULTIPLE_ACTIVE = "normal";

        //Schedule CONSTANTS

        public const string ALERTVIEW_SCHEDULE_SAVE_SUCCESS_MESSAGE = "Successfully saved employee shift";
        public const string ALERTVIEW_SCHEDULE_DELETE_SUCCESS_MESSAGE = "Successfully deleted employee shift";
        public const string ALERTVIEW_SCHEDULE_PUBLISH_SUCCESS_MESSAGE = "Successfully published shift/s";
        public const string ALERTVIEW_SCHEDULE_SAVE_FAILED_MESSAGE = "Saving of shift failed";
        public const string ALERTVIEW_SCHEDULE_DELETE_FAILED_MESSAGE = "Deleting of shift failed";
        public const string ALERTVIEW_SCHEDULE_SITE_NOT_FOUND_MESSAGE = "Site not found";
        public const string ALERTVIEW_SCHEDULE_NO_SITE_SELECTED_MESSAGE = "No site selected";
        public const string ALERTVIEW_SCHEDULE_SHARE_SUCCESS_MESSAGE = "Successfully shared shifts";
        public const string ALERTVIEW_SCHEDULE_SHARE_FAILED_MESSAGE = "Sharing of shifts failed";
        public const string ALERTVIEW_SCHEDULE_NO_SELECTED_SHIFT_TO_PUBLISH_FAILED_MESSAGE = "Select at least one item to publish";
        public const string ALERTVIEW_SCHEDULE_NO_SELECTED_SHIFT_TO_SHARE_FAILED_MESSAGE = "No shifts selected";

        public const string SAVE_SHIFT_LOADING_MESSAGE = "Saving shift...";
        public const string UPDATE_SHIFT_LOADING_MESSAGE = "Updating shift...";
        public const string DELETE_SHIFT_LOADING_MESSAGE = "Deleting shift...";
        public const string FETCH_SHIFT_INITIAL_DETAIL_LOADING_MESSAGE = "Getting initial details...";

        public const string DAYNOTE_SAVE_LOADING_MESSAGE = "Saving day note...";
        public const string DAYNOTE_UPDATE_LOADING_MESSAGE = "Updating day note...";
        public const string DAYNOTE_DELETE_LOADING_MESSAGE = "Deleting day note...";
        public const string DAYNOTE_FETCHING_LOADING_MESSAGE = "Getting day notes...";

        public const string PUBLISH_SHIFT_LOADING_EMPLOYEES_LOADING_MESSAGE = "Loading Employees...";
        public const string PUBLISH_SHIFT_PUBLISHING_SHIFTS_LOADING_MESSAGE = "Publishing shifts...";

        public const string SHARE_SHIFT_GET_SHIFTS_LOADING_MESSAGE = "Getting Shifts to be Share...";
        public const string SHARE_SHIFT_SEND_SHIFTS_LOADING_MESSAGE = "Sharing Shifts...";

        public const string STAFF_SELECTION_SUBCONTRACTOR_TITLE = "Subcontractor";
        public const string STAFF_SELECTION_PREFERRED_TITLE = "Preferred";
        public const string STAFF_SELECTION_BLACKLISTED_TITLE = "Blacklisted";
        public const string STAFF_SELECTION_OTHER_TITLE = "Others";
        public const string STAFF_SELECTION_COMPLIANT_TITLE = "Matched / Compliant";
        public const string STAFF_SELECTION_NON_COMPLIANT_TITLE = "Matched / Non Compliant";

        /// <summary>
        /// Three placeholders: 'Monday', '09:00' and '17:00' give '(Monday) 09:00 - 17:00'.
        /// DateTime arguments would print in the culture's default pattern, since the placeholders
        /// carry no format specifier.
        /// </summary>
        public const string SHIFT_DETAIL_FORMAT = "({0}) {1} - {2}";
        /// <summary>
        /// Full day name from the formatting culture, such as Monday under English cultures. The
        /// 'ddd' in DEFAULT_ROW_DAY_FORMAT gives the abbreviation instead.
        /// </summary>
        public const string SHIFT_DETAIL_DAY_FORMAT = "dddd";
        /// <summary>
        /// {0} begins the sentence, before ' has non compliant renewal/licence.'.
        /// </summary>
        public const string SHIFT_NON_COMPLIANT_UPDATE_WARNING = "{0} has non compliant renewal/licence. The changes will be updated.";
        public const string SHIFT_NON_COMPLIANT_UPDATE_ACCEPT = "Save and Unpublish";

        public const string SHIFT_COUNT_DETAIL_MESSAGE = "Shift to publish : {0}";
        public const string SHIFT_ROLE_TEMPLATE_REQUIREMENT = "Your access level does not meet the requirement to update the Role template.";

        public const string SHIFT_APPROVE_OVERTIME_UNSUCCESSFUL = @"Incorrect password.";
        /// <summary>
        /// Keeps a trailing space after the formatted {0}.
        /// </summary>
        public const string SHIFT_MAX_HOURS_EXCEEDS = "Exceeds total Maximum hour : {0} ";
        public const string SHIFT_EXCESS_HOURS = "Excess Hours : {0}";

        public const string SHIFT_MAX_HOURS_ALERT_TITLE = "Maximum Hours Warning";
        /// <summary>
        /// Two placeholders, in order. 38 and 40.5 give 'Staff member has exceeded 38 hour(s) :
        /// 40.5 hour(s)', though under a culture using ',' for decimals 40.5 prints as 40,5. The
        /// publish warning below takes its two arguments in the same order.
        /// </summary>
        public const string SHIFT_MAX_HOURS_ALERT_MESSAGE = "Staff member has exceeded {0} hour(s) : {1} hour(s)"; 
        public const string SHIFT_PUBLISH_WARNING_ALERT_TITLE = "Publish Warning";
        public const string SHIFT_PUBLISH_WARNING_ALERT_MESSAGE = "Staff member has exceeded {0} hour(s) : {1} hour(s) that will prevent their shifts being published";

        //Policy Statement
        public const string POLICY_STATEMENT = "I agree that I have been provided, read and understood all policies and procedures required for my shift.";

        /// <summary>
        /// Configuration key names, reached as Constants.CompanyConfiguration.X. The first four are
        /// const and the rest static readonly, so only the first four can be switch case labels.
        /// Every key is a distinct PascalCase word with no spaces.
        /// </summary>
        public static class CompanyConfiguration
        {
            public const string SHOW_RUNSHEETS_ONLY = "ShowRunsheetsOnly";
            public const string MOBILE_PATROL_CLOCK_IN_REQUIRED_ENABLE = "MobilePatrolClockInEnabled";
            public const string WAGE_ADVANCEMENT_ENABLED = "EnableWageAdvancement";
            public const string PATROL_FEATURE_ENABLED = "EnablePatrolFeature";
            public static readonly string ENABLE_CUSTOM_PUBLISHED_SHIFT_EMAIL = "EnableCustomPublishedShiftEmail";
            public static readonly string CUSTOM_PUBLISHED_SHIFT_EMAIL_MESSAGE = "CustomPublishedShiftEmailMessage";
            public static readonly string CALL_OUT_DOCKET_NUMBER_ENABLED = "CallOutDocketNumberEnabled";
            public static readonly string EMPLOYEE_DOCUMENT_DOWNLOAD_ENABLED = "EmployeeDocumentDownloadEnabled";
            public static readonly string SUBMIT_BANK_DETAILS_THRU_MOBILE_ENABLED = "SubmitBankDetailsThruMobileAppEnabled";
            public static readonly string ENABLE_OVERTIME_LOCK = "EnableOvertimeLock";
            public static readonly string SHOW_OVERTIME_WARNING = "ShowOvertimeWarning";
        }
        /// <summary>
        /// Runsheet statuses and texts. The first four statuses are single PascalCase words, while
        /// the 'Complete' and 'Current Site' values below contain spaces, so exact comparison
        /// cannot confuse one group with the other.
        /// </summary>
        public static class RunsheetConstants
        {
            public const string NOT_STARTED_STATUS = "NotStarted";
            public const string INPROGRESS_STATUS = "InProgress";
            public const string COMPLETED_STATUS = "Completed";
            public const string CANCELLED_STATUS = "Cancelled";
            /// <summary>
            /// Lowercase 'anytime', unlike the PascalCase statuses above; exact ordinal comparison
            /// would not match 'Anytime'.
            /// </summary>
            public const string ANYTIME_VISIT_TYPE = "anytime";
            public const string ALARM_COMPLETE_STATUS = "Alarm Complete";
            public const string VISIT_COMPLETE_STATUS = "Visit Complete";
            public const string CURRENT_SITE_STATUS = "Current Site";
            /// <summary>
            /// Two placeholders: 2 and 5 give '2 of 5'.
            /// </summary>
            public static readonly string RUNSHEET_VISIT_COUNT_STATUS = "{0} of {1}";
            public static readonly string ALERTVIEW_HAS_EXISTING_PATROL_MESSAGE = "You have existing patrol, Finished first existing patrol before ending this runsheet";
        }
        //Patrol
        public const string MY_SITES_TAB_NAME = "My Sites";
        public const string SITE_TAB_NAME = "Sites";
        public const string ALERTVIEW_NOT_ON_SITE_PATROL_ACTIVITY_MESSAGE = "You must be on site to do patrol";

        // NFC QR Code
        public const string NFC_NOT_ENABLED = "NFC Scan is not enabled";
        public const string NFC_NOT_AVAILABLE = "Device does not support NFC Scan.";
        public const string NFC_QRCODE_SELECT = "Select scanning option.";
        /// <summary>
        /// The standard MIME type for plain text, in lowercase.
        /// </summary>
        public const string NFC_MIMETYPE_TEXT = "text/plain";
        public const string NFC_CHECKPOINT_SCAN_SUCCESS_TITLE = "Checkpoint Scan Successful";
        public const string NFC_CHECKPOINT_SCAN_SUCCESS_MESSAGE = "Would you like to add a note?";
        public const string NFC_DETAIL_INVALID = "Scanned NFC is invalid.";
        public const string NFC_DETAIL_INACTIVE = "Scanned NFC is Inactive.";
        public const string NFC_DETAILS_LOADING = "Validating NFC Tag...";
        public const string NFC_ADD_CHECKPOINT_LOADING = "Adding Checkpoint Details...";
        public const string NFC_NOT_FOUND = "No NFC tag found.";
        /// <summary>
        /// {0} sits mid-sentence after 'tag ', and its argument is inserted as given.
        /// </summary>
        public const string NFC_NO_RECORD_AVAILABLE = "This NFC tag {0} has not been setup for your company.";
        public const string NFC_INVALID_SERIAL_NUMBER = "Invalid NFC Serial.";
        public const string NFC_INVALID_SITE = "Invalid Site Location.";
        public const string NFC_DIFFERENT_SERIAL_WARNING = "Scanned NFC Tag Id is different from current Checkpoint Setup Serial Number. Scan again to overwrite existing Set Up.";
        public const string NFC_OVERWRITE_BUTTON = "Overwrite NFC Tag";
        public const string NFC_DIFFERENT_APPROVED_SERIAL_WARNING = "Scanned NFC Tag is not same as the previously approved NFC Tag. Would you like to proceed?";
        public const string NFC_SCAN_REASON_PUBLISH = "Scan NFC to Setup Tag to the Checkpoint Site.";
        public const string NFC_SCAN_REASON_GET_SERIAL_NUMBER = "Scan NFC to get the Tag Id.";
        public const string NFC_SETUP_NOT_SUPPORTED = "Writing tag is not supported on this device.";
        public const string NFC_ADD_CHECKPOINT_SUCCESS = "Site Checkpoint successfully added.";
        public const string NFC_UPDATE_CHECKPOINT_SUCCESS = "Site Checkpoint successfully updated.";
        /// <summary>
        /// {0} ends the message, after 'Please update Checkpoint '. NFC_UNFINISHED_NFC_TAGGING
        /// below has the same ending.
        /// </summary>
        public const string NFC_UNMATCHED_NFC_ID = "Succesfully added Site Checkpoint but failed to write NFC Tag, the added Tag Id is not matched with the Scanned NFC Tag. Please update Checkpoint {0}";
        public const string NFC_UNFINISHED_NFC_TAGGING = "Succesfully added Site Checkpoint but not yet tagged with the NFC. Please update Checkpoint {0}";
        public const string NFC_PROVIDE_SITE_LOCATION_NAME = "Provide Checkpoint Name.";
        public const string NFC_PROVIDE_SITE_TAG_ID = "Provide NFC Tag Id.";
        public const string NFC_RESTRICT_QR = "Unable to Setup QR Checkpoint. Select item with NFC Checkpoint mode.";
        public const string NFC_DUPLICATE_NFC_SERIAL_WARNING_UPDATE = "NFC Tag ID has a duplicate. Would you like to update existing Site Checkpoint and detach the other duplicates?";
        public const string NFC_DUPLICATE_NFC_SERIAL_WARNING_ADD = "NFC Tag ID has a duplicate. Would you like to add the new Site Checkpoint and detach the other duplicates?";
        public const string NFC_OVERWRITE_DUPLICATE_BUTTON = "Detach Duplicate";
        public const string NFC_NFC_UNABLE_TO_START = "An error occured while starting the NFC scan. Please try again.";
        public const string NFC_NFC_UNABLE_TO_STOP = "An error occured while closing the NFC scan. Please try again.";
        public const string NFC_UPDATE_WITH_SCAN_LABEL = "Scan NFC Tag to update";
        public const string NFC_UPDATE_SCAN_LABEL = "Update Checkpoint";
        /// <summary>
        /// {0}, then a space and a one-letter suffix: 3 gives '3 S' here and '3 P' with the patrol
        /// form. The error form is a bare 'E' with no count and no placeholder.
        /// </summary>
        public const string NFC_SCAN_DETAIL_SITE = "{0} S";
        public const string NFC_SCAN_DETAIL_PATROL = "{0} P";
        public const string NFC_SCAN_DETAIL_ERROR = "E";
        public const string SCAN_NFC = "Scan NFC";
        public const string SCAN_QR = "Scan QR";
        public const string SCAN_NFC_AND_QR = "QR / NFC";
        /// <summary>
        /// Type tokens 'QR' and 'NFC' are uppercase and differ from button captions such as 'Scan
        /// QR', so a caption cannot stand in for a type token.
        /// </summary>
        public const string SCAN_CHECKPOINT_TYPE_QR = "QR";
        public const string SCAN_CHECKPOINT_TYPE_NFC = "NFC";

        public const string MISSING_DEVICE_COORDINATES = "Unable to find accurate location. Please try again.";

        //Select Customer Select
        public const string SELECT_CUSTOMER_SCHEDULE_TITLE = "Select a Schedule";
        public const string SELECT_CUSTOMER_TIMESHEET_TITLE = "Select a Timesheet Customer";
        public const string SELECT_CUSTOMER_DEFAULT_TITLE = "Select a Customer";

        /// <summary>
        /// Lowercase direction words 'in' and 'out'.
        /// </summary>
        public const string PATROL_SITE_IN = "in";
        public const string PATROL_SITE_OUT = "out";

        public const string PATROL_FEATURE_NFC_QR_DISABLED_MESSAGE = "NFC and QR is disabled in Company Settings";
        /// <summary>
        /// A fixed five asterisks, so the shown mask has the same length whatever the length of the
        /// value it hides.
        /// </summary>
        public const string PATROL_FEATURE_ENCODED_SITE_CODE_TEXT = "*****";
        public const string PATROL_FEATURE_ALARM_CONTACT_TYPE_TEXT = "Alarm Company";
        public const string PATROL_FEATURE_MONITORING_CONTACT_TYPE_TEXT = "Monitoring Company";
        public const string PATROL_FEATURE_CALLOUT_CONTACT_TYPE_TEXT = "Call Out Contacts";
        /// <summary>
        /// Icon names here carry no file extension, unlike the .png names in the photo-path group
        /// above.
        /// </summary>
        public const string PATROL_FEATURE_ICON_ALARM_PATH = "icon_alarm";
        public const string PATROL_FEATURE_ICON_MONITORING_PATH = "icon_monitoring";
        public const string PATROL_FEATURE_ICON_CALLOUT_PATH = "icon_contact";
        public const string PATROL_FEATURE_ICON_EYE_OPEN_PATH = "icon_eye_open";
        public const string PATROL_FEATURE_ICON_EYE_CLOSE_PATH = "icon_eye_close";
        public const string PATROL_END_CONFIRMATION_MESSAGE = "Are you sure you want to end this runsheet?";

        //Customer
        public const string ALERTVIEW_CUSTOMER_HAS_NO_SITE_MESSAGE = "No site for selected customer";

        //Security license
        public const string SECURITY_LICENSE_INFO = "The list will show the licences that requires action.";
        public const string SECURITY_TYPE_UK = "Licence Type";
        public const string SECURITY_TYPE_AU = "State";
        /// <summary>
        /// Const 16. ALERTVIEW_LICENCE_CHARACTER_COUNT_EXCEED_MESSAGE states 16 as literal text, so
        /// changing this value does not change that message.
        /// </summary>
        public const int SECURITY_TYPE_UK_CHARACTER_COUNT = 16;

        //Employee Renewal
        public const string EMPLOYEE_RENEWAL_PAST_DUE_DATE = "Past Due Date";
        public const string EMPLOYEE_RENEWAL_TODAY = "Today";

        //Wage advancement
        public static class ActionLog
        {
            public static readonly string WAGE_ADVANCEMENT_BUTTON_TAPPED = "WageAdvancementButtonTapped";
        }

        #region DigitalOccurrenceLog
        /// <summary>
        /// Groups occurrence-log texts, two negative int offsets, a two-part PDF file-name format
        /// and a compact date pattern under Constants.DigitalOccurrenceLog.
        /// </summary>
        public static class DigitalOccurrenceLog
        {
            public static readonly string INCIDENT_REPORT_DIGITAL_OCCURENCE = "Occurence Logs";
            public static readonly string INCIDENT_REPORT_DIGITAL_OCCURENCE_EDIT_NOT_ALLOWED = "Editing a Digital Occurrence Log Report is not allowed.";
            /// <summary>
            /// Negative, so adding it to a date as days, for example with AddDays, moves three days
            /// back: a start on day 5 becomes day 2 of the same month.
            /// </summary>
            public static readonly int DEFAULT_REPORT_OCCURENCE_DAY_START = -3;
            public static readonly string DIGITAL_OCCURRENCE_FAILED_MESSAGE = "Failed to upload Report from Site {0} at {1}. Please Tap this message or tap 'Add' to resend.";
            /// <summary>
            /// Also negative; applied as days it reaches thirty days back, ten times the -3 above.
            /// </summary>
            public static readonly int DIGITAL_OCCURRENCE_MINIMUMDATE_RANGE = -30;
            /// <summary>
            /// Two placeholders joined by a hyphen, with .pdf appended: 'SiteA' and '07Sep5' give
            /// 'SiteA-07Sep5.pdf'. string.Format does not remove characters such as '/', so an
            /// argument built with a slash date pattern would put a folder separator into the name.
            /// </summary>
            public static readonly string DIGITAL_OCCURRENCE_PDF_NAME = "{0}-{1}.pdf";
            /// <summary>
            /// Compact pattern: dd is the two-digit day, MMM the culture's short month name, and a
            /// single y the year without century or leading zero. A year ending in 05 therefore
            /// prints as 5, and one ending in 25 as 25.
            /// </summary>
            public static readonly string DIGITAL_OCCURRENCE_REPORT_DATE_FORMAT = "ddMMMy";
        }
        #endregion
        #region OfferShift
        public static class OfferShift
        {
            public static readonly string MAXIMUM_HOURS_EXCEEDED_MESSAGE = $"You cannot accept this shift as it will exceed your maximum hours this week";
            /// <summary>
            /// The $ prefix turns {{0}} into a literal {0}, so the stored text can go on to
            /// string.Format: 3 gives 'You cannot accept this shift as it will have 3 overtime
            /// hours'. Without the doubled braces, $ would interpolate the number 0 itself and
            /// leave no placeholder.
            /// </summary>
            public static readonly string OVERTIME_HOURS_EXCEEDED_MESSAGE = $"You cannot accept this shift as it will have {{0}} overtime hours";
            public static readonly string INVALID_COMPLIANCE_ITEM_MESSAGE = "You cannot accept this shift as a compliance item will be invalid when this shift occurs";

            public static readonly string NO_OFFERED_SHIFTS_AVAILABLE_MESSAGE = $"No Offered Shifts available right now.";
            public static readonly string ALL_OFFERED_SHIFTS_TAKEN_MESSAGE =  $"All of the offered shifts for this week have been taken.";

            public static readonly string CLAIM_SHIFT_BUTTON = "Claim Shift";
            public static readonly string REQUEST_SHIFT_BUTTON = "Request Shift";

            
        }
        #endregion
        #region SelfEmployed
        public static class SelfEmployed
        {
            /// <summary>
            /// Three placeholders: {0} and {1} around ' - ', then a space and {2}. 'A', 'B' and 'C'
            /// give 'A - B C'.
            /// </summary>
            public static readonly string INVOICE_PERIOD_FORMAT = "{0} - {1} {2}";
            public static readonly string SUCCESS_INVOICE_GENERATION_MESSAGE = "Invoice Successfully created. Do you want to create PDF?";
            public static readonly string CONFIRMATION_ACCEPTANCE_ERROR_MESSAGE = $"Please tap the Confirmation Checkbox to continue.";
            public static readonly string MISSING_SIGNATURE = $"Please provide a signature to continue";

            public static readonly string INVOICE_PERIOD_TITLE = "Invoice Period";
            public static readonly string GENERATED_INVOICES_TITLE = "Invoices";
            public static readonly string MYPROFILE_CELL_NAME = "Timesheets - Invoices";
            public static readonly string ACKNOWLEDGEMENT_MESSAGE = $"I confirm that I have worked at the above locations on a self-employed basis and take full responsibility of my Tax & National Insurance contributions.";
            public static readonly string MISSING_PAYCALENDAR = $"Missing Pay calender";
            public static readonly string NO_GENERATED_REPORT_MESSAGE = $"No report data available.";
            /// <summary>
            /// One placeholder inside a file name that already has a space and the .pdf extension:
            /// 42 gives 'Invoice 42.pdf'.
            /// </summary>
            public static readonly string REPORT_FILE_NAME = "Invoice {0}.pdf";
        }

        #endregion

        #region BankTaxDetail
        /// <summary>
        /// Label and placeholder pairs for two bank-code styles, BSB number and sort code. All four
        /// are const.
        /// </summary>
        public static class BankTaxDetail
        {
            public const string BSB_NUMBER_LABEL = "BSB Number";
            public const string SORT_CODE_LABEL = "Sort Code";

            public const string BSB_NUMBER_PLACEHOLDER = "Insert BSB Number";
            public const string SORT_CODE_PLACEHOLDER = "Insert Sort Code Number";
        }
        #endregion

        #region UK Leave Cycle
        public const string UK_LEAVE_FIXED_TYPE = "Fixed Leave Balance";
        public const string UK_LEAVE_ACCRUED_TYPE = "Accrued Leave Balance";
        /// <summary>
        /// Unit words 'Days' and 'Hours', in plural only. Unlike MINUTE and MINUTES, there is no
        /// singular form here.
        /// </summary>
        public const string LEAVE_DAY_UNIT = "Days";
        public const string LEAVE_HOUR_UNIT = "Hours";
        public const string LEAVE_BALANCE_TEXT = "Leave Balance";
        #endregion

        #region messagingCenterKey
        /// <summary>
        /// Members take implicit values 0 to 10 in declaration order. Inserting or reordering
        /// members changes the numeric value of every later one.
        /// </summary>
        public enum MessagingCenterKey
        {
            /// <summary>
            /// First member, value 0. As the default of an enum, an unassigned MessagingCenterKey
            /// field also reads as this member.
            /// </summary>
            SliderTimeClockUpdate,
            DeviceSessionExpired,
            ScheduleShiftUpdate,
            SharedShiftUpdate,
            IncidentReportSuccessUI,
            IncidentReportProgress,
            IncidentReportFailedUI,
            WelfareCheckEntry,
            IncidentReportOpenFailedReport,
            MobiletimeClockDetached,
            ForceClockOutPopped,
            UpdateScheduleConflicts,
            UpdateShiftSharingCopyState,
            DashboardLoad,
            /// <summary>
            /// Last of fifteen members, so its implicit value is 14. A member added after it gets
            /// 15 without shifting anything, while one inserted before it shifts this value and
            /// every member after the insertion point.
            /// </summary>
            COMPLIANCE_FORM
        }
        #endregion

        #region Offsite
        public static class Offsite
        {
            /// <summary>
            /// Both are const ints, copied into callers at compile time. The threshold is twice the
            /// allowance, 2000 against 1000, and neither name states a unit.
            /// </summary>
            public const int MAX_DISTANCE_THRESHOLD = 2000;
            public const int MAX_DISTANCE_ALLOWANCE = 1000;
        }
        #endregion

        #region OnBoarding
        public static class OnBoarding
        {
            public const string ONBOARDING_MESSAGE = "You have new Onboarding request.";
            /// <summary>
            /// Four placeholders, with {0} directly before 'mvc/', so the base passed as {0} must
            /// end in '/'. As with PREVIEW_URL, arguments are inserted without URL escaping.
            /// </summary>
            public const string ONBOARDING_PROCESS_LINK = "{0}mvc/workflow?employeeId={1}&companyId={2}&fileViewingKey={3}";
        }
        #endregion
        #region Schedule
        public static class Schedule
        {
            /// <summary>
            /// Three shift statuses. 'Rejected' equals COMPLIANCE_RENEWAL_STATUS_REJECTED, so the
            /// same text appears in two features.
            /// </summary>
            public const string CONFIRMED_STATUS = "Confirmed";
            public const string REJECTED_STATUS = "Rejected";
            public const string UNCONFIRMED_STATUS = "Unconfirmed";
            /// <summary>
            /// Two placeholders: 'Manager' and 'Unavailable' give 'Last Rejected by Manager :
            /// Unavailable'.
            /// </summary>
            public const string REJECTION_REASON = "Last Rejected by {0} : {1}";

            public const string AUTO_PUBLISH_SITE_WARNING = "Auto-publishing is configured for this site. All shifts will come from customer account.";
            public const string PICK_STAFF_NOT_ALLOWED = "Auto-publishing is configured for this site. Please select specific staff.";
            /// <summary>
            /// Ends in a space, so text can follow it directly. AUTO_PUBLISH_COUNT_MESSAGE below
            /// instead begins with a space, for appending after a count.
            /// </summary>
            public const string AUTO_PUBLISH_EDIT_NOT_ALLOWED_MESSAGE = "Auto-publishing is configured for this site. ";
            public const string AUTO_PUBLISH_EDIT_NOT_ALLOWED_TITLE = "Editing is not allowed";
            /// <summary>
            /// Starts with a space and holds one placeholder: 2 gives ' in total with 2
            /// auto-publish'.
            /// </summary>
            public const string AUTO_PUBLISH_COUNT_MESSAGE = " in total with {0} auto-publish";

            /// <summary>
            /// Four placeholders, and {3} follows {2} with no separator, so any space must come
            /// from {3} itself. 'A', 'B', 4 and ' in total with 1 auto-publish' give 'A B (Shift
            /// Count : 4 in total with 1 auto-publish)', and an empty {3} gives 'A B (Shift Count :
            /// 4)'.
            /// </summary>
            public const string SUBCON_PUBLISH_MESSAGE = "{0} {1} (Shift Count : {2}{3})";
        }
        #endregion
        #region WageAdvancement
        public static class WageAdvancement
        {
            public const string WAGE_ADVANCEMENT_TABBED_TITLE = "Wage Advancement";
            public const string WITHDRAW_TABBED_TITLE = "Withdraw";
            public const string HISTORY_TABBED_TITLE = "History";
        }
        #endregion
    }
}
