/*
 * An axis-based tool that creates a hinge constraint from the base panel's position and direction
 * inputs.
 */
using RobotStudio.API.Internal;

namespace RobotStudio.UI.Physics
{
    public class AddRotationalJointTool : AddConstraintTool
    {
        public AddRotationalJointTool()
        {
            Caption = Resource.RotationalConstraint;
            ConstraintType = PhysicsConstraintType.HINGE;
        }
    }
}
