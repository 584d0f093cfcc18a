/*
 * This is a panel for creating a physics constraint. The user picks two parts, a position and, for
 * axis-based types, a direction, while derived tools set the constraint type. Each change to the
 * axis inputs redraws a temporary arrow preview. Validation decides when creation is allowed.
 * Apply builds the constraint through the overridable CreateConstraint, gives it a unique name,
 * logs it, selects it and adds it to the active station. A placeholder part stands for the world
 * in the second selector and becomes null before the constraint is built.
 */
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.API.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio.Stations.Forms;

namespace RobotStudio.UI.Physics
{
    public class AddConstraintTool : ToolControlBase
    {
        private System.ComponentModel.IContainer components;
        protected PhysicsConstraintType ConstraintType { get; set; }
        private ObjectSelectionControl selControlPart1;
        private ObjectSelectionControl selControlPart2;
        protected ABB.Robotics.RobotStudio.Stations.Forms.DirectionControl axisDirection;
        protected ABB.Robotics.RobotStudio.Stations.Forms.PositionControl axisPosition;

        /// <summary>
        /// This placeholder is offered only in the second selector's drop-down; Apply replaces it
        /// with null.
        /// </summary>
        private Part _fakeWorldPart;

        /// <summary>
        /// These are the arrow graphics currently drawn for the axis; the field is null when no
        /// preview is shown.
        /// </summary>
        private TemporaryGraphic[] _axisPreview = null;

        public AddConstraintTool()
        {
            InitializeComponent();

            selControlPart1.AddValidType(typeof(Part));
            selControlPart1.AddValidType(typeof(GraphicComponentGroup));

            selControlPart2.AddValidType(typeof(Part));
            selControlPart2.AddValidType(typeof(GraphicComponentGroup));

            // Both selectors reject fixed parts before the new selection takes effect.
            selControlPart1.SelectedObjectChanging += SelControlPart_SelectedObjectChanging;
            selControlPart2.SelectedObjectChanging += SelControlPart_SelectedObjectChanging;

            _fakeWorldPart = new Part();
            _fakeWorldPart.Name = Resource.ConstraintTargetWorld;
            selControlPart2.AddDropDownValue(_fakeWorldPart);

            selControlPart1.AddDropDownScope(Station.ActiveStation);
            selControlPart2.AddDropDownScope(Station.ActiveStation);

            axisPosition.ValueChanged += AxisChanged;
            axisDirection.ValueChanged += AxisChanged;
            this.Deactivate += AddConstraintTool_Deactivate;
        }

        /// <summary>
        /// Deleting the preview here keeps arrows from staying in the station after the tool is
        /// deactivated.
        /// </summary>
        void AddConstraintTool_Deactivate(object sender, EventArgs e)
        {
            if (_axisPreview != null)
            {
                for (int i = 0; i < _axisPreview.Length; ++i)
                    _axisPreview[i].Delete();

                _axisPreview = null;
            }
        }

        void AxisChanged(object sender, EventArgs e)
        {
            // Old arrows are removed first, so each change leaves at most one pair of arrows.
            if (_axisPreview != null)
            {
                for (int i = 0; i < _axisPreview.Length; ++i)
                    _axisPreview[i].Delete();

                _axisPreview = null;
            }

            Vector3 direction = axisDirection.Value;

            // A near-zero direction cannot be normalized, so no preview is drawn, though the old
            // one has already been cleared.
            if (direction.SquareLength() < 0.0000000001)
                return;

            direction.Normalize();
            // Each arrow spans half a unit, so together they give a unit-length axis centred on
            // the position. For example, a direction of (0,0,3) becomes (0,0,0.5).
            direction *= 0.5;

            Vector3 origin = axisPosition.Value;

            _axisPreview = new TemporaryGraphic[2];

            double width = 0.05;
            double arrowDimMM = 2.0;

            _axisPreview[0] = Station.ActiveStation.TemporaryGraphics.DrawArrow(
                origin,
                origin - direction,
                width,
                arrowDimMM,
                Color.Turquoise);

            // Both arrows point the same way, from origin plus direction, through origin, to
            // origin minus direction.
            _axisPreview[1] = Station.ActiveStation.TemporaryGraphics.DrawArrow(
                origin + direction,
                origin,
                width,
                arrowDimMM,
                Color.Turquoise);

        }

        private void SelControlPart_SelectedObjectChanging(object sender, ObjectSelectionControlChangingEventArgs e)
        {
            var g = e.ChangingObject as GraphicComponent;

            // The world placeholder is exempt from the fixed-part check.
            if (g != null && g != _fakeWorldPart && g.PhysicsMotionControl == PhysicsMotionControl.FIXED)
                e.Cancel = true;
        }

