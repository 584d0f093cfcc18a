/*
 * Sets up the physics UI at start-up: Initialize registers the commands and the browser filter,
 * then hooks the global selection and the physics service's collision-geometry events. Selecting a
 * physics constraint highlights both of its components and draws a yellow line along its axis, and
 * deselecting it undoes both. Collision-geometry builds share one progress bar that stays up while
 * any sender is still pending.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.Stations.Forms;

using System.Windows.Forms.Integration;
using ABBInternal.GUISupport;
using RobotStudio.API.Internal;
using RobotStudio.Services.Physics;

namespace RobotStudio.UI.Physics
{
    public static class Setup
    {
        public static void Initialize()
        {
            new PhysicsCommands();
            UIEnvironment.RegisterBrowserFilter(Resource.FilterXml);

            Selection.SelectedObjects.ObjectAdded += new SelectionEventHandler(SelectedObjects_ObjectAdded);
            Selection.SelectedObjects.ObjectRemoved += new SelectionEventHandler(SelectedObjects_ObjectRemoved);

            ApiServices.Physics.CollisionGeometryUpdating += new EventHandler(Physics_CollisionGeometryUpdating);
            ApiServices.Physics.CollisionGeometryUpdated += new EventHandler(Physics_CollisionGeometryUpdated);
        }

        static void Physics_CollisionGeometryUpdating(object sender, EventArgs e)
        {
            // The bar is set up only for the first pending sender, so overlapping builds share one
            // bar.
            if (_pendingCollGeo.Count == 0)
            {
                ProgressPane.SetupProgressBar(Resource.ProgressGenerateConvexGeo, true);
            }

            _pendingCollGeo.Add(sender);
            Logger.AddMessage("Building collision geometry for " + sender);
        }

        static void Physics_CollisionGeometryUpdated(object sender, EventArgs e)
        {
            // Removing a sender that is not in the set does nothing; the bar goes away only when
            // the last pending sender finishes.
            _pendingCollGeo.Remove(sender);

            if (_pendingCollGeo.Count == 0)
            {
                ProgressPane.RemoveProgressBar();
            }
        }

        /// <summary>
        /// Counts how many selected constraints reference each component, so a component shared by
        /// two constraints stays highlighted until both are deselected.
        /// </summary>
        static Dictionary<GraphicComponent, int> _partHiliteCount = new Dictionary<GraphicComponent, int>();
        /// <summary>
        /// An alpha of 80 out of 255 gives a see-through yellow.
        /// </summary>
        static Color _hlColor = Color.FromArgb(80, Color.Yellow);
        /// <summary>
        /// Keeps each selected constraint's axis line so it can be deleted when the constraint is
        /// deselected.
        /// </summary>
        static Dictionary<PhysicsConstraint, TemporaryGraphic> _constraintTempGfx = new Dictionary<PhysicsConstraint,TemporaryGraphic>();

        static void SelectedObjects_ObjectAdded(object sender, SelectionEventArgs e)
        {
            var constraint = e.SelectionObject as PhysicsConstraint;
            if (constraint != null)
            {
                HighlightPart(constraint.FirstComponent, true);
                HighlightPart(constraint.SecondComponent, true);

                // Show constraint axis
                var wLocMat = constraint.FirstComponent.Transform.GlobalMatrix * constraint.FirstFrame;
                // The first frame is relative to the first component, and multiplying by that
                // component's global matrix puts it in world coordinates; its origin and Z axis
                // place the line.
                var wLoc = wLocMat.Translation;
                var wLocAxis = wLocMat.GetAxisVector(Axis.Z);

                // The line runs from one axis vector behind the frame origin to one in front of
                // it.
                _constraintTempGfx[constraint] = Station.ActiveStation.TemporaryGraphics.DrawLine(wLoc - wLocAxis, wLoc + wLocAxis, 2, Color.Yellow);
            }
        }

        /// <summary>
        /// A null part is the world, which has nothing to highlight.
        /// </summary>
        static void HighlightPart(GraphicComponent part, bool hl)
        {
            if (part == null)
                return;

            // Hilite counter
            int count = 0;
            // A part not yet in the dictionary starts at 0. Example: two constraints on one part
            // take it to 2; deselecting one leaves 1 and the highlight stays, and deselecting the
            // second brings it to 0 and clears it.
            _partHiliteCount.TryGetValue(part, out count);
            count += hl ? 1 : -1;
            _partHiliteCount[part] = count;

            if (count > 0)
            {
                part.Highlight(true, _hlColor);
            }
            else
            {
                part.Highlight(false, _hlColor);
            }
        }

        static void SelectedObjects_ObjectRemoved(object sender, SelectionEventArgs e)
        {
            var constraint = e.SelectionObject as PhysicsConstraint;
            if (constraint != null)
            {
                HighlightPart(constraint.FirstComponent, false);
                HighlightPart(constraint.SecondComponent, false);
                // Deletes the axis line drawn when this constraint was selected and drops it from
                // the dictionary.
                _constraintTempGfx[constraint].Delete();
                _constraintTempGfx.Remove(constraint);
            }
        }

        /// <summary>
        /// Senders whose collision geometry is being built; as a set, it counts a sender reported
        /// twice only once.
        /// </summary>
        static HashSet<object> _pendingCollGeo = new HashSet<object>();
    }
}
