using System.Windows.Forms;

namespace UserControls
{
    /// <summary>
    /// A Panel painted through a back buffer, so tiles that repaint on hover do not flicker.
    /// </summary>
    public class BufferedPanel : Panel
    {
        public BufferedPanel()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            this.UpdateStyles();
        }
    }
}
