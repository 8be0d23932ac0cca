using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TeltaTia
{
    /// <summary>
    /// While it lives, centres each dialog or message box that opens on its owner. It watches the
    /// open forms from a timer that ticks inside the dialog's message loop, so it needs no hooks.
    /// </summary>
    public sealed class CenterDialog : IDisposable
    {
        private readonly Form _owner;
        private readonly List<Form> _seen;
        private readonly Timer _timer;

        public CenterDialog(Form owner)
        {
            _owner = owner;
            if (owner == null)
                return;

            _seen = Application.OpenForms.Cast<Form>().ToList();
            _timer = new Timer { Interval = 10 };
            _timer.Tick += (sender, e) => CenterNewForms();
            _timer.Start();
        }

        private void CenterNewForms()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(x => x.Visible && !_seen.Contains(x)).ToList())
            {
                _seen.Add(form);
                form.Location = new Point(
                    _owner.Left + (_owner.Width - form.Width) / 2,
                    _owner.Top + (_owner.Height - form.Height) / 2);
            }
        }

        public void Dispose()
        {
            if (_timer != null)
                _timer.Dispose();
        }
    }
}
