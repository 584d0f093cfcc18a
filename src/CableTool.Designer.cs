using ABB.Robotics.RobotStudio.Stations.Forms;
namespace RobotStudio.UI.Physics {
  partial class CableTool {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    protected NumericTextBox numRadius;
    protected NumericTextBox numYoungs;
    protected System.Windows.Forms.Label labelCtrlPoints;
    protected ABBInternal.GUISupport.RefreshingListBox listBoxCtrlPoints;
    protected System.Windows.Forms.GroupBox groupBoxCP;
    protected DirectionControl directionControl;
    protected ObjectSelectionControl objAttached;
    protected PositionControl positionPosition;
    protected System.Windows.Forms.RadioButton radioAttached;
    protected System.Windows.Forms.RadioButton radioInitial;
    protected System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    protected System.Windows.Forms.Button buttonRemove;
    protected System.Windows.Forms.ErrorProvider errorProvider1;
    protected System.Windows.Forms.Panel panel1;
    protected System.Windows.Forms.ToolTip toolTip1;
    protected NumericTextBox numMaxSegmentLength;
    protected System.Windows.Forms.CheckBox checkBoxFixedDir;
    protected System.Windows.Forms.ComboBox comboBoxMaterial;
    protected System.Windows.Forms.LinkLabel linkLabelMaterial;
    protected NumericTextBox numCableLength;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
      OnDispose();
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.numRadius = new ABB.Robotics.RobotStudio.Stations.Forms.NumericTextBox();
      this.numYoungs = new ABB.Robotics.RobotStudio.Stations.Forms.NumericTextBox();
      this.labelCtrlPoints = new System.Windows.Forms.Label();
      this.listBoxCtrlPoints = new ABBInternal.GUISupport.RefreshingListBox();
      this.groupBoxCP = new System.Windows.Forms.GroupBox();
      this.directionControl = new ABB.Robotics.RobotStudio.Stations.Forms.DirectionControl();
      this.checkBoxFixedDir = new System.Windows.Forms.CheckBox();
      this.objAttached = new ABB.Robotics.RobotStudio.Stations.Forms.ObjectSelectionControl();
      this.positionPosition = new ABB.Robotics.RobotStudio.Stations.Forms.PositionControl();
      this.radioAttached = new System.Windows.Forms.RadioButton();
      this.radioInitial = new System.Windows.Forms.RadioButton();
      this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
      this.buttonRemove = new System.Windows.Forms.Button();
      this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
      this.panel1 = new System.Windows.Forms.Panel();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.numMaxSegmentLength = new ABB.Robotics.RobotStudio.Stations.Forms.NumericTextBox();
      this.comboBoxMaterial = new System.Windows.Forms.ComboBox();
      this.linkLabelMaterial = new System.Windows.Forms.LinkLabel();
      this.numCableLength = new ABB.Robotics.RobotStudio.Stations.Forms.NumericTextBox();
      this.groupBoxCP.SuspendLayout();
      this.flowLayoutPanel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
      this.SuspendLayout();
      // 
      // numRadius
      // 
      this.numRadius.Dock = System.Windows.Forms.DockStyle.Top;
      this.numRadius.ErrorProviderControl = null;
      this.numRadius.ExpressionErrorString = "Bad Expression";
      this.numRadius.LabelText = "Radius";
      this.numRadius.Location = new System.Drawing.Point(8, 4);
      this.numRadius.MaxValue = 1;
      this.numRadius.MaxValueErrorString = "Value exceeds maximum";
      this.numRadius.MinValue = 0.001;
      this.numRadius.MinValueErrorString = "Value is below minimum";
      this.numRadius.Name = "numRadius";
      this.numRadius.Quantity = ABB.Robotics.RobotStudio.BuiltinQuantity.Length;
      this.numRadius.ReadOnly = false;
      this.numRadius.ShowLabel = true;
      this.numRadius.Size = new System.Drawing.Size(176, 34);
      this.numRadius.StepSize = 1;
      this.numRadius.TabIndex = 0;
      this.numRadius.Text = "numericTextBox1";
      this.numRadius.UserEdited = false;
      this.numRadius.Value = 0.025;
      this.numRadius.ValueChanged += new System.EventHandler(this.numRadius_ValueChanged);
      // 
      // numYoungs
      // 
      this.numYoungs.Dock = System.Windows.Forms.DockStyle.Top;
      this.numYoungs.ErrorProviderControl = null;
      this.numYoungs.ExpressionErrorString = "Bad Expression";
      this.numYoungs.LabelText = "Young\'s modulus (MPa)";
      this.numYoungs.Location = new System.Drawing.Point(8, 143);
      this.numYoungs.MaxValue = 1000;
      this.numYoungs.MaxValueErrorString = "Value exceeds maximum";
      this.numYoungs.MinValue = 0.001;
      this.numYoungs.MinValueErrorString = "Value is below minimum";
      this.numYoungs.Name = "numYoungs";
      this.numYoungs.Quantity = ABB.Robotics.RobotStudio.BuiltinQuantity.None;
      this.numYoungs.ReadOnly = false;
      this.numYoungs.ShowLabel = true;
      this.numYoungs.Size = new System.Drawing.Size(176, 34);
      this.numYoungs.StepSize = 1;
      this.numYoungs.TabIndex = 1;
      this.numYoungs.Text = "numericTextBox2";
      this.numYoungs.UserEdited = false;
      this.numYoungs.Value = 5;
      // 
      // labelCtrlPoints
      // 
      this.labelCtrlPoints.AutoSize = true;
      this.labelCtrlPoints.Dock = System.Windows.Forms.DockStyle.Top;
      this.labelCtrlPoints.Location = new System.Drawing.Point(8, 182);
      this.labelCtrlPoints.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
      this.labelCtrlPoints.Name = "labelCtrlPoints";
      this.labelCtrlPoints.Size = new System.Drawing.Size(71, 13);
      this.labelCtrlPoints.TabIndex = 2;
      this.labelCtrlPoints.Text = "Control points";
      // 
      // listBoxCtrlPoints
      // 
      this.listBoxCtrlPoints.Dock = System.Windows.Forms.DockStyle.Top;
      this.listBoxCtrlPoints.FormattingEnabled = true;
      this.listBoxCtrlPoints.Location = new System.Drawing.Point(8, 195);
      this.listBoxCtrlPoints.Name = "listBoxCtrlPoints";
      this.listBoxCtrlPoints.Size = new System.Drawing.Size(176, 69);
      this.listBoxCtrlPoints.TabIndex = 3;
      this.listBoxCtrlPoints.SelectedIndexChanged += new System.EventHandler(this.listBoxCtrlPoints_SelectedIndexChanged);
      // 
      // groupBoxCP
      // 
      this.groupBoxCP.AutoSize = true;
      this.groupBoxCP.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.groupBoxCP.Controls.Add(this.directionControl);
      this.groupBoxCP.Controls.Add(this.checkBoxFixedDir);
      this.groupBoxCP.Controls.Add(this.objAttached);
      this.groupBoxCP.Controls.Add(this.positionPosition);
      this.groupBoxCP.Controls.Add(this.radioAttached);
      this.groupBoxCP.Controls.Add(this.radioInitial);
      this.groupBoxCP.Dock = System.Windows.Forms.DockStyle.Top;
      this.groupBoxCP.Enabled = false;
      this.groupBoxCP.Location = new System.Drawing.Point(8, 293);
      this.groupBoxCP.Name = "groupBoxCP";
      this.groupBoxCP.Padding = new System.Windows.Forms.Padding(8, 2, 16, 8);
      this.groupBoxCP.Size = new System.Drawing.Size(176, 185);
      this.groupBoxCP.TabIndex = 4;
      this.groupBoxCP.TabStop = false;
      // 
      // directionControl
      // 
      this.directionControl.Dock = System.Windows.Forms.DockStyle.Top;
      this.directionControl.Enabled = false;
      this.directionControl.LabelText = "Direction";
      this.directionControl.Location = new System.Drawing.Point(8, 144);
      this.directionControl.Margin = new System.Windows.Forms.Padding(0);
      this.directionControl.Name = "directionControl";
      this.directionControl.ReadOnly = false;
      this.directionControl.Size = new System.Drawing.Size(152, 33);
      this.directionControl.TabIndex = 4;
      this.directionControl.ValueChanged += new System.EventHandler(this.directionControl_ValueChanged);
      // 
      // checkBoxFixedDir
      // 
      this.checkBoxFixedDir.AutoSize = true;
      this.checkBoxFixedDir.Dock = System.Windows.Forms.DockStyle.Top;
      this.checkBoxFixedDir.Location = new System.Drawing.Point(8, 124);
      this.checkBoxFixedDir.Margin = new System.Windows.Forms.Padding(2);
      this.checkBoxFixedDir.Name = "checkBoxFixedDir";
      this.checkBoxFixedDir.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
      this.checkBoxFixedDir.Size = new System.Drawing.Size(152, 20);
      this.checkBoxFixedDir.TabIndex = 5;
      this.checkBoxFixedDir.Text = "Fixed direction";
      this.checkBoxFixedDir.UseVisualStyleBackColor = true;
      this.checkBoxFixedDir.CheckedChanged += new System.EventHandler(this.checkBoxFixedDir_CheckedChanged);
      // 
      // objAttached
      // 
      this.objAttached.AutoSelectNextControl = true;
      this.objAttached.Dock = System.Windows.Forms.DockStyle.Top;
      this.objAttached.Filter = null;
      this.objAttached.InitialText = "";
      this.objAttached.LabelText = "Attached to";
      this.objAttached.Location = new System.Drawing.Point(8, 89);
      this.objAttached.Name = "objAttached";
      this.objAttached.ReadOnly = false;
      this.objAttached.SelectedObject = null;
      this.objAttached.Size = new System.Drawing.Size(152, 35);
      this.objAttached.TabIndex = 3;
      this.objAttached.Text = "objectSelectionControl1";
      this.objAttached.SelectedObjectChanged += new System.EventHandler(this.objAttached_SelectedObjectChanged);
      // 
      // positionPosition
      // 
      this.positionPosition.Dock = System.Windows.Forms.DockStyle.Top;
      this.positionPosition.ErrorProviderControl = null;
      this.positionPosition.ExpressionErrorString = "Bad Expression";
      this.positionPosition.LabelQuantity = ABB.Robotics.RobotStudio.BuiltinQuantity.Length;
      this.positionPosition.LabelText = "Position";
      this.positionPosition.Location = new System.Drawing.Point(8, 55);
      this.positionPosition.MaxValueErrorString = "Value exceeds maximum";
      this.positionPosition.MinValueErrorString = "Value is below minimum";
      this.positionPosition.Name = "positionPosition";
      this.positionPosition.NumTextBoxes = 3;
      this.positionPosition.ReadOnly = false;
      this.positionPosition.RefCoordSys = null;
      this.positionPosition.ShowLabel = true;
      this.positionPosition.Size = new System.Drawing.Size(152, 34);
      this.positionPosition.TabIndex = 2;
      this.positionPosition.Text = "positionControl1";
      this.positionPosition.VerticalLayout = false;
      this.positionPosition.ValueChanged += new System.EventHandler(this.positionPosition_ValueChanged);
      // 
      // radioAttached
      // 
      this.radioAttached.Dock = System.Windows.Forms.DockStyle.Top;
      this.radioAttached.Location = new System.Drawing.Point(8, 34);
      this.radioAttached.Name = "radioAttached";
      this.radioAttached.Size = new System.Drawing.Size(152, 21);
      this.radioAttached.TabIndex = 1;
      this.radioAttached.TabStop = true;
      this.radioAttached.Text = "Attached point";
      this.toolTip1.SetToolTip(this.radioAttached, "A control point that is attached to a Part.\r\nThe cable will become locked to the" +
              " part at the specified position with the specified direction.");
      this.radioAttached.UseVisualStyleBackColor = true;
      this.radioAttached.CheckedChanged += new System.EventHandler(this.radioPointType_CheckedChanged);
      // 
      // radioInitial
      // 
      this.radioInitial.Dock = System.Windows.Forms.DockStyle.Top;
      this.radioInitial.Location = new System.Drawing.Point(8, 15);
      this.radioInitial.Name = "radioInitial";
      this.radioInitial.Size = new System.Drawing.Size(152, 19);
      this.radioInitial.TabIndex = 0;
      this.radioInitial.TabStop = true;
      this.radioInitial.Text = "Initial point";
      this.toolTip1.SetToolTip(this.radioInitial, "A control point at a point in space.\r\nThe cable will initially be routed through" +
              " this point but is after that free to move in any way.");
      this.radioInitial.UseVisualStyleBackColor = true;
      this.radioInitial.CheckedChanged += new System.EventHandler(this.radioPointType_CheckedChanged);
      // 
      // flowLayoutPanel1
      // 
      this.flowLayoutPanel1.AutoSize = true;
      this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.flowLayoutPanel1.Controls.Add(this.buttonRemove);
      this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
      this.flowLayoutPanel1.Location = new System.Drawing.Point(8, 264);
      this.flowLayoutPanel1.Name = "flowLayoutPanel1";
      this.flowLayoutPanel1.Size = new System.Drawing.Size(176, 29);
      this.flowLayoutPanel1.TabIndex = 5;
      // 
      // buttonRemove
      // 
      this.buttonRemove.Enabled = false;
      this.buttonRemove.Location = new System.Drawing.Point(3, 3);
      this.buttonRemove.Name = "buttonRemove";
      this.buttonRemove.Size = new System.Drawing.Size(75, 23);
      this.buttonRemove.TabIndex = 1;
      this.buttonRemove.Text = "Remove";
      this.buttonRemove.UseVisualStyleBackColor = true;
      this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
      // 
      // errorProvider1
      // 
      this.errorProvider1.ContainerControl = this;
      // 
      // panel1
      // 
      this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
      this.panel1.Location = new System.Drawing.Point(8, 177);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(176, 5);
      this.panel1.TabIndex = 6;
      // 
      // numMaxSegmentLength
      // 
      this.numMaxSegmentLength.Dock = System.Windows.Forms.DockStyle.Top;
      this.numMaxSegmentLength.ErrorProviderControl = null;
      this.numMaxSegmentLength.ExpressionErrorString = "Bad Expression";
      this.numMaxSegmentLength.LabelText = "Max segment length";
      this.numMaxSegmentLength.Location = new System.Drawing.Point(8, 72);
      this.numMaxSegmentLength.MaxValue = 1;
      this.numMaxSegmentLength.MaxValueErrorString = "Value exceeds maximum";
      this.numMaxSegmentLength.MinValue = 0.001;
      this.numMaxSegmentLength.MinValueErrorString = "Value is below minimum";
      this.numMaxSegmentLength.Name = "numMaxSegmentLength";
      this.numMaxSegmentLength.Quantity = ABB.Robotics.RobotStudio.BuiltinQuantity.Length;
      this.numMaxSegmentLength.ReadOnly = false;
      this.numMaxSegmentLength.ShowLabel = true;
      this.numMaxSegmentLength.Size = new System.Drawing.Size(176, 34);
      this.numMaxSegmentLength.StepSize = 1;
      this.numMaxSegmentLength.TabIndex = 7;
      this.numMaxSegmentLength.Text = "numericTextBox1";
      this.numMaxSegmentLength.UserEdited = false;
      this.numMaxSegmentLength.Value = 0.1;
      // 
      // comboBoxMaterial
      // 
      this.comboBoxMaterial.Dock = System.Windows.Forms.DockStyle.Top;
      this.comboBoxMaterial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxMaterial.FormattingEnabled = true;
      this.comboBoxMaterial.Location = new System.Drawing.Point(8, 122);
      this.comboBoxMaterial.Margin = new System.Windows.Forms.Padding(2);
      this.comboBoxMaterial.Name = "comboBoxMaterial";
      this.comboBoxMaterial.Size = new System.Drawing.Size(176, 21);
      this.comboBoxMaterial.TabIndex = 8;
      this.comboBoxMaterial.SelectedIndexChanged += new System.EventHandler(this.comboBoxMaterial_SelectedIndexChanged);
      // 
      // linkLabelMaterial
      // 
      this.linkLabelMaterial.AutoSize = true;
      this.linkLabelMaterial.Dock = System.Windows.Forms.DockStyle.Top;
      this.linkLabelMaterial.Location = new System.Drawing.Point(8, 106);
      this.linkLabelMaterial.Margin = new System.Windows.Forms.Padding(0);
      this.linkLabelMaterial.Name = "linkLabelMaterial";
      this.linkLabelMaterial.Padding = new System.Windows.Forms.Padding(0, 2, 0, 1);
      this.linkLabelMaterial.Size = new System.Drawing.Size(44, 16);
      this.linkLabelMaterial.TabIndex = 10;
      this.linkLabelMaterial.TabStop = true;
      this.linkLabelMaterial.Text = "Material";
      this.linkLabelMaterial.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelMaterial_LinkClicked);
      // 
      // numCableLength
      // 
      this.numCableLength.Dock = System.Windows.Forms.DockStyle.Top;
      this.numCableLength.ErrorProviderControl = null;
      this.numCableLength.ExpressionErrorString = "Bad Expression";
      this.numCableLength.LabelText = "Length";
      this.numCableLength.Location = new System.Drawing.Point(8, 38);
      this.numCableLength.MaxValue = 1E+09;
      this.numCableLength.MaxValueErrorString = "Value exceeds maximum";
      this.numCableLength.MinValue = 0D;
      this.numCableLength.MinValueErrorString = "Value is below minimum";
      this.numCableLength.Name = "numCableLength";
      this.numCableLength.Quantity = ABB.Robotics.RobotStudio.BuiltinQuantity.Length;
      this.numCableLength.ReadOnly = false;
      this.numCableLength.ShowLabel = true;
      this.numCableLength.Size = new System.Drawing.Size(176, 34);
      this.numCableLength.StepSize = 1;
      this.numCableLength.TabIndex = 11;
      this.numCableLength.Text = "numericTextBox1";
      this.numCableLength.UserEdited = false;
      this.numCableLength.Value = 0;
      this.numCableLength.ValueChanged += new System.EventHandler(this.numCableLength_ValueChanged);
      // 
      // CableTool
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Caption = "Create Cable";
      this.Controls.Add(this.groupBoxCP);
      this.Controls.Add(this.flowLayoutPanel1);
      this.Controls.Add(this.listBoxCtrlPoints);
      this.Controls.Add(this.labelCtrlPoints);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.numYoungs);
      this.Controls.Add(this.comboBoxMaterial);
      this.Controls.Add(this.linkLabelMaterial);
      this.Controls.Add(this.numMaxSegmentLength);
      this.Controls.Add(this.numCableLength);
      this.Controls.Add(this.numRadius);
      this.MinimumSize = new System.Drawing.Size(200, 0);
      this.Name = "CableTool";
      this.Padding = new System.Windows.Forms.Padding(8, 4, 16, 4);
      this.ShowCloseButton = true;
      this.Size = new System.Drawing.Size(200, 482);
      this.groupBoxCP.ResumeLayout(false);
      this.groupBoxCP.PerformLayout();
      this.flowLayoutPanel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
