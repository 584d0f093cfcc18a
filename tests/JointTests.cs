/*
 * Drives the joint tools and the constraint commands. A test sets the parts' motion controls, runs
 * a command to open a tool, fills the part selectors and the axis through Parts and Axis, and
 * clicks Create. It then checks the constraints added to the station, their frames, their names
 * and the selection. The last two tests build constraints directly, then check the highlighting
 * that selection gives and the property grid, which Edit fills the way a grid edit would.
 */
using System.Linq;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.Stations.Forms;
using RobotStudio.API.Internal;
using RobotStudio.UI.Physics;
using Xunit;
using static Tests.AddIn;

namespace Tests
{
    public class JointTests
    {
        /// <summary>
        /// Sets both part selectors of the open tool. The first selector refuses a Static part and
        /// stays null.
        /// </summary>
        static void Parts(object first, object second)
        {
            Find<ObjectSelectionControl>("selControlPart1").SelectedObject = first;
            Find<ObjectSelectionControl>("selControlPart2").SelectedObject = second;
        }

        /// <summary>
        /// Both values go to the open tool's controls, and a zero direction disables Create.
        /// </summary>
        static void Axis(Vector3 position, Vector3 direction)
        {
            Find<PositionControl>("axisPosition").Value = position;
            Find<DirectionControl>("axisDirection").Value = direction;
        }

