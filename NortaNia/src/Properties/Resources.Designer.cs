namespace NortaNia.Properties
{
    /// <summary>
    /// The client's strings, images and icons, read from Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("NortaNia.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string AuthFailed
        {
            get { return ResourceManager.GetString("AuthFailed", Culture); }
        }

        internal static string Automatique
        {
            get { return ResourceManager.GetString("Automatique", Culture); }
        }

        internal static string CeckCon
        {
            get { return ResourceManager.GetString("CeckCon", Culture); }
        }

        internal static string ConDropped
        {
            get { return ResourceManager.GetString("ConDropped", Culture); }
        }

        internal static string ConSuc
        {
            get { return ResourceManager.GetString("ConSuc", Culture); }
        }

        internal static string ConTimeOut
        {
            get { return ResourceManager.GetString("ConTimeOut", Culture); }
        }

        internal static string Conecting
        {
            get { return ResourceManager.GetString("Conecting", Culture); }
        }

        internal static string DiscFirst
        {
            get { return ResourceManager.GetString("DiscFirst", Culture); }
        }

        internal static string Discon
        {
            get { return ResourceManager.GetString("Discon", Culture); }
        }

        internal static string Disconnected
        {
            get { return ResourceManager.GetString("Disconnected", Culture); }
        }

        internal static string FillInfo
        {
            get { return ResourceManager.GetString("FillInfo", Culture); }
        }

        internal static string IsPending
        {
            get { return ResourceManager.GetString("IsPending", Culture); }
        }

        internal static string IsSuspended
        {
            get { return ResourceManager.GetString("IsSuspended", Culture); }
        }

        internal static string IsTerminated
        {
            get { return ResourceManager.GetString("IsTerminated", Culture); }
        }

        internal static string KillSwitch
        {
            get { return ResourceManager.GetString("KillSwitch", Culture); }
        }

        internal static string KillSwitchMsg
        {
            get { return ResourceManager.GetString("KillSwitchMsg", Culture); }
        }

        internal static string KillSwitchTitle
        {
            get { return ResourceManager.GetString("KillSwitchTitle", Culture); }
        }

        internal static string NewIp
        {
            get { return ResourceManager.GetString("NewIp", Culture); }
        }

        internal static string NoTap
        {
            get { return ResourceManager.GetString("NoTap", Culture); }
        }

        internal static string NoTapMsg
        {
            get { return ResourceManager.GetString("NoTapMsg", Culture); }
        }

        internal static string NoTapTitle
        {
            get { return ResourceManager.GetString("NoTapTitle", Culture); }
        }

        internal static string NotConfirmed
        {
            get { return ResourceManager.GetString("NotConfirmed", Culture); }
        }

        internal static string NotProtected
        {
            get { return ResourceManager.GetString("NotProtected", Culture); }
        }

        internal static string Protected
        {
            get { return ResourceManager.GetString("Protected", Culture); }
        }

        internal static string SelecServer
        {
            get { return ResourceManager.GetString("SelecServer", Culture); }
        }

        internal static string SwitchingProt
        {
            get { return ResourceManager.GetString("SwitchingProt", Culture); }
        }

        internal static string TapDesac
        {
            get { return ResourceManager.GetString("TapDesac", Culture); }
        }

        internal static string TryAgain
        {
            get { return ResourceManager.GetString("TryAgain", Culture); }
        }

        internal static string Unknown
        {
            get { return ResourceManager.GetString("Unknown", Culture); }
        }

        internal static string UpMsgSer
        {
            get { return ResourceManager.GetString("UpMsgSer", Culture); }
        }

        internal static string UserNameTxt_PlaceholderText
        {
            get { return ResourceManager.GetString("UserNameTxt_PlaceholderText", Culture); }
        }

        internal static string WrongInfo
        {
            get { return ResourceManager.GetString("WrongInfo", Culture); }
        }

        internal static global::System.Drawing.Bitmap _444
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("_444", Culture))); }
        }

        internal static global::System.Drawing.Bitmap compte
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("compte", Culture))); }
        }

        internal static global::System.Drawing.Bitmap loading
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("loading", Culture))); }
        }

        internal static global::System.Drawing.Bitmap login
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("login", Culture))); }
        }

        internal static global::System.Drawing.Bitmap off
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("off", Culture))); }
        }

        internal static global::System.Drawing.Bitmap on
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("on", Culture))); }
        }

        internal static global::System.Drawing.Bitmap servers
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("servers", Culture))); }
        }

        internal static global::System.Drawing.Bitmap settings
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("settings", Culture))); }
        }

        internal static global::System.Drawing.Icon conicon
        {
            get { return ((global::System.Drawing.Icon)(ResourceManager.GetObject("conicon", Culture))); }
        }

        internal static global::System.Drawing.Icon disicon
        {
            get { return ((global::System.Drawing.Icon)(ResourceManager.GetObject("disicon", Culture))); }
        }
    }
}
