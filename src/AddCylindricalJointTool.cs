/*
 * An axis-based tool that creates a cylindrical constraint and uses the base panel, preview and
 * validation unchanged.
 */
using RobotStudio.API.Internal;

namespace RobotStudio.UI.Physics
{
    public class AddCylindricalJointTool : AddConstraintTool
    {
        public AddCylindricalJointTool()
        {
            Caption = Resource.CylindricalConstraint;
            ConstraintType = PhysicsConstraintType.CYLINDRICAL;
        }

    }
}