        /// <summary>
        /// Checks that the two vectors are less than 1e-9 apart instead of exactly equal, and shows
        /// both in the failure message.
        /// </summary>
        static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).Length() < 1e-9, expected + " != " + actual);
        }

        [Fact]
        public void RotationalJointToolCreatesAHingeFromTheAxis()
        {
            Station station = Start();
            Box1.PhysicsMotionControl = PhysicsMotionControl.Dynamic;
            Box2.PhysicsMotionControl = PhysicsMotionControl.Kinematic;
            Run("PhysicsCreateRotationalJoint");
            // Box1 is Dynamic and Box2 Kinematic. Setting the axis draws two arrows. Each Create
            // adds a hinge and leaves the tool open, so two clicks give PhysicsConstraint_1 and
            // _2, with the newest selected.
            Assert.IsType<AddRotationalJointTool>(Host.Tool);

            Parts(Box1, Box2);
            Axis(new Vector3(0, 0, 0.8), new Vector3(0, 0, 2));
            Assert.Equal(2, station.TemporaryGraphics.Count(g => g.Kind == "Arrow"));
            Click(Host.CreateButton);
            Click(Host.CreateButton);

            PhysicsConstraint c = station.PhysicsConstraints[0];
            Assert.Equal(PhysicsConstraintType.Hinge, c.ConstraintType);
            Assert.Equal(new[] { "PhysicsConstraint_1", "PhysicsConstraint_2" }, station.PhysicsConstraints.Select(p => p.Name));
            Assert.Same(Box1, c.FirstComponent);
            Assert.Same(Box2, c.SecondComponent);
            // The axis point (0,0,0.8) minus Box1's origin (-0.4,-0.1,0.7) gives (0.4,0.1,0.1) in
            // Box1's frame. The direction (0,0,2) becomes a unit Z axis (0,0,1).
            AssertNear(new Vector3(0.4, 0.1, 0.1), c.FirstFrame.Translation);
            AssertNear(new Vector3(0, 0, 1), c.FirstFrame.GetAxisVector(ABB.Robotics.Math.Axis.Z));
            Assert.Same(station.PhysicsConstraints[1], Selection.SelectedObjects.SingleSelectedObject);

            // Closing the tool removes its arrows.
            Click(Host.CloseButton);
            Assert.DoesNotContain(station.TemporaryGraphics, g => g.Kind == "Arrow");
        }

        [Fact]
        public void JointToolsRefuseFixedPartsAndNeedADynamicPartAndADirection()
        {
            Station station = Start();
            Table.PhysicsMotionControl = PhysicsMotionControl.Static;
            Box2.PhysicsMotionControl = PhysicsMotionControl.Kinematic;
            Run("PhysicsCreatePrismaticJoint");
            Axis(new Vector3(0, 0, 1), new Vector3(1, 0, 0));

            // Table is Static, so it is refused. Box1 leaves Create disabled until it is made
            // Dynamic, and a zero direction disables Create again.
            Parts(Table, Box2);
            Assert.Null(Find<ObjectSelectionControl>("selControlPart1").SelectedObject);
            Assert.False(Enabled(Host.CreateButton));
            Parts(Box1, Box2);
            Assert.False(Enabled(Host.CreateButton));
            Box1.PhysicsMotionControl = PhysicsMotionControl.Dynamic;
            Assert.True(Enabled(Host.CreateButton));
            Axis(new Vector3(0, 0, 1), Vector3.ZeroVector);
            Assert.False(Enabled(Host.CreateButton));

            Axis(new Vector3(0, 0, 1), new Vector3(1, 0, 0));
            // The second selector's list offers a world part, a Part with no parent. Choosing it
            // yields a Slider whose second component is null.
            var world = Find<ObjectSelectionControl>("selControlPart2").DropDownItems.OfType<Part>().Single(p => p.Parent == null);
            Parts(Box1, world);
            Click(Host.CreateButton);
            PhysicsConstraint c = station.PhysicsConstraints.Single();
            Assert.Equal(PhysicsConstraintType.Slider, c.ConstraintType);
            Assert.Null(c.SecondComponent);
            Assert.Same(c, Selection.SelectedObjects.SingleSelectedObject);
        }

        [Fact]
        public void BallAndLockJointsTakeThePickedPointInEachPartsFrame()
        {
            Station station = Start();
            Box1.PhysicsMotionControl = PhysicsMotionControl.Dynamic;
            // Each tool is opened in turn with the same point, and the lock tool's constraint has
            // type d6.
            foreach (string id in new[] { "PhysicsCreateBallJoint", "PhysicsCreateLockJoint" })
            {
                Run(id);
                Parts(Box1, Box2);
                Find<PositionControl>("axisPosition").Value = new Vector3(0, 0, 0.8);
                Click(Host.CreateButton);
            }

            Assert.Equal(new[] { PhysicsConstraintType.Ball, PhysicsConstraintType.d6 }, station.PhysicsConstraints.Select(c => c.ConstraintType).ToArray());
            foreach (PhysicsConstraint c in station.PhysicsConstraints)
            {
                // The point (0,0,0.8) lies at (0.4,0.1,0.1) from Box1's origin (-0.4,-0.1,0.7). It
                // lies at (-0.1,0.1,0.1) from Box2's origin (0.1,-0.1,0.7).
                AssertNear(new Vector3(0.4, 0.1, 0.1), c.FirstFrame.Translation);
                AssertNear(new Vector3(-0.1, 0.1, 0.1), c.SecondFrame.Translation);
            }
        }

        [Fact]
        public void SelectedConstraintsHighlightTheirPartsUntilTheLastIsDeselected()
        {
            Station station = Start();
            var ray = new Ray(new Vector3(0, 0, 1), new Vector3(0, 0, 1));
            // These constraints are never added to the station; selecting them alone highlights
            // their parts and draws one Line per constraint.
            var c1 = new PhysicsConstraint(PhysicsConstraintType.Hinge, Box1, Box2, ray);
            var c2 = new PhysicsConstraint(PhysicsConstraintType.Hinge, Box2, Table, ray);

            Select(c1, c2);
            Assert.True(Box1.IsHighlighted && Box2.IsHighlighted && Table.IsHighlighted);
            Assert.Equal(2, station.TemporaryGraphics.Count(g => g.Kind == "Line"));

            // Removing c1 clears Box1's highlight, but Box2 stays highlighted because c2 still
            // uses it. Removing c2 clears the rest and the lines.
            Selection.SelectedObjects.Remove(c1);
            Assert.False(Box1.IsHighlighted);
            Assert.True(Box2.IsHighlighted);
            Selection.SelectedObjects.Remove(c2);
            Assert.False(Box2.IsHighlighted || Table.IsHighlighted);
            Assert.Empty(station.TemporaryGraphics);
        }

        [Fact]
        public void ConstraintPropertiesShowAndApplyAHingesAndACylindersValues()
        {
            Station station = Start();
            var hinge = new PhysicsConstraint(PhysicsConstraintType.Hinge, Box1, Box2, new Ray(new Vector3(0, 0, 1), new Vector3(0, 0, 1))) { Name = "Hinge" };
            station.PhysicsConstraints.Add(hinge);
            Select(hinge);
            Run("PhysicsConstraintProperties");

            // The grid shows a hinge's values, with ElasticityTransZ 1e10 and ElasticityRotZ null.
            // Apply stays disabled until something is edited.
            Assert.Equal("Hinge", Value("Name"));
            Assert.Equal(true, Value("Enabled"));
            Assert.Equal(1e10, Value("ElasticityTransZ"));
            Assert.Null(Value("ElasticityRotZ"));
            Assert.False(Enabled(Host.ApplyButton));

            // Apply writes every edited value to the hinge, the motor, limit and spring keys going
            // to index 0, and disables Apply again.
            Edit("Name", "Door");
            Edit("Enabled", false);
            Edit("MotorSpeed", 1.5);
            Edit("LimitsMaxLimit", 2.0);
            Edit("SpringEnabled", true);
            Click(Host.ApplyButton);

            Assert.Equal("Door", hinge.Name);
            Assert.False(hinge.IsEnabled);
            Assert.Equal(1.5, hinge.GetMotorParameters(0).DesiredSpeed);
            Assert.Equal(2.0, hinge.GetLimitParameters(0).MaxLimit);
            Assert.True(hinge.GetSpringParameters(0).Enabled);
            Assert.False(Enabled(Host.ApplyButton));

            var cylinder = new PhysicsConstraint(PhysicsConstraintType.Cylinder, Box1, Box2, new Ray(new Vector3(0, 0, 1), new Vector3(0, 0, 1)));
            station.PhysicsConstraints.Add(cylinder);
            Select(cylinder);
            Run("PhysicsConstraintProperties");
            // For a cylinder the motor keys carry Angular and Linear prefixes, which go to motor
            // index 0 and index 1. ElasticityRotY 7 becomes the fourth of four elasticity values,
            // and the others stay 1e10.
            Edit("Angular MotorSpeed", 0.5);
            Edit("Linear MotorSpeed", 0.2);
            Edit("ElasticityRotY", 7.0);
            Click(Host.ApplyButton);

            Assert.Equal(0.5, cylinder.GetMotorParameters(0).DesiredSpeed);
            Assert.Equal(0.2, cylinder.GetMotorParameters(1).DesiredSpeed);
            Assert.Equal(new[] { 1e10, 1e10, 1e10, 7.0 }, cylinder.GetElasticity());
        }
    }
}