        private void AddConstraintTool_Apply(object sender, EventArgs e)
        {
            var part1 = (GraphicComponent)selControlPart1.SelectedObject;
            var part2 = (GraphicComponent)selControlPart2.SelectedObject;

            // A world selection becomes a null second part, which CreateConstraint treats as the
            // world frame.
            if (part2 == _fakeWorldPart)
                part2 = null;

            PhysicsConstraint c = CreateConstraint(part1, part2);

            string name = ABBInternal.StationLogic.NamingManager.GetUniqueNameForType(typeof(PhysicsConstraint), 
                Station.ActiveStation);
            c.Name = name;
            
            Logger.AddMessage(new LogMessage(
                string.Format("Physics constraint {0} created", name), LogMessageSeverity.Information));

            // The new constraint replaces whatever was selected before.
            Selection.SelectedObjects.Clear();
            Selection.SelectedObjects.Add(c);

            Station.ActiveStation.PhysicsConstraints.Add(c);
        }

        protected override bool ValidateToolControl()
        {
            var p1 = selControlPart1.SelectedObject as GraphicComponent;
            var p2 = selControlPart2.SelectedObject as GraphicComponent;
            
            // Both selectors must hold a component, and the world placeholder counts as one.
            if (p1 == null || p2 == null)
                return false;

            if (p1.PhysicsMotionControl == PhysicsMotionControl.FIXED)
                return false;

            // A fixed second part is refused unless it is the world placeholder.
            if (p2.PhysicsMotionControl == PhysicsMotionControl.FIXED && p2 != _fakeWorldPart)
                return false;

            // The direction is checked only when its input is visible, so point-based tools skip
            // this check.
            if (axisDirection.Visible)
            {
                if (axisDirection.Value.SquareLength() < 0.0000000001)
                    return false;
            }

            // At least one of the two parts must be dynamic.
            return p1.PhysicsMotionControl == PhysicsMotionControl.DYNAMIC ||
                   p2.PhysicsMotionControl == PhysicsMotionControl.DYNAMIC;
        }

        /// <summary>
        /// By default the constraint is built from a ray made of the position and the unnormalized
        /// direction; point-based tools override this.
        /// </summary>
        protected virtual PhysicsConstraint CreateConstraint(GraphicComponent part1, GraphicComponent part2)
        {
            Ray r = new Ray(axisPosition.Value, axisDirection.Value);
            return new PhysicsConstraint(ConstraintType, part1, part2, r);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            axisDirection = new DirectionControl();
            axisPosition = new PositionControl();
            selControlPart1 = new ObjectSelectionControl();
            selControlPart2 = new ObjectSelectionControl();
            SuspendLayout();
            // 
            // axisDirection
            // 
            axisDirection.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            axisDirection.LabelText = "Axis Direction";
            axisDirection.Location = new Point(12, 125);
            axisDirection.Margin = new Padding(0);
            axisDirection.Name = "axisDirection";
            axisDirection.ReadOnly = false;
            axisDirection.Size = new Size(219, 33);
            axisDirection.TabIndex = 0;
            // 
            // axisPosition
            // 
            axisPosition.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            axisPosition.ErrorProviderControl = null;
            axisPosition.ExpressionErrorString = "Bad Expression";
            axisPosition.LabelQuantity = BuiltinQuantity.Length;
            axisPosition.LabelText = "Axis Position";
            axisPosition.Location = new Point(12, 86);
            axisPosition.MaxValueErrorString = "Value exceeds maximum";
            axisPosition.MinValueErrorString = "Value is below minimum";
            axisPosition.Name = "axisPosition";
            axisPosition.NumTextBoxes = 3;
            axisPosition.ReadOnly = false;
            axisPosition.RefCoordSys = null;
            axisPosition.ShowLabel = true;
            axisPosition.Size = new Size(219, 34);
            axisPosition.TabIndex = 1;
            axisPosition.VerticalLayout = false;
            // 
            // selControlPart1
            // 
            selControlPart1.AutoSelectNextControl = true;            
            selControlPart1.Filter = null;            
            selControlPart1.InitialText = "";            
            selControlPart1.LabelText = "First Part";            
            selControlPart1.Location = new Point(12, 4);            
            selControlPart1.Name = "selControlPart1";            
            selControlPart1.ReadOnly = false;            
            selControlPart1.SelectedObject = null;            
            selControlPart1.Size = new Size(219, 35);            
            selControlPart1.TabIndex = 2;            
            selControlPart1.Text = "objectSelectionControl1";            
            // 
            // selControlPart2
            // 
            selControlPart2.AutoSelectNextControl = true;            
            selControlPart2.Filter = null;            
            selControlPart2.InitialText = "";            
            selControlPart2.LabelText = "Second Part";            
            selControlPart2.Location = new Point(12, 45);            
            selControlPart2.Name = "selControlPart2";            
            selControlPart2.ReadOnly = false;            
            selControlPart2.SelectedObject = null;            
            selControlPart2.Size = new Size(219, 35);            
            selControlPart2.TabIndex = 3;            
            selControlPart2.Text = "objectSelectionControl2";            
            // 
            // AddConstraintTool
            // 
            Caption = "Create Constraint";
            Controls.Add(selControlPart2);
            Controls.Add(selControlPart1);
            Controls.Add(axisPosition);
            Controls.Add(axisDirection);
            Name = "AddConstraintTool";
            ShowCloseButton = true;
            ShowCreateButton = true;
            Size = new Size(244, 175);
            Apply += AddConstraintTool_Apply;
            ResumeLayout(false);
        }
    }
}
