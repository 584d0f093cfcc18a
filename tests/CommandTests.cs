/*
 * Runs the add-in's ribbon commands by ID and checks what each leaves in the station, the physics
 * service, the log and the windows. Commands that open a modal dialog are answered by calling
 * Answer first, because its timer must already be running when the dialog blocks inside Run.
 * Commands that return a Task are driven by Finish, which runs the work posted to the test's
 * synchronization context until the task ends. Each test starts with Start, which resets the
 * station, selection, open tool and physics mode; the main window and the add-in stay loaded
 * between tests, which run one at a time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.Stations.Forms;
using ABBInternal.GUISupport;
using RobotStudio.API.Internal;
using RobotStudio.Services.Physics;
using Xunit;
using static Tests.AddIn;

namespace Tests
{
    public class CommandTests
    {
        [Fact]
        public void PhysicsToolsShowsTheTabAndClosePhysicsToolsHidesIt()
        {
            Start();
            RibbonContextTabGroup physics = RibbonContextTabGroup.FromSelectionType("Physics");
            // Closing first puts the tab in a known state. Running each command twice checks that
            // a repeat leaves a single visible tab and that a second close does not fail.
            Run("ClosePhysicsTools");

            Run("PhysicsTools");
            Run("PhysicsTools");
            // Opening the tools shows the Physics contextual tab group, makes its first tab active
            // and activates the PhysicsBrowser window.
            Assert.Single(UIEnvironment.VisibleRibbonContextualTabs, physics);
            Assert.Same(physics.RibbonTabs[0], UIEnvironment.ActiveRibbonTab);
            Assert.Same(UIEnvironment.Windows["PhysicsBrowser"], Window.ActiveWindow);

            Run("ClosePhysicsTools");
            Run("ClosePhysicsTools");
            Assert.DoesNotContain(physics, UIEnvironment.VisibleRibbonContextualTabs);
        }

        [Fact]
        public void CableLongerAndShorterChangeTheLengthAndLogIt()
        {
            Start();
            Cable cable = AddCable(new Vector3(0, 0, 1), new Vector3(1, 0, 1));
            // With nothing selected the length commands are disabled; a selected cable enables
            // them.
            Assert.False(State("PhysicsCableLonger").Enabled);
            Select(cable);
            Assert.True(State("PhysicsCableShorter").Enabled);

            // Each run changes the length by 0.1 and logs it. 1.0 becomes 1.1, and two Shorter
            // runs then give 0.9.
            Run("PhysicsCableLonger");
            Assert.Equal(1.1, cable.GetLength(), 9);
            Assert.Equal("Modified cable length by 0.1", Logger.Messages.Last().Text);
            Run("PhysicsCableShorter");
            Run("PhysicsCableShorter");
            Assert.Equal(0.9, cable.GetLength(), 9);

            // A 0.05 cable cannot lose 0.1, so Shorter logs the failure and leaves the length at
            // 0.05.
            Cable stub = AddCable(new Vector3(0, 0, 1), new Vector3(0.05, 0, 1));
            Select(stub);
            Run("PhysicsCableShorter");
            Assert.Equal("Failed to modify cable length", Logger.Messages.Last().Text);
            Assert.Equal(0.05, stub.GetLength(), 9);
        }

        [Fact]
        public void FreehandTogglesAndPicksReachTheFirstFreehandAncestor()
        {
            Station station = Start();
            // Only the group is Freehand, not the child, so a pick on the child has to walk up to
            // the group to be handled.
            var group = new GraphicComponentGroup { Name = "Group", PhysicsMotionControl = PhysicsMotionControl.Freehand };
            var child = new Part("Child", new Vector3(0.1, 0.1, 0.1), new Vector3(0, 0, 1));
            group.GraphicComponents.Add(child);
            station.GraphicComponents.Add(group);
            GraphicPicker picker = GraphicControl.ActiveGraphicControl.Picker;
            picker.Pick(child, new Vector3(0.05, 0.05, 1.1), null);

            Run("PhysicsFreehand");
            // With Freehand on, a pick while the simulation runs and a pick on Box1, which has no
            // Freehand ancestor, both return without throwing.
            Assert.True(State("PhysicsFreehand").Checked);
            try
            {
                Simulator.State = SimulationState.Running;
                picker.Pick(child, new Vector3(0.05, 0.05, 1.1), null);
                Simulator.State = SimulationState.Stopped;
                picker.Pick(Box1, new Vector3(-0.3, 0, 0.9), null);
                // The drag start reads the keyboard through WPF, which Mono can't load: reaching
                // that read shows the walk found the Freehand group above the child.
                Assert.Throws<System.IO.FileNotFoundException>(() => picker.Pick(child, new Vector3(0.05, 0.05, 1.1), null));
            }
            finally
            {
                // Turns Freehand off again even when an assertion fails, so later tests don't
                // start with the mode on.
                Simulator.State = SimulationState.Stopped;
                Run("PhysicsFreehand");
            }
            Assert.False(State("PhysicsFreehand").Checked);
        }

        [Fact]
        public void SaveAgxFileWritesTheStationUnlessCancelled()
        {
            Station station = Start();
            Box1.PhysicsMotionControl = PhysicsMotionControl.Dynamic;
            // The hinge has no second part, which the saved text names "World".
            station.PhysicsConstraints.Add(new PhysicsConstraint(PhysicsConstraintType.Hinge, Box1, null, new Ray(new Vector3(0, 0, 1), new Vector3(0, 0, 1))) { Name = "Hinge" });
            // A new GUID in the temp folder makes the name unused, so File.Exists shows only what
            // this test wrote.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".aagx");

            // The dialog's text box gets the path. Cancel writes nothing; OK writes the file,
            // which is read and deleted before its lines are checked.
            Answer(false, d => Control<TextBox>(d).Text = file);
            Run("PhysicsDebugSaveFile");
            Assert.False(File.Exists(file));

            Answer(true, d => Control<TextBox>(d).Text = file);
            Run("PhysicsDebugSaveFile");
            string saved = File.ReadAllText(file);
            File.Delete(file);
            Assert.Contains("body \"Box1\" motion Dynamic", saved);
            Assert.Contains("constraint \"Hinge\" type Hinge enabled True first \"Box1\" second \"World\"", saved);
        }

        [Fact]
        public void StatisticsWindowShowsEveryThirtiethStepAndClosesWhenHidden()
        {
            Start();
            Run("PhysicsDebugShowStatistics");
            Run("PhysicsDebugShowStatistics");
            // After two runs exactly one statistics window exists, found by its ID, and its
            // control is a TextBox.
            Window window = UIEnvironment.Windows.Single(w => w.Id == "PhysicsDebugStatistics");
            var text = (TextBox)window.Control;

            // The text changes on the first step and then only every thirtieth. Steps 2 to 30
            // leave it as it was, and step 31 changes it.
            ApiServices.Physics.Step();
            Assert.Contains("Steps:", text.Text);
            string first = text.Text;
            for (int i = 0; i < 29; i++)
                ApiServices.Physics.Step();
            Assert.Equal(first, text.Text);
            ApiServices.Physics.Step();
            Assert.NotEqual(first, text.Text);

            // Hiding the window removes it from the window list, and the service's statistics text
            // becomes empty.
            window.Visible = false;
            Assert.Null(UIEnvironment.Windows["PhysicsDebugStatistics"]);
            Assert.Equal(string.Empty, ApiServices.Physics.GetStatisticsText());
        }

        [Fact]
        public void SurfaceVelocityIsSetFromTheDialogUnlessCancelled()
        {
            Start();
            Select(Box1);
            // A selected box enables the command. OK stores the dialog's vector as Box1's surface
            // velocity, and Cancel keeps the earlier (0.5,0,0).
            Assert.True(State("PhysicsSetSurfaceVelocity").Enabled);

            Answer(true, d => Control<PositionControl>(d).Value = new Vector3(0.5, 0, 0));
            Run("PhysicsSetSurfaceVelocity");
            Assert.Equal(new Vector3(0.5, 0, 0), ApiServices.Physics.GetSurfaceVelocity(Box1));

            Answer(false, d => Control<PositionControl>(d).Value = new Vector3(0, 1, 0));
            Run("PhysicsSetSurfaceVelocity");
            Assert.Equal(new Vector3(0.5, 0, 0), ApiServices.Physics.GetSurfaceVelocity(Box1));
        }

        [Fact]
        public void OptionsPageStoresTheChosenPhysicsMode()
        {
            Start();
            // Index 2 of the options combo box gives Damped. The cancelled choice of index 0
            // leaves Damped in place.
            Answer(true, d => Control<ComboBox>(d).SelectedIndex = 2);
            Run("PhysicsOptions");
            Assert.Equal(PhysicsMode.Damped, ApiServices.Physics.Mode);

            Answer(false, d => Control<ComboBox>(d).SelectedIndex = 0);
            Run("PhysicsOptions");
            Assert.Equal(PhysicsMode.Damped, ApiServices.Physics.Mode);
        }

        [Fact]
        public void BrowserListsBodiesByMotionControlAndConstraints()
        {
            Station station = Start();
            var browser = (BrowserWindow)UIEnvironment.Windows["PhysicsBrowser"];
            // Each motion control gets a top-level node with its bodies as tags, and constraints
            // sit under a fourth node. The tree is read into a dictionary keyed by node text,
            // mapping to the tags of the child nodes.
            Box1.PhysicsMotionControl = PhysicsMotionControl.Dynamic;
            Box2.PhysicsMotionControl = PhysicsMotionControl.Kinematic;
            Table.PhysicsMotionControl = PhysicsMotionControl.Static;
            station.PhysicsConstraints.Add(new PhysicsConstraint(PhysicsConstraintType.Ball, Box1, Table, new Ray(new Vector3(0, 0, 1), new Vector3(0, 0, 1))) { Name = "Ball" });

            var tree = browser.Tree.Nodes.Cast<TreeNode>().ToDictionary(n => n.Text, n => n.Nodes.Cast<TreeNode>().Select(c => c.Tag).ToArray());
            Assert.Equal(new object[] { Table }, tree["Static Bodies"]);
            Assert.Equal(new object[] { Box2 }, tree["Kinematic Bodies"]);
            Assert.Equal(new object[] { Box1 }, tree["Dynamic Bodies"]);
            Assert.Equal(new object[] { station.PhysicsConstraints[0] }, tree["Constraints"]);
        }

        [Fact]
        public void CollisionGeometryCommandsRebuildAtTheirQualityWithProgress()
        {
            Start();
            // Box1 alone, marked as from a library, leaves the quality-2 command disabled; with
            // Box2 also selected it is enabled.
            Box1.Library = "Parts library";
            Select(Box1);
            Assert.False(State("PhysicsCreateCollisionGeometry2").Enabled);
            Select(Box1, Box2);
            Assert.True(State("PhysicsCreateCollisionGeometry2").Enabled);

            // Execute hands back the build task. The progress text shows until Finish has run the
            // posted work to the end, and then clears. Only the selected parts get quality-2
            // geometry; Table gets none.
            Task build = CommandBarButton.FromID("PhysicsCreateCollisionGeometry2").Execute();
            Assert.Equal("Building Physics Bodies", ProgressPane.Text);
            Finish(build);
            Assert.Null(ProgressPane.Text);
            Assert.Equal(2, Box1.GetCollisionGeometry(false).Result.Quality);
            Assert.Equal(2, Box2.GetCollisionGeometry(false).Result.Quality);
            Assert.Null(Table.GetCollisionGeometry(false).Result);
        }

        [Fact]
        public void ShowCollisionGeometryDrawsHullsAndRedrawsARebuiltOne()
        {
            Station station = Start();
            Select(Box1);
            // Quality-0 geometry is built first, so Show has a hull to draw as one Mesh graphic
            // attached to Box1.
            Finish(CommandBarButton.FromID("PhysicsCreateCollisionGeometry0").Execute());

            Run("PhysicsShowCollisionGeometry");
            Assert.True(State("PhysicsShowCollisionGeometry").Checked);
            TemporaryGraphic hull = station.TemporaryGraphics.Single(g => g.Kind == "Mesh");
            Assert.Same(Box1, hull.AttachedTo);
            GraphicControl view = GraphicControl.ActiveGraphicControl;
            // Renders the view once with the hull in place; the test fails if that throws.
            view.DrawToBitmap(new Bitmap(view.Width, view.Height), view.ClientRectangle);

            // Rebuilding at quality 3 while Show is on replaces the drawn mesh with the quality-3
            // one. Running Show again removes every temporary graphic.
            Finish(CommandBarButton.FromID("PhysicsCreateCollisionGeometry3").Execute());
            Assert.Equal(3, station.TemporaryGraphics.Single(g => g.Kind == "Mesh").Mesh.Quality);

            Run("PhysicsShowCollisionGeometry");
            Assert.Empty(station.TemporaryGraphics);
        }
    }
}
