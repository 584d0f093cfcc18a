/*
 * A property window shows the active station's physics simulation settings, which are time step,
 * floor, floor height and gravity. The grid is filled once, when the window is constructed, from
 * the station's current PhysicsSimulationProperties. Editing a value turns on Apply, and Apply
 * converts the values back and assigns the edited properties to the station. The time step is
 * shown in milliseconds but stored in seconds.
 */
using System;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.Stations.Forms;
using RobotStudio.API.Internal;
using ABBInternal.GUISupport;
using ABB.Robotics.RobotStudio.Environment;

namespace RobotStudio.UI.Physics
{
    public class SimulationPropertiesTool : ToolControlBase
    {
        private System.ComponentModel.IContainer components;
        private PropertyGrid propertyGrid;

        public SimulationPropertiesTool()
        {
            InitializeComponent();
            propertyGrid.LineColor = UIEnvironment.VisualStyle.GetThemeColor(ThemeColor.ActiveColor);
            Apply += SimulationPropertiesTool_Apply;
            propertyGrid.PropertyValueChanged += propertyGrid_PropertyValueChanged;
            // The grid is filled only here, because there is no selection handler, so it shows the
            // values from when the window opened.
            PopulateGrid();
        }

        void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            EnableApplyButton(true);
        }

        void PopulateGrid()
        {
            PhysicsSimulationProperties p = Station.ActiveStation.PhysicsSimulationProperties;
            var cont = new DynamicPropertyContainer();
            // The stored time step is in seconds and is shown in milliseconds, so 0.01 appears as
            // 10.
            cont.AddProperty("TimeStep", "Time Step (ms)", typeof(double), p.TimeStep * 1000.0, false, null);
            cont.AddProperty("Floor", "Floor", typeof(bool), p.Floor, false, null);
            cont.AddProperty("FloorHeight", "Floor Height", typeof(double), p.FloorHeight, false, null);
            cont.AddProperty("Gravity", "Gravity", typeof(double), p.Gravity, false, null);
            propertyGrid.SelectedObject = cont;
        }

        void SimulationPropertiesTool_Apply(object sender, EventArgs e)
        {
            DynamicPropertyContainer cont = (DynamicPropertyContainer)propertyGrid.SelectedObject;

            PhysicsSimulationProperties p = Station.ActiveStation.PhysicsSimulationProperties;
            // Dividing by 1000 reverses the display conversion: an entered 10 is stored as 0.01.
            p.TimeStep = (double)cont.GetValue("TimeStep") / 1000.0;
            p.Floor = (bool)cont.GetValue("Floor");
            p.FloorHeight = (double)cont.GetValue("FloorHeight");
            p.Gravity = (double)cont.GetValue("Gravity");
            // The edited properties object is assigned back to the station so the new settings
            // take effect there.
            Station.ActiveStation.PhysicsSimulationProperties = p;

            // Turns Apply off until the next grid edit.
            EnableApplyButton(false);
        }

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
            this.propertyGrid.Size = new System.Drawing.Size(295, 193);
            this.propertyGrid.TabIndex = 0;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // SimulationPropertiesTool
            // 
            this.AdjustableHeight = true;
            this.Caption = "Simulation Properties";
            this.Controls.Add(this.propertyGrid);
            this.Name = "SimulationPropertiesTool";
            this.ShowApplyButton = true;
            this.ShowCloseButton = true;
            this.Size = new System.Drawing.Size(295, 193);
            this.ResumeLayout(false);

        }
    }
}
