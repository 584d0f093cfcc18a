/*
 * Tests the physics motion-control commands and the material list by driving them through the
 * shared test helpers. Each test starts a station, selects components, and then runs or displays a
 * command. It then checks the resulting settings on parts, cables and links. State returns a
 * command's enabled and checked flags as a pair, so tuple asserts compare both flags at once.
 */
using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.API.Internal;
using RobotStudio.Services.Physics;
using Xunit;
using static Tests.AddIn;

namespace Tests
{
    public class MotionControlTests
    {
        [Fact]
        public void DynamicCommandSetsTheSelectedPartsMotionControl()
        {
            Start();
            Select(Box1);

            Run("PhysicsMotionControlDynamic");

            // Only the selected box changes, and the unselected Box2 keeps None.
            Assert.Equal(PhysicsMotionControl.Dynamic, Box1.PhysicsMotionControl);
            Assert.Equal(PhysicsMotionControl.None, Box2.PhysicsMotionControl);
            // Loading the add-in during Start writes this message to the logger.
            Assert.Contains(Logger.Messages, m => m.Text == "Add-in loaded: Physics");
        }

        [Fact]
        public void MotionControlStatesFollowTheSelection()
        {
            Station station = Start();
            Assert.False(State("PhysicsMotionControlNone").Enabled);

            Select(Box1, Box2);
            Run("PhysicsMotionControlStatic");
            // After both boxes are set to Static, that command is enabled and checked, while
            // Dynamic stays enabled but unchecked.
            Assert.Equal((true, true), State("PhysicsMotionControlStatic"));
            Assert.Equal((true, false), State("PhysicsMotionControlDynamic"));

            Box2.PhysicsMotionControl = PhysicsMotionControl.Kinematic;
            // Once the two selected boxes use different modes, Static is no longer shown as
            // checked.
            Assert.False(State("PhysicsMotionControlStatic").Checked);

            var link = new MechanismLink { Name = "Link" };
            station.GraphicComponents.Add(link);
            Select(link);
            // For a mechanism link, Static and Dynamic are disabled, Kinematic remains available,
            // and a new link shows None as checked.
            Assert.False(State("PhysicsMotionControlStatic").Enabled);
            Assert.False(State("PhysicsMotionControlDynamic").Enabled);
            Assert.Equal((true, true), State("PhysicsMotionControlNone"));
            Assert.True(State("PhysicsMotionControlKinematic").Enabled);
        }

        [Fact]
        public void MaterialListOffersTheSelectionsKindAndSetsIt()
        {
            Station station = Start();
            var group = new GraphicComponentGroup { Name = "Group" };
            var inner = new Part("Inner", new Vector3(0.1, 0.1, 0.1), new Vector3(0, 0, 1));
            group.GraphicComponents.Add(inner);
            station.GraphicComponents.Add(group);
            Cable cable = AddCable(new Vector3(0, 0, 1), new Vector3(1, 0, 1));
            CommandBarButtonGroup list = CommandBarButtonGroup.FromID("PhysicsMaterialList");

            Select(group);
            List<CommandGroupItem> items = list.Display();
            // A group holding a part lists only non-cable materials. Steel is checked because it
            // is the inner part's current material.
            Assert.All(items, i => Assert.False(((PhysicsMaterialLibraryItem)i.Tag).IsCableMaterial));
            Assert.Equal("Steel", items.Single(i => i.Checked).Text);
            list.Execute(items.Single(i => i.Text == "Aluminium"));
            // Executing Aluminium reaches the part nested inside the group, which ends up with
            // density 2700.
            Assert.Equal(2700, inner.GetPhysicsMaterial().Density);

            Select(cable, Box1);
            items = list.Display();
            Assert.Contains(items, i => ((PhysicsMaterialLibraryItem)i.Tag).IsCableMaterial);
            Assert.Contains(items, i => !((PhysicsMaterialLibraryItem)i.Tag).IsCableMaterial);
            // A mixed cable and part selection lists both kinds of material and checks none.
            Assert.DoesNotContain(items, i => i.Checked);
            list.Execute(items.Single(i => i.Text == "PVC cable"));
            Assert.Equal("PVC cable", PhysicsMaterialLibrary.FindMatchingMaterial(cable.GetPhysicsMaterial()).Name);
            // Choosing a cable material changes the cable only, and Box1 still matches Steel.
            Assert.Equal("Steel", PhysicsMaterialLibrary.FindMatchingMaterial(Box1.GetPhysicsMaterial()).Name);
        }
    }
}
