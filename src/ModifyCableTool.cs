/*
 * Edits an existing cable chosen in the selection: its material, Young's modulus, length and
 * radius. Each selection change fills the fields from the single selected cable under a guard
 * flag, then CheckInput decides whether Apply is allowed. Apply writes the material and modulus,
 * then changes the length in bounded steps through the physics service, reads back the length
 * actually reached and finally sets the radius. CpInfo holds one control point and its temporary
 * graphics for the cable tools. CpFreehandObject connects the view's freehand dragging to the
 * selected point and reports each move back to the tool.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.Stations.Forms;
using ABB.Robotics.Math;
using RobotStudio.Services.Physics;
using RobotStudio.API.Internal;

namespace RobotStudio.UI.Physics
{
    /// <summary>
    /// A tool control for modifying existing cables.
    /// </summary>
    public class ModifyCableTool : CableTool
    {
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public ModifyCableTool() : base()
        {
            Caption = "Modify Cable";
            // Some parts of the UI cannot be reused
            groupBoxCP.Visible = false;
            flowLayoutPanel1.Visible = false;
            listBoxCtrlPoints.Visible = false;
            labelCtrlPoints.Visible = false;
            // With the lower controls hidden, the tool ends 8 pixels below the modulus field.
            Height = numYoungs.Bottom + 8;

            ShowApplyButton = true;
            // Because the tool needs a selection and follows selection changes, the handler below
            // runs each time the selection changes.
            NeedsSelection = true;
            SupportsSelectionChange = true;
            StickySelection = true;

            SelectionChanged += ModifyCableTool_SelectionChanged;
            Apply += ModifyCableTool_Apply;
        }
        #endregion

        /// <summary>
        /// Returns null unless exactly one cable is selected.
        /// </summary>
        private Cable SelectedCable { get { return Selection.OfType<Cable>().Count() == 1 ? Selection.OfType<Cable>().Single() : null; } }

        /// <summary>
        /// Copies the selected cable's values into the fields. The flag is held while doing so, so
        /// the change handlers do not treat this as user input. Without a single selected cable the
        /// fields stay as they are and CheckInput disables Apply.
        /// </summary>
        private void ModifyCableTool_SelectionChanged(object sender, EventArgs e)
        {
            Cable cable = SelectedCable;
            if (cable == null)
            {
                CheckInput();
                return;
            }
            var mat = cable.GetPhysicsMaterial();

            _isUpdating = true;
            comboBoxMaterial.SelectedItem = PhysicsMaterialLibrary.FindMatchingMaterial(mat);
            numCableLength.Value = cable.GetLength();
            numMaxSegmentLength.Value = cable.MaxSegmentLength;
            numRadius.Value = cable.Radius;
            // The stored modulus is divided by 1e6 for display, the inverse of Apply's scaling, so
            // 2e8 shows as 200.
            numYoungs.Value = mat.CableYoungsModulus * 1e-6;
            _isUpdating = false;
            // The fields may not have changed, so their handlers may not have checked the input.
            CheckInput();
        }

        protected override bool ValidateToolControl()
        {
            return base.ValidateToolControl();
        }

        /// <summary>
        /// A single cable must be selected, the length must be positive, and the radius must lie
        /// between 0.001 and 1.5 times the current length. For example, a 2 m cable accepts radii
        /// up to 3.
        /// </summary>
        protected override void CheckInput()
        {
            var cable = SelectedCable;
            _validInput = true;
            if (numCableLength.Value <= 0)
            {
                _validInput = false;
            }
            if (cable == null || numRadius.Value < 0.001 || numRadius.Value > cable.GetLength() * 1.5)
            {
                _validInput = false;
            }
        }

        private void ModifyCableTool_Apply(object sender, EventArgs e)
        {
            Cable cable = SelectedCable;
            // With no material chosen (index −1), the cable's own material is reused, so only the
            // modulus changes.
            var mat = comboBoxMaterial.SelectedIndex == -1 ? cable.GetPhysicsMaterial() : (comboBoxMaterial.SelectedItem as PhysicsMaterialLibraryItem).Material;
            mat.CableYoungsModulus = numYoungs.Value * 1e6;
            cable.SetPhysicsMaterial(mat);

            double requestedCableLength = numCableLength.Value;
            double currentCableLength = cable.GetLength();
            // Lengths that AlmostEquals (argument 5) treats as equal skip the adjustment entirely.
            if (!Globals.AlmostEquals(requestedCableLength, currentCableLength, 5))
            {
                Cursor.Current = Cursors.WaitCursor;
                // L is the remaining change in length: positive to lengthen, negative to shorten.
                double L = requestedCableLength - currentCableLength;
                while (Math.Abs(L) > 0.00001)
                {
                    // Each step is at most a tenth of the length reached so far, so the steps
                    // compound. Going from 1 to 2 takes steps of 0.1, 0.11, 0.121 and so on, until
                    // the remainder fits in one step.
                    double maxStep = currentCableLength / 10.0;
                    // The final step equals the remainder, which brings L to zero and ends the
                    // loop; the loop also stops once at most 0.00001 remains.
                    double step = Math.Abs(L) > maxStep ? Math.Sign(L) * maxStep : L;
                    L -= step;
                    currentCableLength += step;
                    ApiServices.Physics.AdjustCableLength(cable, step);
                }
            }
            // Shows the length the service actually produced, which can differ from the tracked
            // sum.
            numCableLength.Value = cable.GetLength();

            // The radius is set after the length change.
            cable.Radius = numRadius.Value;
            Cursor.Current = Cursors.Default;
        }
    }

    /// <summary>
    /// Control point info.
    /// </summary>
    public class CpInfo
    {
        string _name;
        /// <summary>
        /// The pickable sphere; it is internal so the create tool can match a picked graphic to its
        /// point.
        /// </summary>
        internal TemporaryGraphic _posGfx;
        TemporaryGraphic _dirGfx;
        TemporaryGraphic _nameGfx;
        /// <summary>
        /// The cable segment graphic belonging to this point; it is not assigned in this class but
        /// is deleted in ClearGfx.
        /// </summary>
        internal TemporaryGraphic _cableGfx;
        double _radius;
        bool _highlight;
        bool _fixedDir;

        /// <summary>
        /// Attached must be true before FixedDir or Direction is set, because UpdateDirGfx draws a
        /// line only for attached points.
        /// </summary>
        public bool Attached;
        public GraphicComponent AttachedTo;

        /// <summary>
        /// Rebuilds a point from a stored control point: a non-null AttachedTo means attached, and
        /// a non-zero direction means fixed. Attached is set first so the direction properties can
        /// draw their line.
        /// </summary>
        public CpInfo(string name, CableControlPoint cp, double cableRadius)
            : this(name, cp.Position, cableRadius)
        {
            Attached = cp.AttachedTo != null;
            AttachedTo = cp.AttachedTo;
            FixedDir = cp.Direction != Vector3.ZeroVector;
            Direction = cp.Direction;
        }

        Vector3 _pos = Vector3.ZeroVector, _dir = Vector3.ZeroVector;

        /// <summary>
        /// Draws a half-transparent sphere at 1.2 times the given radius and a topmost label; no
        /// direction line exists until FixedDir or Direction is set.
        /// </summary>
        public CpInfo(string name, Vector3 pos, double cableRadius)
        {
            _name = name;
            _pos = pos;
            _radius = cableRadius;
            TemporaryGraphicCollection tgc = Station.ActiveStation.TemporaryGraphics;
            _posGfx = tgc.DrawSphere(_pos, _radius * 1.2, Color.FromArgb(128, Color.Cyan));
            _posGfx.Pickable = true;
            _nameGfx = tgc.DrawText(_pos, _name);
            _nameGfx.Topmost = true;
        }

        public bool FixedDir
        {
            get
            {
                return _fixedDir;
            }
            set
            {
                _fixedDir = value;
                UpdateDirGfx();
            }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; _nameGfx.Text = _name; }
        }

        public Vector3 Position
        {
            get { return _pos; }
            // The sphere, the label and any direction line share one pure-translation matrix,
            // since the line is drawn around the origin.
            set
            {
                _pos = value;
                var m = new Matrix4(_pos);
                _posGfx.Matrix = m;
                _nameGfx.Matrix = m;
                if (_dirGfx != null)
                {
                    _dirGfx.Matrix = m;
                }
            }
        }

        public Vector3 Direction
        {
            get { return _dir; }
            set { _dir = value; UpdateDirGfx(); }
        }

        /// <summary>
        /// The old line is always deleted. A new one is drawn only for an attached point with a
        /// fixed, non-zero direction; the stored direction is normalized in place, and the line
        /// spans ±3 radii, so radius 0.01 gives a length of 0.06.
        /// </summary>
        private void UpdateDirGfx()
        {
            if (_dirGfx != null)
            {
                _dirGfx.Delete();
                _dirGfx = null;
            }
            if (Attached && _fixedDir && _dir != Vector3.ZeroVector)
            {
                _dir.Normalize();
                _dirGfx = Station.ActiveStation.TemporaryGraphics.DrawLine(-_dir * _radius * 3, _dir * _radius * 3, 3, Color.White);
                _dirGfx.Matrix = new Matrix4(_pos);
            }
        }

        public bool Highlight
        {
            set
            {
                _highlight = value;
                if (_posGfx != null)
                {
                    // An alpha of 128 keeps the sphere half transparent; red marks the highlighted
                    // point.
                    _posGfx.Color = Color.FromArgb(128, _highlight ? Color.Red : Color.Cyan);
                }
            }
        }

        public double CableRadius
        {
            set
            {
                // An equal value does nothing. A new value redraws the sphere at the new size,
                // keeps the highlight colour, and reassigns Direction to redraw the line at the
                // new length.
                if (value != _radius)
                {
                    _radius = value;
                    _posGfx.Delete();
                    _posGfx = Station.ActiveStation.TemporaryGraphics.DrawSphere(_pos, _radius * 1.2, Color.FromArgb(128, _highlight ? Color.Red : Color.Cyan));
                    _posGfx.Pickable = true;
                    Direction = _dir; // Update rendered direction vector
                }
            }
        }

        public override string ToString()
        {
            string info = Name;
            if (Attached)
            {
                info += string.Format(" (attached to '{0}')", AttachedTo?.Name ?? "<none>");
            }
            return info;
        }

        /// <summary>
        /// Expects the sphere and label to still exist, so it is called once per point before the
        /// point is dropped.
        /// </summary>
        public void ClearGfx()
        {
            _posGfx.Delete();
            _posGfx = null;
            if (_dirGfx != null)
                _dirGfx.Delete();
            _dirGfx = null;
            _nameGfx.Delete();
            _nameGfx = null;
            if (_cableGfx != null)
                _cableGfx.Delete();
            _cableGfx = null;
        }
    }

    /// <summary>
    /// Freehand object for <see cref="CpInfo"/>.
    /// </summary>
    public class CpFreehandObject : IFreehandObject
    {
        CpInfo _cp;
        CableTool _ct;
        GraphicControl _gc;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ct"></param>
        public CpFreehandObject(CableTool ct)
        {
            _ct = ct;
        }

        /// <summary>
        /// Releases the previous point from the active picker, then binds the new point; passing
        /// null only releases. The mode is switched to MoveXYZ only when none is set, so an
        /// existing mode is kept.
        /// </summary>
        internal void Update(CpInfo cp)
        {
            if (_gc != null)
            {
                if (_gc.Picker != null)
                {
                    _gc.Picker.FreehandObject = null;
                }
                _gc = null;
            }
            _cp = cp;
            if (_cp != null)
            {
                _gc = GraphicControl.ActiveGraphicControl;
                if (_gc.Picker != null)
                {
                    if (_gc.Picker.FreehandMode == FreehandMode.None)
                    {
                        _gc.Picker.FreehandMode = FreehandMode.MoveXYZ;
                    }
                    _gc.Picker.FreehandObject = this;
                }
            }
        }

        public bool BeforeManipulation(FreehandMode mode, Axis axis)
        {
            return true;
        }

        public void AfterManipulation()
        {
            // The cable graphic is redrawn only once a drag ends.
            _ct.UpdateCableGfx();
        }

        /// <summary>
        /// A free point returns a pure translation. A fixed point returns a frame whose z axis is
        /// its direction, with x from Normal() and y = d × n, so rotating the handle turns the
        /// direction.
        /// </summary>
        public Matrix4 GetTransform()
        {
            if (_cp.Direction == Vector3.ZeroVector)
            {
                return new Matrix4(_cp.Position);
            }
            else
            {
                Vector3 d = _cp.Direction;
                d.Normalize();
                Vector3 n = d.Normal();
                Vector3 c = d.Cross(n);
                return new Matrix4(n, c, d, _cp.Position);
            }
        }

        public bool SetTransform(Matrix4 transform)
        {
            // The point takes the transform's position. A fixed direction follows the transform's
            // z axis, while a free direction stays zero, so rotation has no effect on it.
            _cp.Position = transform.Translation;
            if (_cp.Direction != Vector3.ZeroVector)
            {
                _cp.Direction = new Vector3(transform.z);
            }
            // The tool is notified on each move during the drag, while the cable redraw waits for
            // AfterManipulation.
            _ct.OnControlPointMoved();
            return true;
        }
    }
}
