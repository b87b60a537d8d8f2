using System.Windows.Forms;

namespace UserControls
{
    /// <summary>
    /// A FlowLayoutPanel painted through a back buffer, so moving its children does not flicker.
    /// </summary>
    public class BufferedFlowLayoutPanel : FlowLayoutPanel
    {
        public BufferedFlowLayoutPanel()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            this.UpdateStyles();
        }
    }
}
