/*
 * Drives the physics commands of the station UI. It decides whether each ribbon command is enabled
 * or checked from the current selection, and carries out each command by opening a tool, dialog or
 * window or by changing physics settings on the selected objects. The constructor registers the
 * command ids and hooks the dynamic material list. It also binds tool commands to the
 * PhysicsBrowser host and adds the options page. OnUpdateUi acts as the gate for OnExecuteCommand:
 * several execute helpers cast the selection on the assumption that the matching enable rule has
 * already passed. The only state kept here is the physics ribbon tab group; everything else is
 * read from the live selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.RobotStudio;
using ABBInternal.GUISupport;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using System.Windows.Forms;
using RobotStudio.API.Internal;
using RobotStudio.Services.Physics;
using ABB.Robotics.RobotStudio.Stations.Forms;
using System.Windows.Forms.Integration;

namespace RobotStudio.UI.Physics
{
    /// <summary>
    /// Command handler for every physics id. Its enable rules in OnUpdateUi and its actions in
    /// OnExecuteCommand must stay in step, because the actions trust the rules.
    /// </summary>
    public class PhysicsCommands : CommandHandlerBase
    {
        /// <summary>
        /// Looked up once by the selection type "Physics". PhysicsTools adds this group to the
        /// visible contextual tabs, and ClosePhysicsTools removes it.
        /// </summary>
        private RibbonContextTabGroup _physicsTabGroup;

        internal PhysicsCommands()
        {
            _physicsTabGroup = RibbonContextTabGroup.FromSelectionType("Physics");

            // Every id registered below has a case in both OnUpdateUi and OnExecuteCommand. Keep
            // the three lists matched when adding or removing a command.
            Register("PhysicsTools");
            Register("ClosePhysicsTools");

            Register("PhysicsMotionControlNone");
            Register("PhysicsMotionControlStatic");
            Register("PhysicsMotionControlKinematic");
            Register("PhysicsMotionControlDynamic");

            Register("PhysicsDebugSaveFile");
            Register("PhysicsDebugShowStatistics");

            Register("PhysicsCreateRotationalJoint");
            Register("PhysicsCreatePrismaticJoint");
            Register("PhysicsCreateBallJoint");
            Register("PhysicsCreateLockJoint");
            Register("PhysicsCreateCylindricalJoint");
            Register("PhysicsSetSurfaceVelocity");
            Register("PhysicsConstraintProperties");
            Register("PhysicsEditMaterialProperties");
            Register("PhysicsSimulationProperties");
            Register("PhysicsCreateCable");
            Register("PhysicsModifyCable");
            Register("PhysicsFreehand");
            Register("PhysicsOptions");

            Register("PhysicsCableLonger");
            Register("PhysicsCableShorter");

            Register("PhysicsMaterialManager");

            // The material list is built each time it is shown. DisplayCommandGroup fills the
            // items, and ExecuteCommand gets the chosen item back through e.Tag.
            CommandBarButtonGroup materialGrp = CommandBarButtonGroup.FromID("PhysicsMaterialList");
            materialGrp.DisplayCommandGroup += MaterialGrp_DisplayCommandGroup;
            materialGrp.ExecuteCommand += MaterialGrp_ExecuteCommand;

            // force tool host creation
            ToolControlManager.RegisterToolCommand("PhysicsCreateRotationalJoint", ToolControlManager.FindToolHost("PhysicsBrowser"));
            // Together with the line above, these ten ids are exactly the ones OnExecuteCommand
            // opens with ToolControlManager.ShowTool, all bound to the same PhysicsBrowser host.
            ToolControlManager.RegisterToolCommand("PhysicsCreatePrismaticJoint", ToolControlManager.FindToolHost("PhysicsBrowser"));
            ToolControlManager.RegisterToolCommand("PhysicsCreateBallJoint", ToolControlManager.FindToolHost("PhysicsBrowser"));
            ToolControlManager.RegisterToolCommand("PhysicsCreateLockJoint", ToolControlManager.FindToolHost("PhysicsBrowser"));
            ToolControlManager.RegisterToolCommand("PhysicsCreateCylindricalJoint", ToolControlManager.FindToolHost("PhysicsBrowser"));
            ToolControlManager.RegisterToolCommand("PhysicsConstraintProperties", ToolControlManager.FindToolHost("PhysicsBrowser"));
            ToolControlManager.RegisterToolCommand("PhysicsCreateCable", ToolControlManager.FindToolHost("PhysicsBrowser"));
            ToolControlManager.RegisterToolCommand("PhysicsModifyCable", ToolControlManager.FindToolHost("PhysicsBrowser"));
            ToolControlManager.RegisterToolCommand("PhysicsEditMaterialProperties", ToolControlManager.FindToolHost("PhysicsBrowser"));
            ToolControlManager.RegisterToolCommand("PhysicsSimulationProperties", ToolControlManager.FindToolHost("PhysicsBrowser"));

            // collision geometry tool support
            new CollisionGeometryCommands();

            // The PhysicsOptions command later opens this page through LaunchOptionsPage with the
            // id "PhysicsOptions".
            UIEnvironment.ApplicationMenu.OptionsPages.Add(typeof(PhysicsOptionsPage));
        }

        /// <summary>
        /// Applies the chosen library material by kind. A part material goes to each Part found
        /// under the selected graphic components, and a cable material goes to each selected Cable.
        /// For example, with an assembly and a cable selected, picking a part material changes only
        /// the assembly's parts and leaves the cable as it was.
        /// </summary>
        void MaterialGrp_ExecuteCommand(object sender, CommandGroupExecuteCommandEventArgs e)
        {
            // Relies on the display handler having passed each library item as the item object to
            // AddItem; any other Tag type makes this cast throw.
            PhysicsMaterialLibraryItem material = (PhysicsMaterialLibraryItem)e.Tag;
            foreach (Part part in Selection.SelectedObjects.OfType<GraphicComponent>().SelectMany(gc => gc.Descendants(true)).OfType<Part>())
            {
                // The kind check sits inside the loop, so with a cable material the parts are
                // still walked but none of them changes.
                if (material.IsCableMaterial == false)
                {
                    part.SetPhysicsMaterial(material.Material);
                }
            }

            foreach (Cable cable in Selection.SelectedObjects.OfType<Cable>())
            {
                if (material.IsCableMaterial)
                {
                    cable.SetPhysicsMaterial(material.Material);
                }
            }
        }

        /// <summary>
        /// Rebuilt each time the list opens. Part materials are offered if any part is reachable
        /// from the selection, and cable materials if any cable is selected. A mixed selection gets
        /// both kinds, and an empty selection gets an empty list.
        /// </summary>
        void MaterialGrp_DisplayCommandGroup(object sender, DisplayCommandGroupEventArgs e)
        {
            // Both queries are deferred LINQ sequences. They are evaluated again by each Select
            // and Any call below, so the descendant walk runs more than once per display.
            IEnumerable<Part> parts = Selection.SelectedObjects.OfType<GraphicComponent>().SelectMany(gc => gc.Descendants(true)).OfType<Part>();
            IEnumerable<Cable> cables = Selection.SelectedObjects.OfType<Cable>();
            // The current materials of all affected parts and cables are gathered into one array.
            // The library item FindMatchingMaterial returns for them is the one drawn checked
            // below.
            PhysicsMaterialLibraryItem defaultMaterial = PhysicsMaterialLibrary.FindMatchingMaterial(parts.Select(p => p.GetPhysicsMaterial()).Concat(cables.Select(c => c.GetPhysicsMaterial())).ToArray());
            foreach (PhysicsMaterialLibraryItem material in PhysicsMaterialLibrary.Materials)
            {
                if (
                    (parts.Any() && material.IsCableMaterial == false) || 
                    (cables.Any() && material.IsCableMaterial))
                {
                    // The comparison uses ==, so only the exact library item returned above is
                    // marked; every other item is added unchecked.
                    e.AddItem(material.Name, material, material == defaultMaterial);
                }
            }
        }

        /// <summary>
        /// Sets Enabled and, for toggles, Checked for one command id. With no active station it
        /// returns before touching args. An id with no case also leaves args unchanged.
        /// </summary>
        public override void OnUpdateUi(String id, UpdateCommandUIEventArgs args)
        {
            if (Station.ActiveStation == null)
                return; // no updates if there's no active station

            // The Count test is needed because All is true on an empty sequence. Without it, an
            // empty selection would count as parts selected and the motion control commands would
            // enable.
            bool partsSelected = Selection.SelectedObjects.Count > 0 && Selection.SelectedObjects.All(s => s is GraphicComponent);

            switch (id)
            {
                // These commands need nothing selected; they are enabled whenever a station is
                // active.
                case "PhysicsTools":
                case "PhysicsOptions":
                case "ClosePhysicsTools":
                case "PhysicsDebugSaveFile":
                case "PhysicsDebugShowStatistics":
                case "PhysicsCreateRotationalJoint":
                case "PhysicsCreatePrismaticJoint":
                case "PhysicsCreateCylindricalJoint":
                case "PhysicsCreateBallJoint":
                case "PhysicsCreateLockJoint":
                case "PhysicsCreateCable":
                    {
                        args.Enabled = true;
                        break;
                    }
                case "PhysicsModifyCable":
                case "PhysicsCableLonger":
                case "PhysicsCableShorter":
                    {
                        // AdjustCableLength casts SingleSelectedObject to Cable, and
                        // ModifyCableTool works on the selection, so these three stay disabled
                        // unless that object is a Cable.
                        args.Enabled = Selection.SelectedObjects.SingleSelectedObject is Cable;
                        break;
                    }
                case "PhysicsMotionControlNone":
                    {
                        args.Enabled = partsSelected;
                        // A mode shows checked only when every selected component already uses it.
                        // A selection that mixes modes leaves all four motion control commands
                        // unchecked.
                        args.Checked = args.Enabled && HasSelectionMotionControl(PhysicsMotionControl.None);
                        break;
                    }
                case "PhysicsMotionControlStatic":
                    {
                        // Static and Dynamic are refused if any selected object is an
                        // IMechanismLink, while None and Kinematic stay allowed. For example, a
                        // mechanism link selected together with a plain part enables only None and
                        // Kinematic.
                        args.Enabled = partsSelected && 
                            Selection.SelectedObjects.All(s => !(s is IMechanismLink));
                        args.Checked = args.Enabled && HasSelectionMotionControl(PhysicsMotionControl.Static);
                        break;
                    }
                case "PhysicsMotionControlKinematic":
                    {
                        args.Enabled = partsSelected;
                        args.Checked = args.Enabled && HasSelectionMotionControl(PhysicsMotionControl.Kinematic);
                        break;
                    }
                case "PhysicsMotionControlDynamic":
                    {
                        args.Enabled = partsSelected && 
                            Selection.SelectedObjects.All(s => !(s is IMechanismLink));
                        args.Checked = args.Enabled && HasSelectionMotionControl(PhysicsMotionControl.Dynamic);
                        break;
                    }
                case "PhysicsSetSurfaceVelocity":
                    {
                        args.Enabled = Selection.SelectedObjects.SingleSelectedObject is Part;
                        break;
                    }
                case "PhysicsConstraintProperties":
                    {
                        args.Enabled = Selection.SelectedObjects.SingleSelectedObject is PhysicsConstraint;
                        break;
                    }
                case "PhysicsEditMaterialProperties":
                    {
                        // Unlike the material list, this does not descend into components. A
                        // selected GraphicComponent that is not itself a Part or a Cable disables
                        // the command.
                        args.Enabled = Selection.SelectedObjects.Count > 0 &&
                            Selection.SelectedObjects.All(s => s is Part || s is Cable);
                        break;
                    }
                case "PhysicsSimulationProperties":
                    {
                        args.Enabled = true;
                        break;
                    }
                case "PhysicsFreehand":
                    {
                        args.Enabled = true;
                        // Reflects the flag that the execute case flips, so the button shows
                        // whether freehand is on.
                        args.Checked = PhysicsFreehand.IsEnabled;
                        break;
                    }
                case "PhysicsMaterialManager":
                    {
                        args.Enabled = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Cast throws on any object that is not a GraphicComponent. It is safe here only because
        /// callers test partsSelected first, and the &amp;&amp; short-circuits when Enabled is
        /// false. An empty selection would give true, but it never reaches this point.
        /// </summary>
        private bool HasSelectionMotionControl(PhysicsMotionControl mc)
        {
            return Selection.SelectedObjects.Cast<GraphicComponent>().All(gc => gc != null && gc.PhysicsMotionControl == mc);
        }

        /// <summary>
        /// Dispatches an executed id to its action. Most cases either open a tool on the
        /// PhysicsBrowser host or call a private helper that works on the current selection.
        /// </summary>
        public override void OnExecuteCommand(ExecuteCommandEventArgs e)
        {
            switch (e.Id)
            {
                // The Contains check keeps the group from being added twice when PhysicsTools runs
                // again. RibbonTabs[0] assumes the group has at least one tab.
                case "PhysicsTools":
                    {
                        // Make sure to Add to the visible tabs
                        if (!UIEnvironment.VisibleRibbonContextualTabs.Contains(_physicsTabGroup))
                            UIEnvironment.VisibleRibbonContextualTabs.Add(_physicsTabGroup);
                        // Set the selected RibbonTab to make it visible
                        UIEnvironment.ActiveRibbonTab = _physicsTabGroup.RibbonTabs[0];
                        // Switching to the tab alone does not bring up the browser; this also
                        // makes the PhysicsBrowser window the active one.
                        Window.ActiveWindow = UIEnvironment.Windows["PhysicsBrowser"];
                        break;
                    }

                case "ClosePhysicsTools":
                    {
                        // Removal is guarded the same way, so closing tools that are not shown
                        // does nothing.
                        if (UIEnvironment.VisibleRibbonContextualTabs.Contains(_physicsTabGroup))
                            UIEnvironment.VisibleRibbonContextualTabs.Remove(_physicsTabGroup);
                        break;
                    }
                case "PhysicsOptions":
                    {
                        UIEnvironment.ApplicationMenu.LaunchOptionsPage("PhysicsOptions");
                        break;
                    }
                case "PhysicsMotionControlNone":
                    {
                        // All four motion control commands share SetSelectionMotionControl and
                        // differ only in the mode passed.
                        SetSelectionMotionControl(PhysicsMotionControl.None);
                        break;
                    }
                case "PhysicsMotionControlStatic":
                    {
                        SetSelectionMotionControl(PhysicsMotionControl.Static);
                        break;
                    }
                case "PhysicsMotionControlKinematic":
                    {
                        SetSelectionMotionControl(PhysicsMotionControl.Kinematic);
                        break;
                    }
                case "PhysicsMotionControlDynamic":
                    {
                        SetSelectionMotionControl(PhysicsMotionControl.Dynamic);
                        break;
                    }
                case "PhysicsDebugSaveFile":
                    {
                        SaveAgxFile();
                        break;
                    }
                case "PhysicsDebugShowStatistics":
                    {
                        DebugStatisticsWindow.Launch();
                        break;
                    }
                case "PhysicsSetSurfaceVelocity":
                    {
                        SetSurfaceVelocity();
                        break;
                    }
                case "PhysicsCreateRotationalJoint":
                    {
                        // Each joint, cable, material and property tool is shown by its type under
                        // the command id. This is the same id the constructor registered with the
                        // PhysicsBrowser host.
                        ToolControlManager.ShowTool(typeof(AddRotationalJointTool), e.Id);
                        break;
                    }
                case "PhysicsCreatePrismaticJoint":
                    {
                        ToolControlManager.ShowTool(typeof(AddPrismaticJointTool), e.Id);
                        break;
                    }
                case "PhysicsCreateCylindricalJoint":
                    {
                        ToolControlManager.ShowTool(typeof(AddCylindricalJointTool), e.Id);
                        break;
                    }
                case "PhysicsCreateBallJoint":
                    {
                        ToolControlManager.ShowTool(typeof(AddBallJointTool), e.Id);
                        break;
                    }
                case "PhysicsCreateLockJoint":
                    {
                        ToolControlManager.ShowTool(typeof(AddLockJointTool), e.Id);
                        break;
                    }
                case "PhysicsConstraintProperties":
                    {
                        ToolControlManager.ShowTool(typeof(ConstraintPropertiesTool), e.Id);
                        break;
                    }
                case "PhysicsCreateCable":
                    {
                        ToolControlManager.ShowTool(typeof(CreateCableTool), e.Id);
                        break;
                    }
                case "PhysicsModifyCable":
                    {
                        ToolControlManager.ShowTool(typeof(ModifyCableTool), e.Id);
                        break;
                    }
                case "PhysicsEditMaterialProperties":
                    {
                        ToolControlManager.ShowTool(typeof(MaterialPropertiesTool), e.Id);
                        break;
                    }
                case "PhysicsSimulationProperties":
                    {
                        ToolControlManager.ShowTool(typeof(SimulationPropertiesTool), e.Id);
                        break;
                    }
                case "PhysicsFreehand":
                    {
                        // A toggle with no selection check; OnUpdateUi reads the same flag back
                        // for the checked state.
                        PhysicsFreehand.IsEnabled = !PhysicsFreehand.IsEnabled;
                        break;
                    }
                case "PhysicsCableLonger":
                    {
                        // Longer and Shorter pass deltas of equal size and opposite sign, +0.1 and
                        // -0.1, to the same helper.
                        AdjustCableLength(0.1);
                        break;
                    }
                case "PhysicsCableShorter":
                    {
                        AdjustCableLength(-0.1);
                        break;
                    }
                case "PhysicsMaterialManager":
                    {
                        ShowMaterialManager();
                        break;
                    }
            }
        }

        /// <summary>
        /// Names WPF types, so it stands in a method of its own: Mono fails a whole method whose
        /// body names one, whatever branch runs.
        /// </summary>
        void ShowMaterialManager()
        {
            // The window is found by its id and created only on first use. Later calls reuse it
            // instead of adding a second window.
            Window w = UIEnvironment.Windows["PhysicsMaterialManager"];
            if (w == null)
            {
                // An ElementHost wraps the WPF control so it can sit inside the document window.
                w = new DocumentWindow("PhysicsMaterialManager", new ElementHost()
                {
                    Child = new MaterialManagerControl()
                }, Resource.PhysicsMaterials);
                UIEnvironment.Windows.Add(w);
            }
            // Runs on both paths, so an existing but hidden window is brought to the front as
            // well.
            w.ActiveTab = true;
        }

        void AdjustCableLength(double delta)
        {
            // Trusts the enable rule that a Cable is the single selected object. The service's
            // boolean result decides which message is logged; a failure is not thrown.
            Cable cable = (Cable)Selection.SelectedObjects.SingleSelectedObject;
            if(ApiServices.Physics.AdjustCableLength(cable, delta))
            {
                // With the Longer command this logs "Modified cable length by 0.1", using the
                // current culture's decimal separator.
                Logger.AddMessage(string.Format("Modified cable length by {0}", delta));
            }
            else
            {
                Logger.AddMessage("Failed to modify cable length");
            }
        }

        /// <summary>
        /// Asks for the selected part's surface velocity in a small modal dialog. Nothing changes
        /// if the dialog is cancelled.
        /// </summary>
        void SetSurfaceVelocity()
        {
            // The cast holds because the command is enabled only when the single selected object
            // is a Part.
            Part part = (Part)Selection.SelectedObjects.SingleSelectedObject;
            // Prefilled with the part's current surface velocity. The edited value is read back
            // only after the dialog closes with OK.
            PositionControl velocity = new PositionControl();
            velocity.Dock = DockStyle.Top;
            velocity.LabelText = "Surface Velocity (m/s)";
            velocity.Name = "velocity";
            velocity.Value = ApiServices.Physics.GetSurfaceVelocity(part);
            // Each button's DialogResult closes the modal dialog with that result. The
            // AcceptButton and CancelButton settings below map Enter and Esc to the same buttons.
            Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            // A form shown with ShowDialog is not disposed when it closes, so the using block
            // disposes it and its controls.
            using (Form dialog = new Form())
            {
                dialog.Text = "Surface Velocity";
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.ClientSize = new System.Drawing.Size(260, 110);
                dialog.Controls.Add(velocity);
                dialog.Controls.Add(ok);
                dialog.Controls.Add(cancel);
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    ApiServices.Physics.SetSurfaceVelocity(part, velocity.Value);
                }
            }
        }

        /// <summary>
        /// Offers the binary and text file types with "agx" as the default extension. It writes
        /// only when the user confirms a file name; cancelling does nothing.
        /// </summary>
        void SaveAgxFile()
        {
            ShellSaveFileDialog dialog = new ShellSaveFileDialog();
            dialog.DefaultExt = "agx";
            dialog.SetFilter("AgX binary file (*.agx)|*.agx|AgX text file (*.aagx)|*.aagx");
            if(dialog.ShowDialog() == DialogResult.OK)
            {
                ApiServices.Physics.SaveAgxFile(dialog.FileName);
            }
        }

        /// <summary>
        /// OfType skips any selected object that is not a GraphicComponent. ToList copies the
        /// components first, so the loop does not enumerate the live selection while their
        /// properties change.
        /// </summary>
        void SetSelectionMotionControl(PhysicsMotionControl mc)
        {
            foreach(GraphicComponent gc in Selection.SelectedObjects.OfType<GraphicComponent>().ToList())
            {
                gc.PhysicsMotionControl = mc;
            }
        }
    }
}
