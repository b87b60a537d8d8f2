/*
 * Exposes the tray application's named images as typed static properties. Each property looks up
 * its own key in one shared ResourceManager and casts the result to Icon or Bitmap. The manager is
 * created on the first read of any property and is reused for the rest of the process.
 */
namespace BackupTray.Properties
{
    /// <summary>
    /// The images of the tray (Resources.resx; all blank placeholders). Each read returns a new
    /// object, so a caller may dispose what it gets.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Cached manager behind ResourceManager; it stays null until the first image is read.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The null check means the manager is built once, on first use, and every later
                // property read goes straight to the cached instance.
                if (resourceMan == null)
                {
                    // The base name has to match the full name of the embedded resource set, and
                    // it is looked up in the assembly that holds this class; if either does not
                    // match, each GetObject call below throws MissingManifestResourceException
                    // instead of returning an image.
                    resourceMan = new global::System.Resources.ResourceManager("BackupTray.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The cast assumes the entry is stored as an Icon; an entry of another type makes the read
        /// throw InvalidCastException. A key that is absent from the resource set gives null,
        /// because GetObject returns null and the cast lets null through.
        /// </summary>
        internal static global::System.Drawing.Icon form_icon
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("form_icon"); }
        }

        internal static global::System.Drawing.Icon tray_icon_disabled
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("tray_icon_disabled"); }
        }

        /// <summary>
        /// From here on every entry is cast to Bitmap, so each of these keys has to hold image data
        /// and not an icon.
        /// </summary>
        internal static global::System.Drawing.Bitmap popup_logo
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("popup_logo"); }
        }

        internal static global::System.Drawing.Bitmap popup_screen_logo1
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("popup_screen_logo1"); }
        }

        internal static global::System.Drawing.Bitmap ide_pref_logo
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ide_pref_logo"); }
        }

        internal static global::System.Drawing.Bitmap preference_logo
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("preference_logo"); }
        }

        internal static global::System.Drawing.Bitmap ide_MinMaxClose
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ide_MinMaxClose"); }
        }

        internal static global::System.Drawing.Bitmap ide_pic_Close
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ide_pic_Close"); }
        }

        internal static global::System.Drawing.Bitmap pic_Close_Image
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("pic_Close_Image"); }
        }

        internal static global::System.Drawing.Bitmap pictBoxLogo_Image
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("pictBoxLogo_Image"); }
        }

        internal static global::System.Drawing.Bitmap pref_strip_topleft
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("pref_strip_topleft"); }
        }

        internal static global::System.Drawing.Bitmap pref_strip_topcenter
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("pref_strip_topcenter"); }
        }

        internal static global::System.Drawing.Bitmap pref_strip_topright
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("pref_strip_topright"); }
        }

        /// <summary>
        /// The three help images differ only in their suffix and are read separately, so a caller
        /// that switches between them gets a new Bitmap on every switch.
        /// </summary>
        internal static global::System.Drawing.Bitmap ide_ico_help_nor
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ide_ico_help_nor"); }
        }

        internal static global::System.Drawing.Bitmap ide_ico_help_ovr
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ide_ico_help_ovr"); }
        }

        internal static global::System.Drawing.Bitmap ide_ico_help_clk
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ide_ico_help_clk"); }
        }

        internal static global::System.Drawing.Bitmap ide_ico_helpsm_nor
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ide_ico_helpsm_nor"); }
        }

        internal static global::System.Drawing.Bitmap ide_ico_helpsm_ovr
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ide_ico_helpsm_ovr"); }
        }

        internal static global::System.Drawing.Bitmap ide_ico_helpsm_clk
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ide_ico_helpsm_clk"); }
        }

        internal static global::System.Drawing.Bitmap show_progress
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("show_progress"); }
        }

        internal static global::System.Drawing.Bitmap ids_syncIcon
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ids_syncIcon"); }
        }

        internal static global::System.Drawing.Bitmap send_error_report_help_icon
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("send_error_report_help_icon"); }
        }

        /// <summary>
        /// The key strings must match the resx entries exactly, because ResourceManager compares
        /// names case-sensitively unless IgnoreCase is set, and it is never set here.
        /// </summary>
        internal static global::System.Drawing.Bitmap disk_img_bckp_help_icon1
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("disk_img_bckp_help_icon1"); }
        }
    }
}
