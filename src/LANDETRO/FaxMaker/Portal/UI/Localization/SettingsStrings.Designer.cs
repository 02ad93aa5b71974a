namespace LANDETRO.FaxMaker.Portal.UI.Localization
{
	// Disable the "is a variable named the same as a type" warning. This usually arises when a string is named "String", and the
	// generated Value property causes an issue with the variable type.  For more information please see:
	//
	//    http://msdn.microsoft.com/en-us/library/5z1fx6fk(v=VS.80).aspx
	#pragma warning disable 0078
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class SettingsStrings
	{
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal SettingsStrings()
		{
		}
		
		/// <summary>
		///   Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(
                        "LANDETRO.FaxMaker.Portal.UI.Localization.SettingsStrings", typeof(SettingsStrings).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		/// <summary>
		///   Overrides the current thread's CurrentUICulture property for all
		///   resource lookups using this strongly typed resource class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Update.
		/// </summary>
		public static string btnDownload {
			get {
				return ResourceManager.GetString("btnDownload", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Save Changes.
		/// </summary>
		public static string btnSave {
			get {
				return ResourceManager.GetString("btnSave", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Error installing updates.
		/// </summary>
		public static string Error_InstallingUpdates {
			get {
				return ResourceManager.GetString("Error_InstallingUpdates", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Error saving system settings.
		/// </summary>
		public static string Error_SavingSettings {
			get {
				return ResourceManager.GetString("Error_SavingSettings", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Error saving updates settings.
		/// </summary>
		public static string Error_SavingUpdates {
			get {
				return ResourceManager.GetString("Error_SavingUpdates", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to The value indicated is not valid.
		/// </summary>
		public static string Invalid_Resolution {
			get {
				return ResourceManager.GetString("Invalid_Resolution", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Value shoud be a number greater than zero.
		/// </summary>
		public static string Invalid_Seconds {
			get {
				return ResourceManager.GetString("Invalid_Seconds", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to The Second value must be greater than zero.
		/// </summary>
		public static string Invalid_SecondValue {
			get {
				return ResourceManager.GetString("Invalid_SecondValue", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Add Recipients.
		/// </summary>
		public static string lblAddRecipients {
			get {
				return ResourceManager.GetString("lblAddRecipients", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Article.
		/// </summary>
		public static string lblArticleHeader {
			get {
				return ResourceManager.GetString("lblArticleHeader", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Apply updates to major versions automatically.
		/// </summary>
		public static string lblAutoApplyMajor {
			get {
				return ResourceManager.GetString("lblAutoApplyMajor", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Automatic Updates.
		/// </summary>
		public static string lblAutoUpdates {
			get {
				return ResourceManager.GetString("lblAutoUpdates", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Automatically downloads and installs updates for the Web API Service without prompting in advance. (Recomended).
		/// </summary>
		public static string lblAutoUpdatesDescription {
			get {
				return ResourceManager.GetString("lblAutoUpdatesDescription", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Billing Code.
		/// </summary>
		public static string lblBillingCode {
			get {
				return ResourceManager.GetString("lblBillingCode", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Check Now.
		/// </summary>
		public static string lblCheckNow {
			get {
				return ResourceManager.GetString("lblCheckNow", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Type.
		/// </summary>
		public static string lblClassificationHeader {
			get {
				return ResourceManager.GetString("lblClassificationHeader", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Customize your sending faxes options
		///and limitations..
		/// </summary>
		public static string lblClientDescription {
			get {
				return ResourceManager.GetString("lblClientDescription", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Coverpage.
		/// </summary>
		public static string lblCoverPage {
			get {
				return ResourceManager.GetString("lblCoverPage", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Daily.
		/// </summary>
		public static string lblDaily {
			get {
				return ResourceManager.GetString("lblDaily", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Date from:.
		/// </summary>
		public static string lblDateFrom {
			get {
				return ResourceManager.GetString("lblDateFrom", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Date To:.
		/// </summary>
		public static string lblDateTo {
			get {
				return ResourceManager.GetString("lblDateTo", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Day.
		/// </summary>
		public static string lblDay {
			get {
				return ResourceManager.GetString("lblDay", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Default Settings.
		/// </summary>
		public static string lblDefaultSettings {
			get {
				return ResourceManager.GetString("lblDefaultSettings", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Description.
		/// </summary>
		public static string lblDescriptionHeader {
			get {
				return ResourceManager.GetString("lblDescriptionHeader", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Enable Automatic Updates.
		/// </summary>
		public static string lblEnableAutoUpdates {
			get {
				return ResourceManager.GetString("lblEnableAutoUpdates", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Enable Update Notifications.
		/// </summary>
		public static string lblEnableNotifications {
			get {
				return ResourceManager.GetString("lblEnableNotifications", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Choose export format:.
		/// </summary>
		public static string lblExportFormat {
			get {
				return ResourceManager.GetString("lblExportFormat", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to On the first day of the month.
		/// </summary>
		public static string lblFirstOfMonth {
			get {
				return ResourceManager.GetString("lblFirstOfMonth", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Fri.
		/// </summary>
		public static string lblFri {
			get {
				return ResourceManager.GetString("lblFri", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to reports grouped by:.
		/// </summary>
		public static string lblGroupBy {
			get {
				return ResourceManager.GetString("lblGroupBy", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to I agree to the Terms &amp; Conditions.
		/// </summary>
		public static string lblIAgree {
			get {
				return ResourceManager.GetString("lblIAgree", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Install.
		/// </summary>
		public static string lblInstall {
			get {
				return ResourceManager.GetString("lblInstall", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Once opened, the IIS and Exchange &quot;Management Tools&quot; components will be preselected for you. Our recommendation is that you accept these options by clicking Next, then Finish..
		/// </summary>
		public static string lblInstallationInstruction {
			get {
				return ResourceManager.GetString("lblInstallationInstruction", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Invalid recipients.
		/// </summary>
		public static string lblInvalidRecipients {
			get {
				return ResourceManager.GetString("lblInvalidRecipients", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to On the last day of the month.
		/// </summary>
		public static string lblLastOfMonth {
			get {
				return ResourceManager.GetString("lblLastOfMonth", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Mon.
		/// </summary>
		public static string lblMon {
			get {
				return ResourceManager.GetString("lblMon", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Monthly.
		/// </summary>
		public static string lblMonthly {
			get {
				return ResourceManager.GetString("lblMonthly", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to New Updates Available.
		/// </summary>
		public static string lblNewUpdatesAvailable {
			get {
				return ResourceManager.GetString("lblNewUpdatesAvailable", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Notifications.
		/// </summary>
		public static string lblNotifications {
			get {
				return ResourceManager.GetString("lblNotifications", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Specify which types of updates you wish to be informed about and who should receive notifications.
		/// </summary>
		public static string lblNotificationsDescription {
			get {
				return ResourceManager.GetString("lblNotificationsDescription", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Notify Administrators.
		/// </summary>
		public static string lblNotifyAdministrators {
			get {
				return ResourceManager.GetString("lblNotifyAdministrators", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Off.
		/// </summary>
		public static string lblOff {
			get {
				return ResourceManager.GetString("lblOff", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to On.
		/// </summary>
		public static string lblOn {
			get {
				return ResourceManager.GetString("lblOn", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Period.
		/// </summary>
		public static string lblPeriod {
			get {
				return ResourceManager.GetString("lblPeriod", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to FAXmaker Updates.
		/// </summary>
		public static string lblPlatformUpdates {
			get {
				return ResourceManager.GetString("lblPlatformUpdates", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Recipients.
		/// </summary>
		public static string lblRecipients {
			get {
				return ResourceManager.GetString("lblRecipients", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Release Date.
		/// </summary>
		public static string lblReleaseDateHeader {
			get {
				return ResourceManager.GetString("lblReleaseDateHeader", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Define your automatic report scheduling and export options.
		/// </summary>
		public static string lblReportingDescription {
			get {
				return ResourceManager.GetString("lblReportingDescription", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Resolution.
		/// </summary>
		public static string lblResolution {
			get {
				return ResourceManager.GetString("lblResolution", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Sat.
		/// </summary>
		public static string lblSat {
			get {
				return ResourceManager.GetString("lblSat", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Save Changes.
		/// </summary>
		public static string lblSaveChanges {
			get {
				return ResourceManager.GetString("lblSaveChanges", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Schedule Automatic Updates.
		/// </summary>
		public static string lblScheduleAutoUpdates {
			get {
				return ResourceManager.GetString("lblScheduleAutoUpdates", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Scheduled Update Occurrence.
		/// </summary>
		public static string lblScheduleAutoUpdatesOccurence {
			get {
				return ResourceManager.GetString("lblScheduleAutoUpdatesOccurence", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Send Notifications When.
		/// </summary>
		public static string lblSendNotificationsWhen {
			get {
				return ResourceManager.GetString("lblSendNotificationsWhen", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to FAX Client.
		/// </summary>
		public static string lblSidebarItemClient {
			get {
				return ResourceManager.GetString("lblSidebarItemClient", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Reports.
		/// </summary>
		public static string lblSidebarItemReports {
			get {
				return ResourceManager.GetString("lblSidebarItemReports", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Updates.
		/// </summary>
		public static string lblSidebarItemUpdates {
			get {
				return ResourceManager.GetString("lblSidebarItemUpdates", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Signature.
		/// </summary>
		public static string lblSignature {
			get {
				return ResourceManager.GetString("lblSignature", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Status.
		/// </summary>
		public static string lblStatusHeader {
			get {
				return ResourceManager.GetString("lblStatusHeader", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Sun.
		/// </summary>
		public static string lblSun {
			get {
				return ResourceManager.GetString("lblSun", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to System Settings.
		/// </summary>
		public static string lblSystemSettings {
			get {
				return ResourceManager.GetString("lblSystemSettings", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Terms &amp; Conditions.
		/// </summary>
		public static string lblTermsConditions {
			get {
				return ResourceManager.GetString("lblTermsConditions", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Thu.
		/// </summary>
		public static string lblThu {
			get {
				return ResourceManager.GetString("lblThu", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Time:.
		/// </summary>
		public static string lblTime {
			get {
				return ResourceManager.GetString("lblTime", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Tue.
		/// </summary>
		public static string lblTue {
			get {
				return ResourceManager.GetString("lblTue", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Update.
		/// </summary>
		public static string lblUpdate {
			get {
				return ResourceManager.GetString("lblUpdate", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Update.
		/// </summary>
		public static string lblUpdateHeader {
			get {
				return ResourceManager.GetString("lblUpdateHeader", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Updates Installed.
		/// </summary>
		public static string lblUpdateInstalled {
			get {
				return ResourceManager.GetString("lblUpdateInstalled", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Select from the updates available below..
		/// </summary>
		public static string lblUpdatesDescription {
			get {
				return ResourceManager.GetString("lblUpdatesDescription", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Available Updates.
		/// </summary>
		public static string lblUpdatesList {
			get {
				return ResourceManager.GetString("lblUpdatesList", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Web Printer Installation.
		/// </summary>
		public static string lblWebPrinterInstaller {
			get {
				return ResourceManager.GetString("lblWebPrinterInstaller", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Wed.
		/// </summary>
		public static string lblWed {
			get {
				return ResourceManager.GetString("lblWed", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Weekly.
		/// </summary>
		public static string lblWeekly {
			get {
				return ResourceManager.GetString("lblWeekly", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Billing Code.
		/// </summary>
		public static string plcBillingCode {
			get {
				return ResourceManager.GetString("plcBillingCode", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Coverpage Name.
		/// </summary>
		public static string plcCoverpageName {
			get {
				return ResourceManager.GetString("plcCoverpageName", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Signature.
		/// </summary>
		public static string plcSignature {
			get {
				return ResourceManager.GetString("plcSignature", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to The Day value is required..
		/// </summary>
		public static string Required_RefreshFrq {
			get {
				return ResourceManager.GetString("Required_RefreshFrq", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to The Resolution value is required and must be a valid value..
		/// </summary>
		public static string Required_Resolution {
			get {
				return ResourceManager.GetString("Required_Resolution", resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to To use web based network printers, you must download and install the web printer installer on your system.
		/// </summary>
		public static string WebPrinterDesc {
			get {
				return ResourceManager.GetString("WebPrinterDesc", resourceCulture);
			}
		}
	}
}
