/*
 * An axis-based tool that creates a sliding constraint through the base panel's axis inputs and
 * validation.
 */
using RobotStudio.API.Internal;

namespace RobotStudio.UI.Physics
{
    public class AddPrismaticJointTool : AddConstraintTool
    {
        public AddPrismaticJointTool()
        {
            Caption = Resource.PrismaticConstraint;
            ConstraintType = PhysicsConstraintType.SLIDING;
        }
    }
}
