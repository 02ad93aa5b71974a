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
    public class UserProfileStrings
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal UserProfileStrings()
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
                        "LANDETRO.FaxMaker.Portal.UI.Localization.UserProfileStrings", typeof(UserProfileStrings).Assembly);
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
		///   Looks up a localized string similar to Update Account.
		/// </summary>
		public static string btnSave {
			get {
				return ResourceManager.GetString("btnSave", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Change Password.
		/// </summary>
		public static string btnSavePassword {
			get {
				return ResourceManager.GetString("btnSavePassword", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to English.
		/// </summary>
		public static string LanguageEnglish {
			get {
				return ResourceManager.GetString("LanguageEnglish", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to German.
		/// </summary>
		public static string LanguageGerman {
			get {
				return ResourceManager.GetString("LanguageGerman", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Italian.
		/// </summary>
		public static string LanguageItalian {
			get {
				return ResourceManager.GetString("LanguageItalian", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Spanish.
		/// </summary>
		public static string LanguageSpanish {
			get {
				return ResourceManager.GetString("LanguageSpanish", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Change password.
		/// </summary>
		public static string lblChangePassword {
			get {
				return ResourceManager.GetString("lblChangePassword", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Choose language:.
		/// </summary>
		public static string lblChooseLanguage {
			get {
				return ResourceManager.GetString("lblChooseLanguage", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Confirm Password.
		/// </summary>
		public static string lblConfirmPassword {
			get {
				return ResourceManager.GetString("lblConfirmPassword", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Current Password.
		/// </summary>
		public static string lblCurrentPassword {
			get {
				return ResourceManager.GetString("lblCurrentPassword", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Display Language.
		/// </summary>
		public static string lblDisplayLanguage {
			get {
				return ResourceManager.GetString("lblDisplayLanguage", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to To the Formula portal, in the language of your choice..
		/// </summary>
		public static string lblDisplayLanguageDescription {
			get {
				return ResourceManager.GetString("lblDisplayLanguageDescription", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to New Password.
		/// </summary>
		public static string lblNewPassword {
			get {
				return ResourceManager.GetString("lblNewPassword", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Reset Password.
		/// </summary>
		public static string lblResetPassword {
			get {
				return ResourceManager.GetString("lblResetPassword", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Change user password for logon to the portal. This password is also used for logon to the Software Manager and the Enterprise Agents.
		/// </summary>
		public static string lblResetPasswordDescription {
			get {
				return ResourceManager.GetString("lblResetPasswordDescription", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Username.
		/// </summary>
		public static string lblUsername {
			get {
				return ResourceManager.GetString("lblUsername", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Confirm Password.
		/// </summary>
		public static string plcConfirmPassword {
			get {
				return ResourceManager.GetString("plcConfirmPassword", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Current Password.
		/// </summary>
		public static string plcCurrentPassword {
			get {
				return ResourceManager.GetString("plcCurrentPassword", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to New Password.
		/// </summary>
		public static string plcNewPassword {
			get {
				return ResourceManager.GetString("plcNewPassword", resourceCulture);
			}
		}
	}
}
