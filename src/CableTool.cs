/*
 * Provides the shared panel for editing a cable's control points: a list box of CpInfo items, a
 * group box that edits the selected point, and inputs for radius, length, segment length and
 * material. Selecting a list item copies that point's fields into the detail controls while
 * _isUpdating is set, and later edits in those controls are written back to SelectedCp.
 * UpdateCableGfx draws one cylinder for each pair of neighbouring points and writes their summed
 * length into the length box, but only for a CreateCableTool. CheckInput is an empty overridable
 * hook that runs after most edits, and ValidateToolControl reports _validInput.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio.Stations.Forms;
using RobotStudio.API.Internal;
using RobotStudio.Services.Physics;

namespace RobotStudio.UI.Physics {
  public abstract partial class CableTool : ToolControlBase {
    /// <summary>
    /// Set only by the list selection handler, so it can lag behind SelectedCp, which reads the
    /// list box live each time.
    /// </summary>
    protected CpInfo _selectedCp;
    /// <summary>
    /// True while code pushes a point's values into the controls, so their change handlers return
    /// early instead of writing those same values back into the point.
    /// </summary>
    protected bool _isUpdating;
    protected bool _validInput;
    protected CpFreehandObject _cpFreehand;

    public CableTool() {
      InitializeComponent();

      // The attach selector only accepts GraphicComponent objects, offered from the active
      // station, and the material list only holds library materials flagged as cable materials.
      this.objAttached.AddValidType(typeof(GraphicComponent));
      this.objAttached.AddDropDownScope(Station.ActiveStation);
      this.comboBoxMaterial.Items.AddRange(PhysicsMaterialLibrary.Materials.Where(m => m.IsCableMaterial).ToArray());

      _cpFreehand = new CpFreehandObject(this);
    }

    /// <summary>
    /// Called from Dispose after base disposal: it clears each point's graphics, detaches the
    /// freehand object by passing null, and hides the notification area.
    /// </summary>
    protected virtual void OnDispose() {
      foreach (CpInfo cp in this.listBoxCtrlPoints.Items) {
        cp.ClearGfx();
      }
      _cpFreehand.Update(null);
      UIEnvironment.HideNotificationArea();
    }

    void numRadius_ValueChanged(object sender, System.EventArgs e) {
      foreach (CpInfo cp in this.listBoxCtrlPoints.Items) {
        // Every point gets the new radius, and the redraw is needed because the cylinders are
        // sized from numRadius.Value.
        cp.CableRadius = this.numRadius.Value;
      }
      UpdateCableGfx();
      CheckInput();
    }

    private void buttonRemove_Click(object sender, System.EventArgs e) {
      if (_selectedCp != null) {
        // Graphics are cleared before removal because UpdateCableGfx only deletes graphics of
        // points still in the list.
        _selectedCp.ClearGfx();
        this.listBoxCtrlPoints.Items.Remove(_selectedCp);
        UpdateCableGfx();
        UpdateNotification();
        CheckInput();
      }
    }

    private void listBoxCtrlPoints_SelectedIndexChanged(object sender, System.EventArgs e) {
      if (_selectedCp != null) {
        _selectedCp.Highlight = false;
      }

      _selectedCp = this.listBoxCtrlPoints.SelectedItem as CpInfo;

      if (_selectedCp != null) {
        _selectedCp.Highlight = true;

        this.groupBoxCP.Enabled = true;
        this.groupBoxCP.Text = _selectedCp.Name;
        this.buttonRemove.Enabled = true;

        // Setting the radios and value controls raises their change handlers, and the guard stops
        // those handlers from writing back into SelectedCp.
        _isUpdating = true;
        this.radioInitial.Checked = !_selectedCp.Attached;
        this.radioAttached.Checked = _selectedCp.Attached;
        this.positionPosition.Value = _selectedCp.Position;
        this.objAttached.SelectedObject = _selectedCp.AttachedTo;
        this.checkBoxFixedDir.Checked = _selectedCp.FixedDir;
        this.directionControl.Value = _selectedCp.Direction;
        _isUpdating = false;
      } else {
        this.groupBoxCP.Enabled = false;
        this.groupBoxCP.Text = string.Empty;
        this.buttonRemove.Enabled = false;
      }
      _cpFreehand.Update(_selectedCp);
      CheckInput();
    }

    private void radioPointType_CheckedChanged(object sender, System.EventArgs e) {
      // Enable states are set before the guard check so they also follow values loaded from a
      // newly selected point.
      this.objAttached.Enabled = checkBoxFixedDir.Enabled = this.radioAttached.Checked;
      this.directionControl.Enabled = this.radioAttached.Checked && checkBoxFixedDir.Checked;

      if (_isUpdating) {
        return;
      }
      this.SelectedCp.Attached = this.radioAttached.Checked;
      this.listBoxCtrlPoints.RefreshSelectedItem();
      CheckInput();
    }

    private void positionPosition_ValueChanged(object sender, System.EventArgs e) {
      if (_isUpdating) {
        return;
      }
      this.SelectedCp.Position = this.positionPosition.Value;
      UpdateCableGfx();
    }

    private void objAttached_SelectedObjectChanged(object sender, System.EventArgs e) {
      if (_isUpdating) {
        return;
      }
      this.SelectedCp.AttachedTo = this.objAttached.SelectedObject as GraphicComponent;
      this.listBoxCtrlPoints.RefreshSelectedItem();
      CheckInput();
    }

    private void directionControl_ValueChanged(object sender, System.EventArgs e) {
      if (_isUpdating) {
        return;
      }
      this.SelectedCp.Direction = this.directionControl.Value;
      CheckInput();
    }

    private void checkBoxFixedDir_CheckedChanged(object sender, System.EventArgs e) {
      this.directionControl.Enabled = this.radioAttached.Checked && checkBoxFixedDir.Checked;
      if (_isUpdating) {
        return;
      }
      this.SelectedCp.FixedDir = checkBoxFixedDir.Checked;
      CheckInput();
    }

    private void linkLabelMaterial_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
      CommandBarButton.FromID("PhysicsMaterialManager").Execute();
    }

    private void comboBoxMaterial_SelectedIndexChanged(object sender, EventArgs e) {
      // Nothing is selected when a cable's material matches no library entry; the modulus stays.
      if (comboBoxMaterial.SelectedIndex == -1) {
        return;
      }
      var mat = (comboBoxMaterial.SelectedItem as PhysicsMaterialLibraryItem).Material;
      // Scales the material modulus by 1e-6 into the MPa unit shown on the label; for example, 5
      // 000 000 becomes 5.
      numYoungs.Value = mat.CableYoungsModulus * 0.000001;
    }

    /// <summary>
    /// The hint depends on the point count: with 0 it asks for a start point, with 1 for an end
    /// point, and with 2 or more it explains how to insert or move points.
    /// </summary>
    protected void UpdateNotification() {
      if (this is CreateCableTool) {
        if (this.listBoxCtrlPoints.Items.Count == 0) {
          UIEnvironment.ShowNotificationArea(null, "Select a start point for the cable. Click on a surface or frame to attach the start point.");
        } else if (this.listBoxCtrlPoints.Items.Count == 1) {
          UIEnvironment.ShowNotificationArea(null, "Select an end point for the cable. Click on a surface or frame to attach the end point.");
        } else {
          UIEnvironment.ShowNotificationArea(null, "Click on the cable to insert a control point. Click on a control point to move it.");
        }
      }
    }

    protected virtual void CheckInput() {

    }
    
    protected CpInfo SelectedCp {
      get {
        return this.listBoxCtrlPoints.SelectedItem as CpInfo;
      }
    }

    /// <summary>
    /// The cylinder for each segment is stored on its later point, and its frame has k along the
    /// segment, i normal to it, j = k×i, and its origin at the earlier point. For points (0,0,0),
    /// (0,0,0) and (0,0,1), the second pair is skipped as zero length and the third draws a
    /// cylinder of length 1, so the total is 1.
    /// </summary>
    internal void UpdateCableGfx() {
      if (this is CreateCableTool) {
        double length = 0.0;
        TemporaryGraphicCollection temporaryGraphics = Station.ActiveStation.TemporaryGraphics;
        CpInfo lastCpInfo = null; // previous ctrl point

        // Loop over all ctrl points
        foreach (CpInfo cp in this.listBoxCtrlPoints.Items) {
          if (cp._cableGfx != null) {
            cp._cableGfx.Delete();
            cp._cableGfx = null;
          }

          if (lastCpInfo != null && lastCpInfo.Position != cp.Position) { // Don't draw zero-length segments
            Vector3 v = (cp.Position - lastCpInfo.Position);

            double lengthV = v.Length();
            length += lengthV;
            Vector3 k = v;
            k.Normalize();
            Vector3 i = k.Normal();
            Vector3 j = k.Cross(i);
            Matrix4 matrix4 = new Matrix4(i, j, k, lastCpInfo.Position);
            cp._cableGfx = temporaryGraphics.DrawCylinder(matrix4, numRadius.Value, lengthV, Color.FromArgb(160, Color.LightGray));
            cp._cableGfx.Pickable = true;
          }
          lastCpInfo = cp;
        }
        this.numCableLength.Value = length;
      }
    }

    internal void OnControlPointMoved() {
      // Refreshes the controls after a point is moved elsewhere, with the guard set so the values
      // are not echoed back.
      _isUpdating = true;
      this.positionPosition.Value = _selectedCp.Position;
      this.directionControl.Value = _selectedCp.Direction;
      _isUpdating = false;
    }

    protected override bool ValidateToolControl() {
      return _validInput;
    }

    /// <summary>
    /// Also runs when UpdateCableGfx writes the summed length into this box.
    /// </summary>
    private void numCableLength_ValueChanged(object sender, EventArgs e) {
      CheckInput();
    }
  }
}
