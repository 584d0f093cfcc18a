using System;
using System.Linq;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations.Forms;
using RobotStudio.API.Internal;
using ABB.Robotics.RobotStudio.Stations;
using ABBInternal.GUISupport;
using ABB.Robotics.RobotStudio.Environment;

namespace RobotStudio.UI.Physics
{
    /// <summary>
    /// Property editing tool window for physics constraints
    /// </summary>
    public class ConstraintPropertiesTool : ToolControlBase
    {
        private System.ComponentModel.IContainer components;
        private PropertyGrid propertyGrid;

        //Constructor
        public ConstraintPropertiesTool()
        {
            InitializeComponent();
            propertyGrid.LineColor = UIEnvironment.VisualStyle.GetThemeColor(ThemeColor.ActiveColor);
            SelectionChanged += ConstraintPropertiesTool_SelectionChanged;
            Apply += ConstraintPropertiesTool_Apply;
            propertyGrid.PropertyValueChanged += propertyGrid_PropertyValueChanged;
        }

        void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            EnableApplyButton(true);
        }

        /// <summary>
        /// A new selection rebuilds the grid and disables Apply, so edits made for the previous
        /// constraint are not applied to the new one.
        /// </summary>
        void ConstraintPropertiesTool_SelectionChanged(object sender, EventArgs e)
        {
            PopulateGrid();
            EnableApplyButton(false);
        }

        void PopulateGrid()
        {
            DynamicPropertyContainer cont = new DynamicPropertyContainer();

            // Only the first selected item is edited; when it is not a PhysicsConstraint the grid
            // keeps what it showed before.
            PhysicsConstraint c = Selection.FirstOrDefault() as PhysicsConstraint;
            if (c == null)
                return;

            //Elasticity
            double[] elasticity = c.GetElasticity();

            cont.AddProperty("Name", "Name", typeof(string), c.Name, false, "(Joint)");
            cont.AddProperty("Enabled", "Enabled", typeof(bool), c.IsEnabled, false, "(Joint)");
            // Always shown as false and read-only; Apply never reads it back.
            cont.AddProperty("InternalCollisions", "Internal Collisions", typeof(bool), false, true, "(Joint)");

            //Joint
            if (c.ConstraintType == PhysicsConstraintType.Hinge ||
                c.ConstraintType == PhysicsConstraintType.Slider)
            {
                // A hinge has three translation and two rotation elasticity values, a slider two
                // translation and three rotation, so idx walks the array in the order the values
                // are added.
                bool isHinge = c.ConstraintType == PhysicsConstraintType.Hinge;
                int idx = 0;

                //Elasticity
                cont.AddProperty("ElasticityTransX", "Translation X (N/m)", typeof(double), elasticity[idx++], false, "Elasticity");
                cont.AddProperty("ElasticityTransY", "Translation Y (N/m)", typeof(double), elasticity[idx++], false, "Elasticity");
                if (isHinge)
                    cont.AddProperty("ElasticityTransZ", "Translation Z (N/m)", typeof(double), elasticity[idx++], false, "Elasticity");
                cont.AddProperty("ElasticityRotX", "Rotation X (Nm/rad)", typeof(double), elasticity[idx++], false, "Elasticity");
                cont.AddProperty("ElasticityRotY", "Rotation Y (Nm/rad)", typeof(double), elasticity[idx++], false, "Elasticity");
                if (!isHinge)
                    cont.AddProperty("ElasticityRotZ", "Rotation Z (Nm/rad)", typeof(double), elasticity[idx++], false, "Elasticity");

                //Params
                AddMotorProperties(cont, isHinge, c.GetMotorParameters(0), "Motor");
                AddLimitProperties(cont, isHinge, c.GetLimitParameters(0), "Limits");
                AddSpringProperties(cont, isHinge, c.GetSpringParameters(0), "Spring");
            }
            else if (c.ConstraintType == PhysicsConstraintType.Cylinder)
            {
                //Elasticity
                cont.AddProperty("ElasticityTransX", "Translation X (N/m)", typeof(double), elasticity[0], false, "Elasticity");
                cont.AddProperty("ElasticityTransY", "Translation Y (N/m)", typeof(double), elasticity[1], false, "Elasticity");
                cont.AddProperty("ElasticityRotX", "Rotation X (Nm/rad)", typeof(double), elasticity[2], false, "Elasticity");
                cont.AddProperty("ElasticityRotY", "Rotation Y (Nm/rad)", typeof(double), elasticity[3], false, "Elasticity");

                //Params
                AddMotorProperties(cont, true, c.GetMotorParameters(0), "Angular Motor");
                AddMotorProperties(cont, false, c.GetMotorParameters(1), "Linear Motor");
                AddLimitProperties(cont, true, c.GetLimitParameters(0), "Angular Limits");
                AddLimitProperties(cont, false, c.GetLimitParameters(1), "Linear Limits");
                AddSpringProperties(cont, true, c.GetSpringParameters(0), "Angular Spring");
                AddSpringProperties(cont, false, c.GetSpringParameters(1), "Linear Spring");
            }
            else if (c.ConstraintType == PhysicsConstraintType.Ball)
            {
                //Elasticity
                cont.AddProperty("ElasticityTransX", "Translation X", typeof(double), elasticity[0], false, "Elasticity");
                cont.AddProperty("ElasticityTransY", "Translation Y", typeof(double), elasticity[1], false, "Elasticity");
                cont.AddProperty("ElasticityTransZ", "Translation Z", typeof(double), elasticity[2], false, "Elasticity");
            }
            else if (c.ConstraintType == PhysicsConstraintType.d6)
            {
                //Elasticity
                cont.AddProperty("ElasticityTransX", "Translation X", typeof(double), elasticity[0], false, "Elasticity");
                cont.AddProperty("ElasticityTransY", "Translation Y", typeof(double), elasticity[1], false, "Elasticity");
                cont.AddProperty("ElasticityTransZ", "Translation Z", typeof(double), elasticity[2], false, "Elasticity");
                cont.AddProperty("ElasticityRotX", "Rotation X (Nm/rad)", typeof(double), elasticity[3], false, "Elasticity");
                cont.AddProperty("ElasticityRotY", "Rotation Y (Nm/rad)", typeof(double), elasticity[4], false, "Elasticity");
                cont.AddProperty("ElasticityRotZ", "Rotation Z (Nm/rad)", typeof(double), elasticity[5], false, "Elasticity");
            }

            propertyGrid.SelectedObject = cont;
        }

