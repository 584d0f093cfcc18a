using System.Windows.Forms;
using ABB.Robotics.RobotStudio.Environment;
using RobotStudio.API.Internal;
using RobotStudio.Services.Physics;

namespace RobotStudio.UI.Physics
{
    /// <summary>
    /// Options page with the one physics setting, the physics mode. It shows the physics service's
    /// mode and stores the choice back when the options dialog is accepted.
    /// </summary>
    public class PhysicsOptionsPage : OptionsPage
    {
        private Label labelMode;
        private ComboBox comboBoxMode;

        public PhysicsOptionsPage()
        {
            InitializeComponent();
            // In the order of PhysicsMode, so the index is the mode.
            comboBoxMode.Items.AddRange(new object[] { Resource.PhysicsModeDisabled, Resource.PhysicsModeRunning, Resource.PhysicsModeDamped });
            comboBoxMode.SelectedIndex = (int)ApiServices.Physics.Mode;
        }

        public override void OnOK()
        {
            ApiServices.Physics.Mode = (PhysicsMode)comboBoxMode.SelectedIndex;
        }

        private void InitializeComponent()
        {
            labelMode = new Label();
            comboBoxMode = new ComboBox();
            SuspendLayout();
            // 
            // labelMode
            // 
            labelMode.Dock = DockStyle.Top;
            labelMode.Name = "labelMode";
            labelMode.Text = "Physics mode";
            // 
            // comboBoxMode
            // 
            comboBoxMode.Dock = DockStyle.Top;
            comboBoxMode.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxMode.Name = "comboBoxMode";
            // 
            // PhysicsOptionsPage
            // 
            Controls.Add(comboBoxMode);
            Controls.Add(labelMode);
            Name = "PhysicsOptionsPage";
            Padding = new Padding(8);
            Text = "Physics";
            ResumeLayout(false);
        }
    }
}
