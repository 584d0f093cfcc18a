// Stand-in for the host application's main window, kept plain: a ribbon of the registered
// commands, the station's objects to select from, the windows, the graphics view and the log.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.Stations.Forms;
using RobotStudio.API.Internal;

namespace ABB.Robotics.RobotStudio.Environment
{
    public class MainWindow : Form
    {
        readonly FlowLayoutPanel _ribbon = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 96, AutoScroll = true };
        readonly ListBox _objects = new ListBox { Dock = DockStyle.Left, Width = 180, SelectionMode = SelectionMode.MultiExtended };
        readonly TabControl _windows = new TabControl { Dock = DockStyle.Right, Width = 320 };
        readonly TextBox _log = new TextBox { Dock = DockStyle.Bottom, Height = 110, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        readonly Label _status = new Label { Dock = DockStyle.Bottom, Height = 20 };
        readonly Timer _timer = new Timer { Interval = 250 };
        bool _listing;

        public MainWindow()
        {
            Text = "Robot cell";
            Size = new Size(1100, 760);
            Controls.Add(new GraphicControl { Dock = DockStyle.Fill });
            Controls.AddRange(new Control[] { _windows, _objects, _status, _log, _ribbon });

            foreach (CommandBarControl control in CommandBarControl.All)
                _ribbon.Controls.Add(RibbonButton(control));
            var step = new Button { Text = "Step", AutoSize = true };
            step.Click += (s, e) => ApiServices.Physics.Step();
            var hide = new Button { Text = "Hide window", AutoSize = true };
            hide.Click += (s, e) =>
            {
                var w = _windows.SelectedTab?.Tag as Window;
                if (w != null)
                    w.Visible = false;
            };
            _ribbon.Controls.AddRange(new Control[] { step, hide });

            _objects.SelectedIndexChanged += Objects_SelectedIndexChanged;
            Selection.SelectedObjects.ObjectAdded += (s, e) => ListObjects();
            Selection.SelectedObjects.ObjectRemoved += (s, e) => ListObjects();
            Station.ActiveStationChanged += (s, e) => WatchStation();
            UIEnvironment.Windows.Changed += (s, e) => ShowWindows();
            Logger.MessageAdded += (s, m) => _log.AppendText(m.Text + System.Environment.NewLine);
            foreach (LogMessage m in Logger.Messages)
                _log.AppendText(m.Text + System.Environment.NewLine);
            _timer.Tick += (s, e) => UpdateUi();
            _timer.Start();
            WatchStation();
            ShowWindows();
        }

        /// <summary>
        /// A button shows a command, checked or not; a group shows its list when clicked.
        /// </summary>
        static Control RibbonButton(CommandBarControl control)
        {
            var button = new CheckBox { Appearance = Appearance.Button, AutoSize = true, Text = control.Id.Replace("Physics", ""), Tag = control, AutoCheck = false };
            var group = control as CommandBarButtonGroup;
            button.Click += (s, e) =>
            {
                if (group == null)
                {
                    ((CommandBarButton)control).Execute();
                    return;
                }
                var menu = new ContextMenuStrip();
                foreach (CommandGroupItem item in group.Display())
                    menu.Items.Add(new ToolStripMenuItem(item.Text, null, (o, a) => group.Execute(item)) { Checked = item.Checked });
                menu.Show(button, new Point(0, button.Height));
            };
            return button;
        }

        void UpdateUi()
        {
            foreach (CheckBox button in _ribbon.Controls.OfType<CheckBox>())
            {
                var control = (CommandBarControl)button.Tag;
                control.UpdateUi();
                button.Enabled = control.Enabled;
                button.Checked = control.Checked;
            }
            _status.Text = string.Join("   ", new[] {
                "Tabs: Home" + string.Concat(UIEnvironment.VisibleRibbonContextualTabs.Select(g => ", " + g.RibbonTabs[0].Caption)),
                "Active: " + (UIEnvironment.ActiveRibbonTab?.Caption ?? "Home"), ProgressPane.Text, UIEnvironment.NotificationText });
            Controls.OfType<GraphicControl>().First().Invalidate();
        }

        void WatchStation()
        {
            if (Station.ActiveStation != null)
            {
                Station.ActiveStation.Changed -= Station_Changed;
                Station.ActiveStation.Changed += Station_Changed;
            }
            ListObjects();
        }

        void Station_Changed(object sender, EventArgs e)
        {
            ListObjects();
        }

        void ListObjects()
        {
            if (_listing)
                return;
            _listing = true;
            _objects.Items.Clear();
            if (Station.ActiveStation != null)
                _objects.Items.AddRange(Station.ActiveStation.Descendants().ToArray());
            foreach (object o in Selection.SelectedObjects)
            {
                int i = _objects.Items.IndexOf(o);
                if (i >= 0)
                    _objects.SetSelected(i, true);
            }
            _listing = false;
        }

        /// <summary>
        /// Makes the application's selection the list's.
        /// </summary>
        void Objects_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_listing)
                return;
            var chosen = _objects.SelectedItems.Cast<object>().ToList();
            _listing = true;
            foreach (object o in Selection.SelectedObjects.Except(chosen).ToList())
                Selection.SelectedObjects.Remove(o);
            foreach (object o in chosen)
                Selection.SelectedObjects.Add(o);
            _listing = false;
        }

        void ShowWindows()
        {
            _windows.TabPages.Clear();
            foreach (Window w in UIEnvironment.Windows.Where(w => w.Visible && w.Control != null))
            {
                var page = new TabPage(w.Caption) { Tag = w };
                w.Control.Dock = DockStyle.Fill;
                page.Controls.Add(w.Control);
                _windows.TabPages.Add(page);
                if (w == Window.ActiveWindow)
                    _windows.SelectedTab = page;
            }
        }
    }
}
