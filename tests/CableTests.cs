/*
 * Drives the add-in's cable tools the way a user would, through the helpers in AddIn. Each test
 * calls Start for a fresh station, opens a tool by running a ribbon command by ID, then works the
 * tool's controls and the view's picker. It then checks the resulting cable, its material, the
 * parts and the temporary graphics. The private properties look up the tool's controls again on
 * each access, so they only work while a command has a tool open in the host.
 */
using System.Linq;
using System.Windows.Forms;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.Stations.Forms;
using ABBInternal.GUISupport;
using RobotStudio.API.Internal;
using RobotStudio.Services.Physics;
using RobotStudio.UI.Physics;
using Xunit;
using static Tests.AddIn;

namespace Tests
{
    public class CableTests
    {
        /// <summary>
        /// Find requires exactly one control with this name in the open tool, so this throws unless
        /// the create-cable tool is showing.
        /// </summary>
        static ListBox Points { get { return Find<RefreshingListBox>("listBoxCtrlPoints"); } }
        /// <summary>
        /// Each list item is the CpInfo of one control point, in order, with index 0 being the
        /// cable's start.
        /// </summary>
        static CpInfo Point(int i) { return (CpInfo)Points.Items[i]; }
        /// <summary>
        /// Picks and drags go to the active view's picker, standing for mouse actions in the 3D
        /// view.
        /// </summary>
        static GraphicPicker Picker { get { return GraphicControl.ActiveGraphicControl.Picker; } }

        [Fact]
        public void CreateCableBuildsACableFromPickedPoints()
        {
            Station station = Start();
            Run("PhysicsCreateCable");
            // Opening the tool alone leaves Create disabled; it turns on once two points have been
            // picked.
            Assert.False(Enabled(Host.CreateButton));

            // The first pick hits Box1, so that point is attached to Box1 with the fixed direction
            // (0,0,1). The pick on empty space at height 0 is stored 0.025 higher, at
            // (0.5,0.5,0.025).
            Picker.Pick(Box1, new Vector3(-0.3, 0, 0.9), null);
            Picker.Pick(null, new Vector3(0.5, 0.5, 0), null);
            Assert.True(Point(0).Attached && Point(0).FixedDir);
            Assert.Same(Box1, Point(0).AttachedTo);
            Assert.Equal(new Vector3(0, 0, 1), Point(0).Direction);
            Assert.Equal(new Vector3(0.5, 0.5, 0.025), Point(1).Position);
            Assert.True(Enabled(Host.CreateButton));

            // Picking the cylinder preview between the two points inserts a new "Control point" at
            // index 1 and selects it. Dragging by (0,0,0.1) then moves it from z 0.5 to 0.6,
            // compared to nine places.
            TemporaryGraphic preview = station.TemporaryGraphics.Single(g => g.Kind == "Cylinder");
            Picker.Pick(null, new Vector3(0.1, 0.25, 0.5), preview);
            Assert.Equal("Control point", Point(1).Name);
            Assert.Equal(1, Points.SelectedIndex);
            Picker.Drag(new Vector3(0, 0, 0.1));
            Assert.Equal(0.6, Point(1).Position.z, 9);

            // The start point's sphere is found by matching its translation to point 0, and
            // picking it selects index 0. Removing index 1 leaves two points and two spheres, one
            // sphere per point.
            TemporaryGraphic startSphere = station.TemporaryGraphics.First(g => g.Kind == "Sphere" && g.Matrix.Translation == Point(0).Position);
            Picker.Pick(null, Point(0).Position, startSphere);
            Assert.Equal(0, Points.SelectedIndex);
            Points.SelectedIndex = 1;
            Find<Button>("buttonRemove").PerformClick();
            Assert.Equal(2, Points.Items.Count);
            Assert.Equal(2, station.TemporaryGraphics.Count(g => g.Kind == "Sphere"));

            // Create adds a single cable named Cable_1 with density 1100 and Young's modulus 5e6.
            // It makes the attached Box1 Dynamic, closes the tool and removes every temporary
            // graphic.
            Click(Host.CreateButton);

            Cable cable = station.GraphicComponents.OfType<Cable>().Single();
            Assert.Equal("Cable_1", cable.Name);
            Assert.Equal(2, cable.InternalControlPointList.Count);
            Assert.Same(Box1, cable.InternalControlPointList[0].AttachedTo);
            Assert.Equal(1100, cable.GetPhysicsMaterial().Density);
            Assert.Equal(5e6, cable.GetPhysicsMaterial().CableYoungsModulus, 0);
            Assert.Equal(PhysicsMotionControl.Dynamic, Box1.PhysicsMotionControl);
            Assert.Null(Host.Tool);
            Assert.Empty(station.TemporaryGraphics);
        }

