using System.Drawing;

namespace AdvanceBackup.Properties
{
    /// <summary>
    /// The images of the controls. The product's artwork is not in the tree, so each is a blank
    /// (transparent) placeholder of the size the controls draw it at.
    /// </summary>
    internal static class Resources
    {
        /// <summary>Arrow before each tile description (drawn 8x9).</summary>
        internal static Bitmap ib_miniarrow_desc
        {
            get { return new Bitmap(8, 9); }
        }

        /// <summary>Close mark of the login dialog.</summary>
        internal static Bitmap ide_pic_Close
        {
            get { return new Bitmap(9, 11); }
        }

        /// <summary>"Connecting" progress strip of the login dialog.</summary>
        internal static Bitmap ide_connecting2
        {
            get { return new Bitmap(23, 5); }
        }
    }
}
