using System;
using System.Drawing;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.Stations.Forms;

using ABBInternal.GUISupport;
using RobotStudio.API.Internal;

namespace RobotStudio.UI.Physics
{
    /// <summary>
    /// Drags Freehand bodies with the mouse. A pick starts the drag, then a 30 ms timer follows the
    /// cursor until the left button is released.
    /// </summary>
    class PhysicsFreehand
    {
        /// <summary>
        /// Static state, so only one freehand drag can be active in the whole process.
        /// </summary>
        static PhysicsFreehand()
        {
            GraphicPicker.GraphicPick += new GraphicPickEventHandler(GraphicPicker_GraphicPick);
            _timer = new Timer();
            _timer.Interval = 30;
            _timer.Tick += new EventHandler(_timer_Tick);
        }

        static GraphicComponent _gc;
        static Timer _timer;

        static void _timer_Tick(object sender, EventArgs e)
        {
            if (_gc == null)
                return;

            GraphicControl gr = GraphicControl.ActiveGraphicControl;

            // The drag lasts while the left button is held. Releasing it, or losing the active
            // view, ends the drag and stops the timer.
            if (Control.MouseButtons.HasFlag(MouseButtons.Left) && gr != null)
            {
                Point scrpos = Cursor.Position;
                Point clpos = gr.PointToClient(scrpos);

                // Rebuilds the pick ray from the current cursor position on every tick, because
                // the cursor may have moved.
                PickRay ray = gr.GetView().PickRayFromScreenPos(clpos.X, clpos.Y, 1.0);
                ApiServices.Physics.UpdateFreehand(ray.Ray);
            }
            else
            {
                ApiServices.Physics.DeactivateFreehand(_gc);
                _gc = null;
                _timer.Stop();
            }
        }

        public static bool IsEnabled { get; set; }

        /// <summary>
        /// Reads the keyboard through WPF, in a method of its own: Mono fails a whole method whose
        /// body names a WPF type.
        /// </summary>
        static bool IsLeftAltDown()
        {
            return System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftAlt);
        }

        static void GraphicPicker_GraphicPick(object sender, GraphicPickEventArgs e)
        {
            // Has the freehand feature been disabled?
            if (!PhysicsFreehand.IsEnabled)
                return;

            // Don't do anything if simulation is running
            if (Simulator.State == SimulationState.Running)
                return;

            // Currently manipulating another freehand?
            if (_gc != null)
                return;

            // Traverse up the pick until we are picking something that
            // we can use for freehand
            ProjectObject po = e.PickedObject;
            // Walks up the parent chain so that picking a child object can still drag the first
            // ancestor set to Freehand.
            while (po != null)
            {
                GraphicComponent gc = po as GraphicComponent;
                if (gc != null)
                {
                    // Only use bodies that have freehand enabled
                    if (gc.PhysicsMotionControl == PhysicsMotionControl.Freehand)
                    {
                        // Holding Left Alt when the drag starts is passed to ActivateFreehand as
                        // its useTarget flag.
                        bool useTarget = IsLeftAltDown();

                        // Start manipulating
                        if (ApiServices.Physics.ActivateFreehand(gc, e.PickedPosition, useTarget))
                        {
                            _gc = gc;
                            break;
                        }
                    }
                }

                // Move up one level in object hierarchy...
                po = po.Parent;
            }

            // Starts even when no body was activated. The first tick then sees _gc as null and
            // returns without stopping the timer.
            _timer.Start();
        }
    }
}