        /// <summary>
        /// Adds the spring fields under the given category; rot selects angular units (rad, Nm)
        /// over linear ones (m, N). The property keys are the same for every category, so in the
        /// cylinder case the second call reuses the keys of the first.
        /// </summary>
        static void AddSpringProperties(DynamicPropertyContainer cont, bool rot, PhysicsSpringParameters spring, string category)
        {
            cont.AddProperty("SpringEnabled", "Enabled", typeof(bool), spring.Enabled, false, category);
            cont.AddProperty("SpringPosition", "Desired Position " + (rot ? "(rad)" : "(m)"), typeof(double), spring.Position, false, category);
            cont.AddProperty("SpringElasticity", "Elasticity " + (rot ? "(??)" : "(??)"), typeof(double), spring.Elasticity, false, category);
            cont.AddProperty("SpringDamping", "Damping " + (rot ? "(??)" : "(??)"), typeof(double), spring.DampingCoefficient, false, category);
            cont.AddProperty("SpringMaxForce", rot ? "Max Torque (Nm)" : "Max Force (N)", typeof(double), spring.MaxForce, false, category);
        }

        /// <summary>
        /// Adds the limit fields; the keys must match the names read back in
        /// ConstraintPropertiesTool_Apply.
        /// </summary>
        static void AddLimitProperties(DynamicPropertyContainer cont, bool rot, PhysicsLimitParameters limit, string category)
        {
            cont.AddProperty("LimitsEnabled", "Enabled", typeof(bool), limit.Enabled, false, category);
            cont.AddProperty("LimitsMinLimit", "Min Limit " + (rot ? "(rad)" : "(m)"), typeof(double), limit.MinLimit, false, category);
            cont.AddProperty("LimitsMaxLimit", "Max Limit " + (rot ? "(rad)" : "(m)"), typeof(double), limit.MaxLimit, false, category);
            cont.AddProperty("LimitsMaxForce", rot ? "Max Torque (Nm)" : "Max Force (N)", typeof(double), limit.MaxForce, false, category);
        }

