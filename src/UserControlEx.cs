using System.ComponentModel;
using System.Windows.Forms;

namespace TeltaTia
{
    /// <summary>
    /// Base of the screens that MainForm shows one at a time in its content panel.
    /// </summary>
    public class UserControlEx : UserControl
    {
        public UserControlEx()
        {
        }

        public UserControlEx(MainForm mainForm)
        {
            this.MainForm = mainForm;
        }

        public MainForm MainForm { get; private set; }

        /// <summary>
        /// Called before MainForm removes and disposes the screen; setting Cancel keeps it shown.
        /// </summary>
        public virtual void OnUserControlClosing(CancelEventArgs e)
        {
        }
    }
}
