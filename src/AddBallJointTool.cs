/*
 * Two tools that anchor a constraint at a single point instead of an axis. Each hides the
 * direction input and relabels the position input. Each then turns the chosen world position into
 * a pose in each part's own frame before building the constraint. The two tools differ only in the
 * constraint type they set.
 */
using ABB.Robotics.Math;
using RobotStudio.API.Internal;
using ABB.Robotics.RobotStudio.Stations;

namespace RobotStudio.UI.Physics
{
    public class AddBallJointTool : AddConstraintTool
    {
        public AddBallJointTool()
        {
            Caption = Resource.BallConstraint;
            ConstraintType = PhysicsConstraintType.BALL;

            axisDirection.Visible = false;
            axisPosition.LabelText = Resource.JointPosition;
        }

        protected override PhysicsConstraint CreateConstraint(GraphicComponent part1, GraphicComponent part2)
        {
            // The world-space joint pose is built from the position alone, so it carries no
            // rotation.
            Matrix4 m = new Matrix4(axisPosition.Value);
            
            Matrix4 m1 = part1.Transform.GlobalMatrix;
            // Inverting part1's rigid global pose and multiplying by the world joint pose gives
            // the joint pose relative to part1. For example, part1 at world x=1 and a joint at x=3
            // gives a local offset of x=2.
            m1.InvertRigid();
            m1 *= m;

            Matrix4 m2 = m;
            // When the world is chosen as the second part, part2 is null, so the second pose stays
            // in world coordinates.
            if (part2 != null)
            {
                m2 = part2.Transform.GlobalMatrix;
                m2.InvertRigid();
                m2 *= m;
            }

            return new PhysicsConstraint(ConstraintType, part1, part2, m1, m2);
        }
    }

    public class AddLockJointTool : AddConstraintTool
    {
        public AddLockJointTool()
        {
            Caption = Resource.LockConstraint;
            ConstraintType = PhysicsConstraintType.LOCKED;

            axisDirection.Visible = false;
            axisPosition.LabelText = Resource.JointPosition;
        }

        /// <summary>
        /// This uses the same local-frame computation as the ball tool; only the constraint type
        /// passed on differs.
        /// </summary>
        protected override PhysicsConstraint CreateConstraint(GraphicComponent part1, GraphicComponent part2)
        {
            Matrix4 m = new Matrix4(axisPosition.Value);

            Matrix4 m1 = part1.Transform.GlobalMatrix;
            m1.InvertRigid();
            m1 *= m;

            Matrix4 m2 = m;
            if (part2 != null)
            {
                m2 = part2.Transform.GlobalMatrix;
                m2.InvertRigid();
                m2 *= m;
            }

            return new PhysicsConstraint(ConstraintType, part1, part2, m1, m2);
        }
    }
}
