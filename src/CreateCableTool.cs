/*
 * Builds a new cable from control points the user picks in the graphics view. Picking an object or
 * a bare position adds the start point, then the end point. Picking a drawn cable segment inserts
 * a middle point, and picking a point's sphere selects that point. A point can be attached to a
 * component, with an optional fixed direction taken from a surface normal or a frame's z axis.
 * Apply converts the list into cable control points, flips directions that run against the point
 * order, adds the cable to the station and closes the tool.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.Stations.Forms;
using ABB.Robotics.Math;
using ABBInternal.GUISupport;
using ABBInternal.StationLogic;
using RobotStudio.Services.Physics;
using RobotStudio.API.Internal;

namespace RobotStudio.UI.Physics
{
    /// <summary>
    /// A tool control for creating new cables.
    /// </summary>
    public class CreateCableTool : CableTool
    {
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public CreateCableTool() : base()
        {
            ShowCreateButton = true;
            ShowClearButton = true;
            numCableLength.Enabled = false;

            // All three pick modes are enabled because the pick handler branches on temporary
            // graphics, picked objects and bare positions.
            GraphicControl.ActiveGraphicControl.Picker.SelectionMode = SelectionModes.Objects | SelectionModes.Graphics | SelectionModes.Positions;

            // This subscription is removed in OnDispose.
            GraphicPicker.GraphicPick += GraphicPicker_GraphicPick;
            // Preselects the second material entry; Apply casts SelectedItem to a library item, so
            // a selection must exist by then.
            comboBoxMaterial.SelectedIndex = 1;
            UpdateNotification();
            Apply += CreateCableTool_Apply;
            Clear += CreateCableTool_Clear;
        }

        private void CreateCableTool_Clear(object sender, System.EventArgs e)
        {
            // Graphics are deleted before the list is emptied, because after Clear the points can
            // no longer be reached from here.
            foreach (CpInfo cp in listBoxCtrlPoints.Items)
            {
                cp.ClearGfx();
            }
            listBoxCtrlPoints.Items.Clear();
            UpdateNotification();
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            GraphicPicker.GraphicPick -= GraphicPicker_GraphicPick;
        }
        #endregion

        void GraphicPicker_GraphicPick(object sender, GraphicPickEventArgs e)
        {
            if (e.PickedTemporaryGraphic != null)
            {
                foreach (CpInfo cp in listBoxCtrlPoints.Items)
                {
                    // A pick on a point's sphere only selects that point.
                    if (e.PickedTemporaryGraphic == cp._posGfx)
                    {
                        listBoxCtrlPoints.SelectedItem = cp;
                        break;
                    }
                    else if (e.PickedTemporaryGraphic == cp._cableGfx)
                    {
                        // A pick on a point's cable segment creates a point at the picked position
                        // and inserts it at that point's index, just before it. The 1.1 factor
                        // applies to the cable radius, and CpInfo draws its sphere at 1.2 times
                        // that, so radius 10 gives a sphere of 13.2.
                        CpInfo newCp = new CpInfo("Control point", e.PickedPosition, numRadius.Value * 1.1);
                        int index = listBoxCtrlPoints.Items.IndexOf(cp);
                        listBoxCtrlPoints.Items.Insert(index, newCp);
                        listBoxCtrlPoints.SelectedItem = newCp;
                        break;
                    }
                }
            }
            else if (listBoxCtrlPoints.Items.Count < 2)
            {
                // Picks on anything but a temporary graphic add the start point when the list is
                // empty and the end point when it holds one; once two or more points exist, such
                // picks are ignored.
                CpInfo cp = new CpInfo(listBoxCtrlPoints.Items.Count == 0 ? "Start point" : "End point", e.PickedPosition, numRadius.Value * 1.1);
                GraphicComponent gc = e.PickedObject as GraphicComponent;
                if (gc != null)
                {
                    cp.Attached = true;
                    cp.AttachedTo = gc;
                    Vector3 planeP, dir;
                    Face outGeom;
                    // If a surface normal is found at the pick, it becomes a fixed direction;
                    // otherwise the point stays attached with a free direction.
                    if (gc.TryGetNormalToSurface(e.PickedPosition, out planeP, out dir, out outGeom))
                    {
                        cp.FixedDir = true;
                        cp.Direction = dir;
                    }
                }
                else if (e.PickedObject is Frame || e.PickedObject is RsTarget || e.PickedObject is RsWorkObject || e.PickedObject is RsToolData)
                {
                    Vector3 dir;
                    Part restrictedPickedPart;
                    // For frames, targets, work objects and tool data, the part nearest the pick
                    // becomes the attachment; a result of -1 leaves the point unattached.
                    double d = CollisionDetector.PointDistance(e.PickedPosition, Station.ActiveStation, out dir, out restrictedPickedPart);
                    if (d != -1)
                    {
                        cp.Attached = true;
                        cp.AttachedTo = restrictedPickedPart;
                        cp.FixedDir = true;
                        // The direction here is the picked object's global z axis, not a surface
                        // normal.
                        cp.Direction = new Vector3((e.PickedObject as IGfxObject).Gfx.GlobalMatrix.z);
                    }
                }
                else if (e.PickedPosition.z == 0)
                {
                    // A pick exactly at z = 0 is raised by one cable radius; for example, radius
                    // 0.01 places the point at z = 0.01.
                    cp.Position = new Vector3(cp.Position.x, cp.Position.y, numRadius.Value);
                }
                listBoxCtrlPoints.Items.Add(cp);
            }
            // The redraw, notification and validation run after every pick, including ignored
            // ones.
            UpdateCableGfx();
            UpdateNotification();
            CheckInput();
        }

        protected override void CheckInput()
        {
            _validInput = true;
            errorProvider1.Clear();

            // The selected point is checked first so its errors appear beside its own controls;
            // the list-wide checks run only if it passes.
            if (SelectedCp != null && SelectedCp.Attached)
            {
                if (SelectedCp.AttachedTo == null)
                {
                    errorProvider1.SetError(objAttached, "Select an object");
                    _validInput = false;
                }
                if (SelectedCp.FixedDir && SelectedCp.Direction == Vector3.ZeroVector)
                {
                    errorProvider1.SetError(directionControl, "Specify a direction");
                    _validInput = false;
                }
            }

            if (_validInput)
            {
                // Fewer than two points is invalid but shows no error text.
                if (listBoxCtrlPoints.Items.Count < 2)
                {
                    _validInput = false;
                    return;
                }

                foreach (CpInfo cp in listBoxCtrlPoints.Items)
                {
                    // Each failing point sets the error on the same control, so the message names
                    // the last invalid point.
                    if (cp.Attached && (cp.AttachedTo == null || (cp.FixedDir && cp.Direction == Vector3.ZeroVector)))
                    {
                        errorProvider1.SetError(listBoxCtrlPoints, string.Format("Control point '{0}' is invalid", cp.Name));
                        _validInput = false;
                    }
                }
            }
        }

        private void CreateCableTool_Apply(object sender, System.EventArgs e)
        {
            List<CableControlPoint> cpList = new List<CableControlPoint>();
            for (int i = 0; i < listBoxCtrlPoints.Items.Count; ++i)
            {
                var cp = listBoxCtrlPoints.Items[i] as CpInfo;
                // A free direction is passed as the zero vector.
                CableControlPoint ccp = new CableControlPoint(cp.Position, cp.FixedDir ? cp.Direction : Vector3.ZeroVector, cp.AttachedTo);
                if (cp.Attached && cp.FixedDir)
                {
                    // Check order of control points. Reverse direction for points in the middle that are directed towards start or end.
                    CpInfo next = (i < listBoxCtrlPoints.Items.Count - 1) ? listBoxCtrlPoints.Items[i + 1] as CpInfo : null;
                    CpInfo prev = i > 0 ? listBoxCtrlPoints.Items[i - 1] as CpInfo : null;
                    // The direction is flipped if any available dot product is negative: against
                    // prev→next, prev→point or point→next. For example, a start point at (0,0,0)
                    // with the next point at (1,0,0) and direction (−1,0,0) gives a dot product of
                    // −1, so the direction becomes (1,0,0).
                    if ((next != null && prev != null && (next.Position - prev.Position).Dot(cp.Direction) < 0) ||
                        (prev != null && (cp.Position - prev.Position).Dot(cp.Direction) < 0) ||
                        (next != null && (next.Position - cp.Position).Dot(cp.Direction) < 0))
                    {
                        ccp.Direction = -ccp.Direction;
                    }
                }
                // Attached components with motion control None switch to UserRBSetDynamic; any
                // other setting is kept.
                if (cp.AttachedTo != null && cp.AttachedTo.PhysicsMotionControl == PhysicsMotionControl.None)
                {
                    cp.AttachedTo.PhysicsMotionControl = PhysicsMotionControl.UserRBSetDynamic;
                }
                cpList.Add(ccp);
            }

            Cable newCable = new Cable(cpList, numMaxSegmentLength.Value);
            newCable.Radius = numRadius.Value;
            var material = (comboBoxMaterial.SelectedItem as PhysicsMaterialLibraryItem).Material;
            // The field value is multiplied by 1e6, so 200 becomes 2e8. It is written into the
            // library item's material before being applied to the cable.
            material.CableYoungsModulus = numYoungs.Value * 1e6;
            newCable.SetPhysicsMaterial(material);
            // The name is made unique against the station before the cable is added.
            newCable.Name = NamingManager.GetUniqueNameForType(typeof(Cable), Station.ActiveStation);
            Station.ActiveStation.GraphicComponents.Add(newCable);

            // Motion control is set only after the cable has been added to the station.
            newCable.PhysicsMotionControl = PhysicsMotionControl.RigidBody;

            Logger.AddMessage(new LogMessage(string.Format("New cable '{0}' created", newCable.Name)));
            CloseTool();
        }
    }
}
