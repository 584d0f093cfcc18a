/*
 * A browser tree node whose children are the graphic components that the physics service returns
 * for the motion-control mode given at construction. They are fetched again on every call, so one
 * class can back a separate node for each mode.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABBInternal.SpecialNodes;
using RobotStudio.API.Internal;

namespace RobotStudio.UI.Physics
{
    public class PhysicsTreeNodeRigidBodies : SpecialNodeBase
    {
        private Station _stn;
        private PhysicsMotionControl _motc;

        public PhysicsTreeNodeRigidBodies(Station stn, PhysicsMotionControl motc, string name)
            : base(stn)
        {
            _stn = stn;
            _motc = motc;
            this.Name = name;
        }

        public override bool HasNodeChildren()
        {
            // Builds the whole list only to test whether it is empty.
            return GetNodeChildren().Any();
        }

        public override Object[] GetNodeChildren()
        {
            return ApiServices.Physics.GetGraphicComponents(_motc).ToArray();
        }
    }
}
