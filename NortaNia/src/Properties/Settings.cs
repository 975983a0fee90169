/*
 * Exposes the client's saved options as typed properties over the settings indexer, all through
 * one synchronized shared instance. Each getter casts the stored object to the property's type and
 * each setter writes by the same key, so a key must match its property's name for the settings
 * infrastructure to find it. MainFrm reads the remembered account at start, and SettingsU writes
 * the option switches and calls Save after each change.
 */
namespace NortaNia.Properties
{
    /// <summary>
    /// The client's user-scoped settings, saved with Save().
    /// </summary>
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the new instance so indexer reads and writes are locked, letting more
        /// than one thread use it; the wrapper is built once, when the class is first used.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Every caller shares this instance, so a value set anywhere is seen everywhere at once
        /// but reaches storage only on Save.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Mono's settings provider writes a setting that still holds its default as an empty value,
        /// which then replaces the default; setting each one to its value first keeps it.
        /// </summary>
        public override void Save()
        {
            // A read yields the stored value or, if none is stored, the attribute default
            // converted to the property's type; writing it back turns each into an assigned value
            // before the provider runs.
            foreach (global::System.Configuration.SettingsProperty property in Properties)
                this[property.Name] = this[property.Name];
            // Must come after the loop, or the provider would still see the untouched defaults.
            base.Save();
        }

        /// <summary>
        /// When nothing is saved, the attribute's string is converted to the property's type, so
        /// "False" gives false for the bool switches below; a saved value replaces it on later
        /// loads.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8731/api/")]
        public string UrlApi
        {
            get { return ((string)(this["UrlApi"])); }
            set { this["UrlApi"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8731/")]
        public string SiteUrl
        {
            get { return ((string)(this["SiteUrl"])); }
            set { this["SiteUrl"] = value; }
        }

        /// <summary>
        /// SettingsU lists en, fr and de and selects the stored text in that list, so any other
        /// value leaves its list with nothing selected.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("en")]
        public string Language
        {
            get { return ((string)(this["Language"])); }
            set { this["Language"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Src
        {
            get { return ((string)(this["Src"])); }
            set { this["Src"] = value; }
        }

        /// <summary>
        /// Has no DefaultSettingValue, so before a value is saved there is no attribute string to
        /// fall back on.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::NortaNia.Classes.Product Product
        {
            get { return ((global::NortaNia.Classes.Product)(this["Product"])); }
            set { this["Product"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Servers
        {
            get { return ((string)(this["Servers"])); }
            set { this["Servers"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RememSelectedLoc
        {
            get { return ((bool)(this["RememSelectedLoc"])); }
            set { this["RememSelectedLoc"] = value; }
        }

        /// <summary>
        /// The Last* strings start empty, so readers must handle an empty string until something
        /// stores a value.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastCountry
        {
            get { return ((string)(this["LastCountry"])); }
            set { this["LastCountry"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastIp
        {
            get { return ((string)(this["LastIp"])); }
            set { this["LastIp"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastCountryCode
        {
            get { return ((string)(this["LastCountryCode"])); }
            set { this["LastCountryCode"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastKey
        {
            get { return ((string)(this["LastKey"])); }
            set { this["LastKey"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastCertificate
        {
            get { return ((string)(this["LastCertificate"])); }
            set { this["LastCertificate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastProtocole
        {
            get { return ((string)(this["LastProtocole"])); }
            set { this["LastProtocole"] = value; }
        }

        /// <summary>
        /// MainFrm signs in at start with this and PasswordBox only when IsLogined and RememberMe
        /// are both true, calling Login if the internet check passes and offlineLogin if not.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UsernameBox
        {
            get { return ((string)(this["UsernameBox"])); }
            set { this["UsernameBox"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PasswordBox
        {
            get { return ((string)(this["PasswordBox"])); }
            set { this["PasswordBox"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RememberMe
        {
            get { return ((bool)(this["RememberMe"])); }
            set { this["RememberMe"] = value; }
        }

        /// <summary>
        /// If this or RememberMe is false, or the sign-in result is not 1, MainFrm shows LogIn
        /// rather than Main.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsLogined
        {
            get { return ((bool)(this["IsLogined"])); }
            set { this["IsLogined"] = value; }
        }

        /// <summary>
        /// Default equals the first SettingsU.Protocols entry; the text must match an entry exactly
        /// for SettingsU to select it, and a change there also copies its lower-cased form to
        /// UserClient.protocole.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OpenVPN UDP")]
        public string SelectedProt
        {
            get { return ((string)(this["SelectedProt"])); }
            set { this["SelectedProt"] = value; }
        }

        /// <summary>
        /// This and the other switches start false, and each is bound to one SettingsU check box
        /// that saves on every toggle.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool killSwitchBox
        {
            get { return ((bool)(this["killSwitchBox"])); }
            set { this["killSwitchBox"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReConAuto
        {
            get { return ((bool)(this["ReConAuto"])); }
            set { this["ReConAuto"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FallProt
        {
            get { return ((bool)(this["FallProt"])); }
            set { this["FallProt"] = value; }
        }

        /// <summary>
        /// Default is the second Protocols entry, so primary and fallback differ at first; nothing
        /// here keeps them from being set to the same protocol.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OpenVPN TCP")]
        public string SelectedFallProt
        {
            get { return ((string)(this["SelectedFallProt"])); }
            set { this["SelectedFallProt"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DnsLeaks
        {
            get { return ((bool)(this["DnsLeaks"])); }
            set { this["DnsLeaks"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RandPort
        {
            get { return ((bool)(this["RandPort"])); }
            set { this["RandPort"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoConOnAppStart
        {
            get { return ((bool)(this["AutoConOnAppStart"])); }
            set { this["AutoConOnAppStart"] = value; }
        }
    }
}
