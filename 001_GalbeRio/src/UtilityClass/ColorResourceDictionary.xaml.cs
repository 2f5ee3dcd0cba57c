/*
 * Defines the app's shared color palette as a XAML-backed resource dictionary. The constructor
 * first fills public read-only Color fields from hex strings, then loads the XAML part, then
 * writes entries into itself by string key. Most entries reuse those palette fields, and a few
 * take literal or built-in colors. The static string constants hold key names, so other code can
 * look up the same entries without repeating the literals.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalbeRio.UtilityClass
{
	public partial class ColorResourceDictionary : ResourceDictionary
	{
		#region Key Constant Variables

		/// <summary>
		/// Each constant is a dictionary key that the constructor writes under. Most constants
		/// equal their own name, but the three licence-status constants hold the palette names
		/// instead.
		/// </summary>
		public static readonly string ButtonBackgroundColorProperty = "ButtonBackgroundColor";
        public static readonly string InCompleteBackgroundColor = "InCompleteBackgroundColor";
		public static readonly string ActivityIndicatorDarkColor = "ActivityIndicatorDarkColor";
		public static readonly string ActivityIndicatorLightColor = "ActivityIndicatorLightColor";
		public static readonly string LoadingMessageDarkColor = "LoadingMessageDarkColor";
		public static readonly string LoadingMessageLightColor = "LoadingMessageLightColor";
		public static readonly string WeekPickerDisplayBackgroundColor = "WeekPickerDisplayBackgroundColor";
		public static readonly string FloatingCardListViewBackgroundColor = "FloatingCardListViewBackgroundColor";
		/// <summary>
		/// The key here is "RedAccentColor", so the entry is stored and must be looked up under
		/// that text.
		/// </summary>
		public static readonly string LicenceNumberInvalidStatusColor = "RedAccentColor";
		public static readonly string LicenceNumberActiveStatusColor = "LightBlueColor";
		public static readonly string LicenceNumberEmptyStatusColor = "GoldenYellowColor";
		public static readonly string NavigationBarTextColorProperty = "NavigationBarTextColor";
		public static readonly string NavigationBackgroundColorProperty = "NavigationBackgroundColor";
        public static readonly string IncidentReportDraftColor = "IncidentReportDraftColor";
        public static readonly string WageAdvanceColor = "WageAdvanceColor";
        public static readonly string ScheduleConfirmedColor = "ScheduleConfirmedColor";
        public static readonly string ScheduleRejectedColor = "ScheduleRejectedColor";
        public static readonly string ScheduleUnconfirmedColor = "ScheduleUnconfirmedColor";

        #endregion

        /// <summary>
        /// Assigned only in the constructor, so each instance carries the same palette values and
        /// code can read them directly without a dictionary lookup.
        /// </summary>
        public readonly Color BaseBrownColor;
		public readonly Color BaseLinkColor;
		public readonly Color BaseGreenColor;
		public readonly Color BaseMainColor;
		public readonly Color TextDarkGray;
		public readonly Color LightGrayBgColorAndroid;
		public readonly Color LightGrayBgColorIOS;
		public readonly Color LightRedColor;
		public readonly Color RedColor;
		public readonly Color BrownColor;
		public readonly Color LightBrownColor;
		public readonly Color FreshChatAgentChatBackgroundColor;
		public readonly Color FreshChatUserChatBackgroundColor;
		public readonly Color ListRowHeaderColor;
		public readonly Color SemiTransparentGrayColor;
		public readonly Color RedAccentColor;
		public readonly Color LightBlueColor;
		public readonly Color GoldenYellowColor;
		public readonly Color BluishGray;
		public readonly Color LightBlue;
		public readonly Color DarkBlue;
		public readonly Color Pink;
		public readonly Color ReportBlue;
		public readonly Color DarkYellow;
		public readonly Color NavigationBackgroundColor;

		/// <summary>
		/// The fields must be set before the dictionary entries below, because those entries copy
		/// the field values.
		/// </summary>
		public ColorResourceDictionary()
		{
			// ElbeLix Color Palette
			BaseBrownColor = Color.FromHex("#ae9143");
			BaseLinkColor = Color.FromHex("#007AFF");
			BaseGreenColor = Color.FromHex("#70ad47");
			BaseMainColor = Color.FromHex("#2f528f");
			TextDarkGray = Color.FromHex("#5c5b5b");
			LightGrayBgColorAndroid = Color.FromHex("#e3e3e3");
			LightGrayBgColorIOS = Color.FromHex("#f8f8f8");
			LightRedColor = Color.FromHex("#f2dede");
			RedColor = Color.FromHex("#a94442");
			BrownColor = Color.FromHex("#8a6d3b");
			LightBrownColor = Color.FromHex("#fcf8e3");
			FreshChatAgentChatBackgroundColor = Color.FromHex("#BDDBF5");
			FreshChatUserChatBackgroundColor = Color.FromHex("#F8F8F8");
			ListRowHeaderColor = Color.FromHex("#D3D3D3");
			// Eight hex digits are read as alpha, red, green, blue: alpha C0 (192 of 255, about
			// 75% opaque) over an even gray of 80 in each channel. FromHex accepts the string with
			// or without a leading '#'.
			SemiTransparentGrayColor = Color.FromHex("C0808080");
			RedAccentColor = Color.FromHex("ef3232");
			LightBlueColor = Color.FromHex("3A87AD");
			GoldenYellowColor = Color.FromHex("ffb732");
			BluishGray = Color.FromHex("566875");
			LightBlue = Color.FromHex("#22ABE8");
			DarkBlue = Color.FromHex("#15283D");
			Pink = Color.FromHex("#F46566");
			ReportBlue = Color.FromHex("#3572BD");
			DarkYellow = Color.FromHex("#ED942A");
			NavigationBackgroundColor = Color.FromHex("#14273D");
            
			// Runs before the indexer writes below, so an entry assigned later under a key the
			// XAML also defines replaces the XAML value.
			this.InitializeComponent();
	 
			// Existing/Old Color Variables
			this[ButtonBackgroundColorProperty] = BaseBrownColor;
			this["DestructiveButtonBackgroundColor"] = Color.Red;
			// Any platform other than Android, not only iOS, gets the iOS shade.
			this["TabBarGrayBackgroundColor"] 		 = Device.RuntimePlatform == "Android" ? LightGrayBgColorAndroid : LightGrayBgColorIOS;
			this["LightGrayBackgroundColor"] = Device.RuntimePlatform == "Android" ? LightGrayBgColorAndroid : LightGrayBgColorIOS;
			this["BorderBackgroundColor"] = BaseBrownColor;

			this["MenuHeaderBackgroundColor"] = BaseMainColor;
			// The same gray literal is also used for "GrayTextColor" further down.
			this["GrayButtonBackgroundColor"] = Color.FromHex("#8A8A8E");
			this["BlueButtonBackgroundColor"] = NavigationBackgroundColor;
			// Both this entry and "BlueButtonBackgroundColor" come from the
			// NavigationBackgroundColor field.
			this[NavigationBackgroundColorProperty] = NavigationBackgroundColor;
			this[NavigationBarTextColorProperty] = Color.White;

			this["ListRowHeaderColor"] = ListRowHeaderColor;
			this["TextDarkGray"] = TextDarkGray;
			this["SemiTransparentGrayColor"] = SemiTransparentGrayColor;  
			// This literal and the next one are not kept as fields, so they can only be read back
			// through the dictionary.
			this[WeekPickerDisplayBackgroundColor] = Color.FromHex("#19273B");
			this[FloatingCardListViewBackgroundColor] = Color.FromHex("#F5F9FB");
			// For example, the key "RedAccentColor" maps to ef3232. The next two lines do the same
			// for "LightBlueColor" and "GoldenYellowColor".
			this[LicenceNumberInvalidStatusColor] = RedAccentColor;
			this[LicenceNumberActiveStatusColor] = LightBlueColor;
			this[LicenceNumberEmptyStatusColor] = GoldenYellowColor;
			this[IncidentReportDraftColor] = BluishGray;
			this[WageAdvanceColor] = LightBlue;

			// Profile
			this["StaffDetailLinkTextColor"] = BaseLinkColor;
			this["MyProfileSaveButtonBackgroundColor"] = BaseGreenColor;
			// Same platform choice as the tab bar background, so on Android this button shares the
			// tab bar's gray.
			this["MyProfileLogoutButtonBackgroundColor"] = Device.RuntimePlatform == "Android" ? LightGrayBgColorAndroid : LightGrayBgColorIOS;
            
			// Resource list
			this["ActivityIndicatorLightColor"] = Color.White;
			this["ActivityIndicatorDarkColor"] = Color.Gray;
			this["LoadingMessageLightColor"] = Color.White;
			this["LoadingMessageDarkColor"] = Color.Gray;
			this["LabelErrorColor"] = Color.Red;
			this["LabelMainColor"] = BaseMainColor;
			this["GrayTextColor"] = Color.FromHex("#8A8A8E");
			this["WarningTextColor"] = Color.FromHex("#f39c12");
			this["GroupLabelColor"] = NavigationBackgroundColor;
			this[InCompleteBackgroundColor] = LightRedColor;
			this["InCompleteLabelColor"] = RedColor;
			this["SubmittedLabelColor"] = BrownColor;
			this["SubmittedBackgroundColor"] = LightBrownColor;
			this["FreshChatAgentChatBackgroundColor"] = FreshChatAgentChatBackgroundColor;
			this["FreshChatUserChatBackgroundColor"] = FreshChatUserChatBackgroundColor;
			this["ManagerScheduleOptionsBackgroundColor"] = Color.FromHex("#444444");
			// Unlike most entries, the three schedule statuses use the built-in named colors
			// rather than palette fields.
			this[ScheduleConfirmedColor] = Color.DarkGreen;
			this[ScheduleRejectedColor] = Color.DarkRed;
			this[ScheduleUnconfirmedColor] = Color.Orange;

			// Report
			this["ClockInReportColor"]				 = BaseGreenColor;
			this["LogEntryReportColor"]				 = ReportBlue;
			this["PatrolEndReportColor"]			 = GoldenYellowColor;
			this["ClockOutReportColor"]				 = DarkYellow;
			this["WelfareCheckPointReportColor"]	 = DarkBlue;
			this["MissedWelfareReportColor"]		 = Pink;
			this["DefaultReportColor"]				 = BaseBrownColor;
		}
	}
}
