using System.Windows.Forms;

namespace UserControls
{
    /// <summary>
    /// The product's tab control: a double-buffered TabControl that the forms repaint on
    /// selection.
    /// </summary>
    public class TabControlEx : TabControl
    {
        public TabControlEx()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }
    }
}
