using ABB.Robotics.RobotStudio.Stations;
using ABBInternal.SpecialNodes;
using RobotStudio.API.Internal;

namespace RobotStudio.UI.Physics
{
    /// <summary>
    /// Gives the "Physics" browser that Resource.FilterXml names its root nodes: the bodies of each
    /// motion control that the ribbon can give a body, and the constraints.
    /// </summary>
    public class BrowserProvider : IBrowserProvider
    {
        public SpecialNodeBase[] GetRootNodes(Station station)
        {
            return new SpecialNodeBase[]
            {
                new PhysicsTreeNodeRigidBodies(station, PhysicsMotionControl.Static, "Static Bodies"),
                new PhysicsTreeNodeRigidBodies(station, PhysicsMotionControl.Kinematic, "Kinematic Bodies"),
                new PhysicsTreeNodeRigidBodies(station, PhysicsMotionControl.Dynamic, "Dynamic Bodies"),
                new PhysicsTreeNodeConstraints(station, "Constraints")
            };
        }
    }
}