        [Fact]
        public void CreateCableNeedsAnObjectForEachAttachedPointAndClearDropsThePoints()
        {
            // Three picks in empty space leave two points in the list.
            Station station = Start();
            Run("PhysicsCreateCable");
            Picker.Pick(null, new Vector3(0.5, 0.5, 0), null);
            Picker.Pick(null, new Vector3(0.9, 0.5, 0), null);
            Picker.Pick(null, new Vector3(0.9, 0.9, 0), null);
            Assert.Equal(2, Points.Items.Count);
            Assert.True(Enabled(Host.CreateButton));

            // Marking a point Attached without giving it an object disables Create. Clear then
            // empties the list and removes all temporary graphics.
            Points.SelectedIndex = 0;
            Find<RadioButton>("radioAttached").Checked = true;
            Assert.False(Enabled(Host.CreateButton));

            Click(Host.ClearButton);
            Assert.Empty(Points.Items);
            Assert.Empty(station.TemporaryGraphics);
        }

        [Fact]
        public void ModifyCableAppliesLengthRadiusAndMaterial()
        {
            Start();
            // The cable runs straight from (0,0,1) to (1,0,1), so the tool shows length 1.0 and
            // radius 0.01. The Young's box shows 1.0 for a modulus that Apply writes as the value
            // times 1e6: entering 20 later stores 20e6.
            Cable cable = AddCable(new Vector3(0, 0, 1), new Vector3(1, 0, 1));
            Select(cable);
            Run("PhysicsModifyCable");
            var length = Find<NumericTextBox>("numCableLength");
            var radius = Find<NumericTextBox>("numRadius");
            Assert.Equal(1.0, length.Value, 9);
            Assert.Equal(0.01, radius.Value);
            Assert.Equal(1.0, Find<NumericTextBox>("numYoungs").Value, 9);

            // Choosing PVC cable gives density 1400. The length of 1.25 is reached to four places,
            // not exactly.
            Find<ComboBox>("comboBoxMaterial").SelectedItem = PhysicsMaterialLibrary.Materials.Single(m => m.Name == "PVC cable");
            Find<NumericTextBox>("numYoungs").Value = 20;
            radius.Value = 0.05;
            length.Value = 1.25;
            Click(Host.ApplyButton);

            Assert.Equal(1.25, cable.GetLength(), 4);
            Assert.Equal(0.05, cable.Radius);
            Assert.Equal(1400, cable.GetPhysicsMaterial().Density);
            Assert.Equal(20e6, cable.GetPhysicsMaterial().CableYoungsModulus, 0);

            // A radius of 2 or a length of 0 each disables Apply on its own.
            radius.Value = 2;
            Assert.False(Enabled(Host.ApplyButton));
            radius.Value = 0.05;
            length.Value = 0;
            Assert.False(Enabled(Host.ApplyButton));

            // Apply needs exactly one cable selected: a box, or two cables, disable it, and the
            // single cable enables it again.
            Select(Box1);
            Assert.False(Enabled(Host.ApplyButton));
            Select(cable, AddCable(new Vector3(0, 1, 1), new Vector3(1, 1, 1)));
            Assert.False(Enabled(Host.ApplyButton));
            Select(cable);
            Assert.True(Enabled(Host.ApplyButton));
        }
    }
}
