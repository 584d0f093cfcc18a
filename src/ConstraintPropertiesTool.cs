/*
 * A property window edits the physics constraint that is first in the selection. On a selection
 * change, PopulateGrid reads that constraint's name, enabled flag, elasticity array and indexed
 * motor, limit and spring parameter sets into a DynamicPropertyContainer and shows it in the grid.
 * Editing a grid value turns the Apply button on. Apply reads the same container back by key and
 * writes the values to the constraint, then turns the button off. The string keys are the only
 * link between the two directions, so they must agree.
 */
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
            // Grid lines take the theme's active colour so the grid matches the rest of the UI.
            propertyGrid.LineColor = UIEnvironment.VisualStyle.GetThemeColor(ThemeColor.ActiveColor);
            // Each selection change rebuilds the grid, so Apply always reads the container built
            // for the constraint now selected.
            SelectionChanged += ConstraintPropertiesTool_SelectionChanged;
            Apply += ConstraintPropertiesTool_Apply;
            propertyGrid.PropertyValueChanged += propertyGrid_PropertyValueChanged;
        }

        void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            EnableApplyButton(true);
        }

        /// <summary>
        /// The Apply button is turned off after the rebuild, because the grid then holds the
        /// constraint's stored values and there is nothing to apply yet.
        /// </summary>
        void ConstraintPropertiesTool_SelectionChanged(object sender, EventArgs e)
        {
            PopulateGrid();
            EnableApplyButton(false);
        }

        void PopulateGrid()
        {
            DynamicPropertyContainer cont = new DynamicPropertyContainer();

            // Only the first selected item counts. If it is not a PhysicsConstraint, the method
            // returns before setting SelectedObject, so the grid keeps whatever it showed before.
            PhysicsConstraint c = Selection.FirstOrDefault() as PhysicsConstraint;
            if (c == null)
                return;

            //Elasticity
            double[] elasticity = c.GetElasticity();

            // Arguments are the key that Apply passes to GetValue, the label shown, the value
            // type, the current value, a flag and the grid category.
            cont.AddProperty("Name", "Name", typeof(string), c.Name, false, "(Joint)");
            cont.AddProperty("Enabled", "Enabled", typeof(bool), c.IsEnabled, false, "(Joint)");
            cont.AddProperty("InternalCollisions", "Internal Collisions", typeof(bool), false, true, "(Joint)");

            //Joint
            if (c.ConstraintType == PhysicsConstraintType.Hinge ||
                c.ConstraintType == PhysicsConstraintType.Slider)
            {
                // isHinge chooses the axes and the units. A hinge shows Translation Z but no
                // Rotation Z and gets angular (rad) motor, limit and spring units, while a slider
                // shows Rotation Z but no Translation Z and gets linear (m) units.
                bool isHinge = c.ConstraintType == PhysicsConstraintType.Hinge;
                // idx walks the elasticity array in the order the entries are added. For a hinge,
                // TransX, TransY, TransZ, RotX and RotY read indexes 0 to 4. For a slider, TransX,
                // TransY, RotX, RotY and RotZ read indexes 0 to 4.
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
                // A cylinder reads the first four array entries as two translations and two
                // rotations, with no Z entries.
                cont.AddProperty("ElasticityTransY", "Translation Y (N/m)", typeof(double), elasticity[1], false, "Elasticity");
                cont.AddProperty("ElasticityRotX", "Rotation X (Nm/rad)", typeof(double), elasticity[2], false, "Elasticity");
                cont.AddProperty("ElasticityRotY", "Rotation Y (Nm/rad)", typeof(double), elasticity[3], false, "Elasticity");

                //Params
                AddMotorProperties(cont, true, c.GetMotorParameters(0), "Angular Motor");
                // The cylinder's index 0 is its angular set (rot true) and index 1 its linear set.
                // The categories "Angular Motor" and "Linear Motor" make keys such as "Angular
                // MotorEnabled" and "Linear MotorEnabled".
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
                // A ball constraint shows only three translation elasticities and no motor, limit
                // or spring groups.
                cont.AddProperty("ElasticityTransY", "Translation Y", typeof(double), elasticity[1], false, "Elasticity");
                cont.AddProperty("ElasticityTransZ", "Translation Z", typeof(double), elasticity[2], false, "Elasticity");
            }
            else if (c.ConstraintType == PhysicsConstraintType.d6)
            {
                //Elasticity
                cont.AddProperty("ElasticityTransX", "Translation X", typeof(double), elasticity[0], false, "Elasticity");
                // A d6 constraint shows all six elasticities, read from indexes 0 to 5, and no
                // parameter groups.
                cont.AddProperty("ElasticityTransY", "Translation Y", typeof(double), elasticity[1], false, "Elasticity");
                cont.AddProperty("ElasticityTransZ", "Translation Z", typeof(double), elasticity[2], false, "Elasticity");
                cont.AddProperty("ElasticityRotX", "Rotation X (Nm/rad)", typeof(double), elasticity[3], false, "Elasticity");
                cont.AddProperty("ElasticityRotY", "Rotation Y (Nm/rad)", typeof(double), elasticity[4], false, "Elasticity");
                cont.AddProperty("ElasticityRotZ", "Rotation Z (Nm/rad)", typeof(double), elasticity[5], false, "Elasticity");
            }

            // The grid edits this container, not the constraint itself, and Apply casts
            // SelectedObject back to read it.
            propertyGrid.SelectedObject = cont;
        }

        /// <summary>
        /// Adds the spring fields under the given category; rot selects angular units (rad, Nm)
        /// over linear ones (m, N). Each key starts with the category, so the cylinder's angular
        /// and linear fields keep apart.
        /// </summary>
        static void AddSpringProperties(DynamicPropertyContainer cont, bool rot, PhysicsSpringParameters spring, string category)
        {
            cont.AddProperty(category + "Enabled", "Enabled", typeof(bool), spring.Enabled, false, category);
            cont.AddProperty(category + "Position", "Desired Position " + (rot ? "(rad)" : "(m)"), typeof(double), spring.Position, false, category);
            cont.AddProperty(category + "Elasticity", "Elasticity " + (rot ? "(??)" : "(??)"), typeof(double), spring.Elasticity, false, category);
            cont.AddProperty(category + "Damping", "Damping " + (rot ? "(??)" : "(??)"), typeof(double), spring.DampingCoefficient, false, category);
            // The label says torque or force by rot, but the key and the stored value are the same
            // either way.
            cont.AddProperty(category + "MaxForce", rot ? "Max Torque (Nm)" : "Max Force (N)", typeof(double), spring.MaxForce, false, category);
        }

        /// <summary>
        /// Adds the limit fields under the category, using the same key scheme as the spring
        /// fields. For example, "Linear Limits" plus "MinLimit" gives "Linear LimitsMinLimit",
        /// which Apply builds from the prefix "Linear " and "LimitsMinLimit".
        /// </summary>
        static void AddLimitProperties(DynamicPropertyContainer cont, bool rot, PhysicsLimitParameters limit, string category)
        {
            cont.AddProperty(category + "Enabled", "Enabled", typeof(bool), limit.Enabled, false, category);
            cont.AddProperty(category + "MinLimit", "Min Limit " + (rot ? "(rad)" : "(m)"), typeof(double), limit.MinLimit, false, category);
            cont.AddProperty(category + "MaxLimit", "Max Limit " + (rot ? "(rad)" : "(m)"), typeof(double), limit.MaxLimit, false, category);
            cont.AddProperty(category + "MaxForce", rot ? "Max Torque (Nm)" : "Max Force (N)", typeof(double), limit.MaxForce, false, category);
        }

        /// <summary>
        /// Adds the motor fields under the category. A key renamed here must also be renamed in
        /// Apply, or Apply's GetValue lookup no longer matches what the grid holds.
        /// </summary>
        static void AddMotorProperties(DynamicPropertyContainer cont, bool rot, PhysicsMotorParameters motor, string category)
        {
            cont.AddProperty(category + "Enabled", "Enabled", typeof(bool), motor.Enabled, false, category);
            cont.AddProperty(category + "Speed", "Desired Speed " + (rot ? "(rad/s)" : "(m/s)"), typeof(double), motor.DesiredSpeed, false, category);
            cont.AddProperty(category + "LockZeroSpeed", "Lock at Zero Speed", typeof(bool), motor.LockedAtZeroSpeed, false, category);
            cont.AddProperty(category + "MinForce", rot ? "Min Torque (Nm)" : "Min Force (N)", typeof(double), motor.MinForce, false, category);
            cont.AddProperty(category + "MaxForce", rot ? "Max Torque (Nm)" : "Max Force (N)", typeof(double), motor.MaxForce, false, category);
        }


        /// <summary>
        /// Writes the grid's values back to the first selected constraint. It assumes
        /// SelectedObject is the container PopulateGrid built, and the casts expect each value to
        /// have the type it was added with.
        /// </summary>
        void ConstraintPropertiesTool_Apply(object sender, EventArgs e)
        {
            PhysicsConstraint c = Selection.FirstOrDefault() as PhysicsConstraint;
            if (c == null)
                return;

            DynamicPropertyContainer cont = (DynamicPropertyContainer)propertyGrid.SelectedObject;

            // The name and enabled flag exist for every constraint type, so they are written back
            // unconditionally.
            c.Name = (string)cont.GetValue("Name");
            c.IsEnabled = (bool)cont.GetValue("Enabled");

            // The elasticity values shown, in the order PopulateGrid takes them from the array.
            c.SetElasticity(new[] { "ElasticityTransX", "ElasticityTransY", "ElasticityTransZ", "ElasticityRotX", "ElasticityRotY", "ElasticityRotZ" }
                .Select(key => cont.GetValue(key)).OfType<double>().ToArray());

            // Motor, limit and spring values are written back to parameter index 0 for hinge and
            // slider constraints; a cylinder's angular ones go to index 0 and its linear ones to 1.
            if (c.ConstraintType == PhysicsConstraintType.Hinge ||
                c.ConstraintType == PhysicsConstraintType.Slider ||
                c.ConstraintType == PhysicsConstraintType.Cylinder)
            {
                // Combined with the category names from PopulateGrid, the prefix rebuilds the full
                // key: "Angular " plus "MotorEnabled" gives "Angular MotorEnabled". The empty
                // prefix gives "MotorEnabled" for a hinge or slider.
                string[] prefixes = c.ConstraintType == PhysicsConstraintType.Cylinder ? new[] { "Angular ", "Linear " } : new[] { "" };
                for (int i = 0; i < prefixes.Length; i++)
                {
                    //Params
                    PhysicsMotorParameters motor = new PhysicsMotorParameters
                    {
                        Enabled = (bool)cont.GetValue(prefixes[i] + "MotorEnabled"),
                        LockedAtZeroSpeed = (bool)cont.GetValue(prefixes[i] + "MotorLockZeroSpeed"),
                        DesiredSpeed = (double)cont.GetValue(prefixes[i] + "MotorSpeed"),
                        MinForce = (double)cont.GetValue(prefixes[i] + "MotorMinForce"),
                        MaxForce = (double)cont.GetValue(prefixes[i] + "MotorMaxForce")
                    };
                    // Loop index i is the same parameter index PopulateGrid read from, so each set
                    // goes back to where it came from.
                    c.SetMotorParameters(motor, i);

                    PhysicsLimitParameters limits = new PhysicsLimitParameters
                    {
                        Enabled = (bool)cont.GetValue(prefixes[i] + "LimitsEnabled"),
                        MinLimit = (double)cont.GetValue(prefixes[i] + "LimitsMinLimit"),
                        MaxLimit = (double)cont.GetValue(prefixes[i] + "LimitsMaxLimit"),
                        MaxForce = (double)cont.GetValue(prefixes[i] + "LimitsMaxForce")
                    };
                    c.SetLimitParameters(limits, i);

                    var spring = new PhysicsSpringParameters
                    {
                        Enabled = (bool)cont.GetValue(prefixes[i] + "SpringEnabled"),
                        Position = (double)cont.GetValue(prefixes[i] + "SpringPosition"),
                        Elasticity = (double)cont.GetValue(prefixes[i] + "SpringElasticity"),
                        DampingCoefficient = (double)cont.GetValue(prefixes[i] + "SpringDamping"),
                        MaxForce = (double)cont.GetValue(prefixes[i] + "SpringMaxForce")
                    };
                    c.SetSpringParameters(spring, i);
                }
            }

            // Turns Apply off until the next grid edit.
            EnableApplyButton(false);
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is only set if the designer created components; the PropertyGrid is
            // released through base.Dispose as a child control.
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