        /// <summary>
        /// Adds the motor fields; rot picks torque and rad/s labels instead of force and m/s.
        /// </summary>
        static void AddMotorProperties(DynamicPropertyContainer cont, bool rot, PhysicsMotorParameters motor, string category)
        {
            cont.AddProperty("MotorEnabled", "Enabled", typeof(bool), motor.Enabled, false, category);
            cont.AddProperty("MotorSpeed", "Desired Speed " + (rot ? "(rad/s)" : "(m/s)"), typeof(double), motor.DesiredSpeed, false, category);
            cont.AddProperty("MotorLockZeroSpeed", "Lock at Zero Speed", typeof(bool), motor.LockedAtZeroSpeed, false, category);
            cont.AddProperty("MotorMinForce", rot ? "Min Torque (Nm)" : "Min Force (N)", typeof(double), motor.MinForce, false, category);
            cont.AddProperty("MotorMaxForce", rot ? "Max Torque (Nm)" : "Max Force (N)", typeof(double), motor.MaxForce, false, category);
        }


        void ConstraintPropertiesTool_Apply(object sender, EventArgs e)
        {
            PhysicsConstraint c = Selection.FirstOrDefault() as PhysicsConstraint;
            if (c == null)
                return;

            // Assumes the grid still holds the container built by PopulateGrid for this same
            // constraint.
            DynamicPropertyContainer cont = (DynamicPropertyContainer)propertyGrid.SelectedObject;

            c.Name = (string)cont.GetValue("Name");
            c.IsEnabled = (bool)cont.GetValue("Enabled");

            // Motor, limit and spring values are written back only for hinge and slider
            // constraints, always to parameter index 0.
            if (c.ConstraintType == PhysicsConstraintType.Hinge ||
                c.ConstraintType == PhysicsConstraintType.Slider)
            {
                //Params
                PhysicsMotorParameters motor = new PhysicsMotorParameters
                {
                    Enabled = (bool)cont.GetValue("MotorEnabled"),
                    LockedAtZeroSpeed = (bool)cont.GetValue("MotorLockZeroSpeed"),
                    DesiredSpeed = (double)cont.GetValue("MotorSpeed"),
                    MinForce = (double)cont.GetValue("MotorMinForce"),
                    MaxForce = (double)cont.GetValue("MotorMaxForce")
                };
                c.SetMotorParameters(motor, 0);

                PhysicsLimitParameters limits = new PhysicsLimitParameters
                {
                    Enabled = (bool)cont.GetValue("LimitsEnabled"),
                    MinLimit = (double)cont.GetValue("LimitsMinLimit"),
                    MaxLimit = (double)cont.GetValue("LimitsMaxLimit"),
                    MaxForce = (double)cont.GetValue("LimitsMaxForce")
                };
                c.SetLimitParameters(limits, 0);

                var spring = new PhysicsSpringParameters
                {
                    Enabled = (bool)cont.GetValue("SpringEnabled"),
                    Position = (double)cont.GetValue("SpringPosition"),
                    Elasticity = (double)cont.GetValue("SpringElasticity"),
                    DampingCoefficient = (double)cont.GetValue("SpringDamping"),
                    MaxForce = (double)cont.GetValue("SpringMaxForce")
                };
                c.SetSpringParameters(spring, 0);
            }

            // Apply is disabled again once the values are written.
            EnableApplyButton(false);
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.HelpVisible = false;
            this.propertyGrid.Location = new System.Drawing.Point(0, 0);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.Size = new System.Drawing.Size(295, 339);
            this.propertyGrid.TabIndex = 0;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // ConstraintPropertiesTool
            // 
            this.AdjustableHeight = true;
            this.Caption = "Constraint Properties";
            this.Controls.Add(this.propertyGrid);
            this.Name = "ConstraintPropertiesTool";
            this.NeedsSelection = true;
            this.ShowApplyButton = true;
            this.ShowCloseButton = true;
            this.Size = new System.Drawing.Size(295, 339);
            this.StickySelection = true;
            this.SupportsSelectionChange = false;
            this.ResumeLayout(false);

        }
    }
}
