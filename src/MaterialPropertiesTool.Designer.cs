namespace RobotStudio.UI.Physics
{
    partial class MaterialPropertiesTool
    {
        private System.ComponentModel.IContainer components = null;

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
            this.comboBoxStandardMaterial = new System.Windows.Forms.ComboBox();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // comboBoxStandardMaterial
            // 
            this.comboBoxStandardMaterial.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxStandardMaterial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxStandardMaterial.FormattingEnabled = true;
            this.comboBoxStandardMaterial.Location = new System.Drawing.Point(8, 23);
            this.comboBoxStandardMaterial.Name = "comboBoxStandardMaterial";
            this.comboBoxStandardMaterial.Size = new System.Drawing.Size(245, 21);
            this.comboBoxStandardMaterial.TabIndex = 0;
            // 
            // propertyGrid
            // 
            this.propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyGrid.HelpVisible = false;
            this.propertyGrid.Location = new System.Drawing.Point(8, 50);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.Size = new System.Drawing.Size(245, 248);
            this.propertyGrid.TabIndex = 4;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(6, 4);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.linkLabel1.Size = new System.Drawing.Size(93, 15);
            this.linkLabel1.TabIndex = 5;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "Standard Material:";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // MaterialPropertiesTool
            // 
            this.AdjustableHeight = true;
            this.Caption = "Physics Material";
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.comboBoxStandardMaterial);
            this.Name = "MaterialPropertiesTool";
            this.NeedsSelection = true;
            this.Padding = new System.Windows.Forms.Padding(8);
            this.ShowApplyButton = true;
            this.ShowCloseButton = true;
            this.Size = new System.Drawing.Size(261, 306);
            this.StickySelection = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox comboBoxStandardMaterial;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        private System.Windows.Forms.LinkLabel linkLabel1;
    }
}
