/*
 * A docked text window shows the physics engine's statistics text. Creating it turns statistics
 * collection on and subscribes to every physics time step, and the text is refreshed every 30th
 * step. Any change of visibility unsubscribes both handlers, turns statistics off and closes the
 * window, so each instance runs once. Launch creates a window only when none with the same id is
 * already open.
 */
using System;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio;
using RobotStudio.Services.Physics;
using RobotStudio.API.Internal;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio.Stations.Forms;

namespace RobotStudio.UI.Physics
{
    internal class DebugStatisticsWindow : ToolWindow
    {
        /// <summary>
        /// The id is passed to the base class and also used by Launch to find an existing window.
        /// </summary>
        private const string _wndId = "PhysicsDebugStatistics";
        private TextBox _textBox;

        public DebugStatisticsWindow()
            : base(_wndId)
        {
            Caption = "Statistics";
            this.DefaultTabVisibility = false;
            // The window is hidden on every tab except the Physics tab.
            this.SetTabVisibility("Physics", true);

            _textBox = new TextBox();
            _textBox.BorderStyle = BorderStyle.None;
            _textBox.ReadOnly = true;
            _textBox.Multiline = true;
            _textBox.WordWrap = false;
            _textBox.ScrollBars = ScrollBars.Vertical;
            Control = _textBox;
            VisibleChanged += DebugStatisticsWindow_VisibleChanged;

            PhysicsService.AfterTimeStep += PhysicsService_AfterTimeStep;
            ApiServices.Physics.EnableStatistics(true);
        }

        int counter;
        void PhysicsService_AfterTimeStep(object sender, EventArgs e)
        {
            // counter starts at 0, so steps 0, 30, 60 and so on refresh the text. A multiline
            // TextBox needs "\r\n" to break lines, hence the Replace.
            if ((counter % 30) == 0)
            {
                _textBox.Text = ApiServices.Physics.GetStatisticsText().Replace("\n", "\r\n");
            }
            ++counter;
        }

        void DebugStatisticsWindow_VisibleChanged(object sender, EventArgs e)
        {
            // Handlers are removed before Close so no further time steps write to a closed window.
            PhysicsService.AfterTimeStep -= PhysicsService_AfterTimeStep;
            VisibleChanged -= DebugStatisticsWindow_VisibleChanged;
            ApiServices.Physics.EnableStatistics(false);
            Close();
        }

        public static void Launch()
        {
            // Returning early keeps a single statistics window and a single AfterTimeStep
            // subscription.
            if (UIEnvironment.Windows[_wndId] != null)
                return;

            DebugStatisticsWindow wnd = new DebugStatisticsWindow();
            UIEnvironment.Windows.AddDockedOrTabbed(wnd, DockStyle.Right);
        }
    }
}
