using ABB.Robotics.RobotStudio;
using RobotStudio.API.Internal;
using Xunit;

namespace Tests
{
    public class MotionControlTests
    {
        [Fact]
        public void DynamicCommandSetsTheSelectedPartsMotionControl()
        {
            AddIn.Start();
            AddIn.Select(AddIn.Box1);

            AddIn.Run("PhysicsMotionControlDynamic");

            Assert.Equal(PhysicsMotionControl.Dynamic, AddIn.Box1.PhysicsMotionControl);
            Assert.Equal(PhysicsMotionControl.None, AddIn.Box2.PhysicsMotionControl);
            Assert.Contains(Logger.Messages, m => m.Text == "Add-in loaded: Physics");
        }
    }
}
