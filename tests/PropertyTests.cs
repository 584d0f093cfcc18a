/*
 * Tests the physics property editors opened by commands. Values are edited in the grid in display
 * units and checked after Apply stores them in SI units. Each test opens a tool, edits fields or a
 * preset, clicks Apply, and then reads back the stored material or simulation settings.
 */
using System.Linq;
using System.Windows.Forms;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.API.Internal;
using RobotStudio.Services.Physics;
using Xunit;
using static Tests.AddIn;

namespace Tests
{
    public class PropertyTests
    {
        [Fact]
        public void MaterialPropertiesStoreAHandEditInPascal()
        {
            Start();
            Cable cable = AddCable(new Vector3(0, 0, 1), new Vector3(1, 0, 1));
            Select(Box1, cable);
            Run("PhysicsEditMaterialProperties");
            // The grid shows Young's modulus as 200000. Editing it to 150000 stores 150e9 Pa, a
            // factor of one million, so the field is in megapascals.
            Assert.Equal(200000.0, (double)Value("YoungsModulus"), 6);
            // The cable is the second selected object. Its cable modulus displays as 1.0 and is
            // stored as 1e6, using the same scaling.
            Assert.Equal(1.0, (double)((ABBInternal.GUISupport.DynamicPropertyContainer)Grid.SelectedObjects[1]).GetValue("CableYoungsModulus"), 6);

            Edit("YoungsModulus", 150000.0);
            Click(Host.ApplyButton);

            Assert.Equal(150e9, Box1.GetPhysicsMaterial().YoungsModulus, 0);
            // Density is not edited, so it keeps its 7850 value.
            Assert.Equal(7850, Box1.GetPhysicsMaterial().Density);
            // The hand edit applies to both selected objects, and the cable's untouched cable
            // modulus stays at 1e6.
            Assert.Equal(150e9, cable.GetPhysicsMaterial().YoungsModulus, 0);
            Assert.Equal(1e6, cable.GetPhysicsMaterial().CableYoungsModulus, 0);
        }

        [Fact]
        public void MaterialPropertiesStoreAPreset()
        {
            Start();
            Select(Box1);
            Run("PhysicsEditMaterialProperties");
            var presets = Find<ComboBox>("comboBoxStandardMaterial");
            Assert.Equal("Steel", presets.SelectedItem.ToString());
            // With only a plain part selected, the preset list offers no cable materials.
            Assert.DoesNotContain(presets.Items.Cast<PhysicsMaterialLibraryItem>(), m => m.IsCableMaterial);

            presets.SelectedItem = presets.Items.Cast<PhysicsMaterialLibraryItem>().Single(m => m.Name == "Aluminium");
            Click(Host.ApplyButton);

            // If no library material matches, the null-conditional gives a null name and the
            // assert fails.
            Assert.Equal("Aluminium", PhysicsMaterialLibrary.FindMatchingMaterial(Box1.GetPhysicsMaterial())?.Name);
        }

        [Fact]
        public void SimulationPropertiesStoreTheTimeStepInSeconds()
        {
            Station station = Start();
            Run("PhysicsSimulationProperties");
            Assert.Equal("Simulation Properties", Host.Tool.Caption);
            // The time step appears as 10 in the grid.
            Assert.Equal(10.0, (double)Value("TimeStep"), 9);

            Edit("TimeStep", 20.0);
            Edit("Floor", false);
            Edit("FloorHeight", 0.5);
            Edit("Gravity", 3.7);
            Click(Host.ApplyButton);

            PhysicsSimulationProperties p = station.PhysicsSimulationProperties;
            // Entering 20 stores 0.02, so the grid field is in milliseconds and the station keeps
            // seconds.
            Assert.Equal(0.02, p.TimeStep, 9);
            Assert.False(p.Floor);
            // Floor height and gravity are stored exactly as entered, with no scaling.
            Assert.Equal(0.5, p.FloorHeight);
            Assert.Equal(3.7, p.Gravity);
        }
    }
}
