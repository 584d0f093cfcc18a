/*
 * A browser tree node whose children are the station's physics constraints, read from the station
 * on every call so the tree follows additions and removals.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using ABBInternal.SpecialNodes;
using RobotStudio.API.Internal;

namespace RobotStudio.UI.Physics
{
    public class PhysicsTreeNodeConstraints : SpecialNodeBase
    {
        private Station _stn;

        public PhysicsTreeNodeConstraints(Station stn, string name)
            : base(stn)
        {
            _stn = stn;
            this.Name = name;
        }

        public override bool HasNodeChildren()
        {
            // Checks for any constraint without building the array.
            return _stn.PhysicsConstraints.Any();
        }

        public override Object[] GetNodeChildren()
        {
            return _stn.PhysicsConstraints.ToArray();
        }
    }
}
