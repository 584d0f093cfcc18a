// Stand-in for the host application's physics engine and internal API: a plain engine that keeps
// the station's physics data, steps, drags freehand bodies and writes what it holds to a file.
// Only what the add-in, the example and the stand-in itself use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.API.Internal;
using RobotStudio.Services.Physics;

namespace RobotStudio.API.Internal
{
    /// <summary>
    /// The ribbon sets None, Static, Kinematic and Dynamic; the other names are the same values.
    /// </summary>
    public enum PhysicsMotionControl
    {
        None = 0,
        Static = 1,
        Kinematic = 2,
        Dynamic = 3,
        FIXED = Static,
        DYNAMIC = Dynamic,
        UserRBSetDynamic = Dynamic,
        RigidBody = Dynamic,
        Freehand = Dynamic
    }

    public enum PhysicsConstraintType
    {
        Hinge,
        Slider,
        Cylinder,
        Ball,
        d6,
        HINGE = Hinge,
        SLIDING = Slider,
        CYLINDRICAL = Cylinder,
        BALL = Ball,
        LOCKED = d6
    }

    public struct PhysicsMotorParameters
    {
        public bool Enabled { get; set; }
        public bool LockedAtZeroSpeed { get; set; }
        public double DesiredSpeed { get; set; }
        public double MinForce { get; set; }
        public double MaxForce { get; set; }
    }

    public struct PhysicsLimitParameters
    {
        public bool Enabled { get; set; }
        public double MinLimit { get; set; }
        public double MaxLimit { get; set; }
        public double MaxForce { get; set; }
    }

    public struct PhysicsSpringParameters
    {
        public bool Enabled { get; set; }
        public double Position { get; set; }
        public double Elasticity { get; set; }
        public double DampingCoefficient { get; set; }
        public double MaxForce { get; set; }
    }

    public struct PhysicsSimulationProperties
    {
        /// <summary>
        /// In seconds.
        /// </summary>
        public double TimeStep { get; set; }
        public bool Floor { get; set; }
        public double FloorHeight { get; set; }
        public double Gravity { get; set; }
    }

    /// <summary>
    /// A joint between two bodies, or between a body and the world when the second is null. The
    /// frames are relative to each body (to the world for a null one).
    /// </summary>
    public class PhysicsConstraint : ProjectObject
    {
        readonly double[] _elasticity;
        readonly PhysicsMotorParameters[] _motors = new PhysicsMotorParameters[2];
        readonly PhysicsLimitParameters[] _limits = new PhysicsLimitParameters[2];
        readonly PhysicsSpringParameters[] _springs = new PhysicsSpringParameters[2];

        /// <summary>
        /// The joint frame has its origin at the ray's origin and its z axis along the ray.
        /// </summary>
        public PhysicsConstraint(PhysicsConstraintType type, GraphicComponent first, GraphicComponent second, Ray axis)
            : this(type, first, second, Relative(first, JointFrame(axis)), Relative(second, JointFrame(axis)))
        {
        }

        public PhysicsConstraint(PhysicsConstraintType type, GraphicComponent first, GraphicComponent second, Matrix4 firstFrame, Matrix4 secondFrame)
        {
            ConstraintType = type;
            FirstComponent = first;
            SecondComponent = second;
            FirstFrame = firstFrame;
            SecondFrame = secondFrame;
            IsEnabled = true;
            int size = type == PhysicsConstraintType.Cylinder ? 4 : type == PhysicsConstraintType.Ball ? 3 : type == PhysicsConstraintType.d6 ? 6 : 5;
            _elasticity = Enumerable.Repeat(1e10, size).ToArray();
        }

        static Matrix4 JointFrame(Ray axis)
        {
            Vector3 z = axis.Direction;
            z.Normalize();
            Vector3 x = z.Normal();
            return new Matrix4(x, z.Cross(x), z, axis.Origin);
        }

        static Matrix4 Relative(GraphicComponent body, Matrix4 world)
        {
            if (body == null)
                return world;
            Matrix4 m = body.Transform.GlobalMatrix;
            m.InvertRigid();
            return m * world;
        }

        public PhysicsConstraintType ConstraintType { get; }
        public GraphicComponent FirstComponent { get; }
        public GraphicComponent SecondComponent { get; }
        public Matrix4 FirstFrame { get; }
        public Matrix4 SecondFrame { get; }
        public bool IsEnabled { get; set; }

        public double[] GetElasticity() { return (double[])_elasticity.Clone(); }
        public void SetElasticity(double[] elasticity) { elasticity.CopyTo(_elasticity, 0); }
        public PhysicsMotorParameters GetMotorParameters(int index) { return _motors[index]; }
        public void SetMotorParameters(PhysicsMotorParameters p, int index) { _motors[index] = p; }
        public PhysicsLimitParameters GetLimitParameters(int index) { return _limits[index]; }
        public void SetLimitParameters(PhysicsLimitParameters p, int index) { _limits[index] = p; }
        public PhysicsSpringParameters GetSpringParameters(int index) { return _springs[index]; }
        public void SetSpringParameters(PhysicsSpringParameters p, int index) { _springs[index] = p; }
    }

    public static class ApiServices
    {
        public static PhysicsService Physics { get; } = new PhysicsService();
    }

    public static class Globals
    {
        /// <summary>
        /// True when a and b differ by less than one unit in the given decimal place.
        /// </summary>
        public static bool AlmostEquals(double a, double b, int digits)
        {
            return Math.Abs(a - b) < Math.Pow(10, -digits);
        }
    }

    public static class CollisionDetector
    {
        /// <summary>
        /// The distance from the point to the nearest part's box, the direction towards it and
        /// the part; -1 when the station has no part.
        /// </summary>
        public static double PointDistance(Vector3 point, Station station, out Vector3 direction, out Part part)
        {
            double best = -1;
            direction = Vector3.ZeroVector;
            part = null;
            foreach (Part p in station.Descendants().OfType<Part>())
            {
                Matrix4 inverse = p.Transform.GlobalMatrix;
                inverse.InvertRigid();
                Vector3 l = inverse.MultiplyPoint(point);
                Vector3 closest = new Vector3(Clamp(l.x, p.Size.x), Clamp(l.y, p.Size.y), Clamp(l.z, p.Size.z));
                Vector3 toward = p.Transform.GlobalMatrix.MultiplyPoint(closest) - point;
                if (best == -1 || toward.Length() < best)
                {
                    best = toward.Length();
                    direction = toward;
                    part = p;
                }
            }
            return best;
        }

        static double Clamp(double v, double max)
        {
            return Math.Max(0, Math.Min(max, v));
        }
    }
}

namespace RobotStudio.Services.Physics
{
    public struct PhysicsMaterial
    {
        public double Density { get; set; }
        public double YoungsModulus { get; set; }
        public double PoissonsRatio { get; set; }
        public double Restitution { get; set; }
        public double Damping { get; set; }
        public double SurfaceRoughness { get; set; }
        public double SurfaceViscosity { get; set; }
        public double SurfaceAdhesion { get; set; }
        public double SurfaceAdhesionOverlap { get; set; }
        public double CableDamping { get; set; }
        public double CableYoungsModulus { get; set; }

        internal double[] Values()
        {
            return new[] { Density, YoungsModulus, PoissonsRatio, Restitution, Damping, SurfaceRoughness, SurfaceViscosity,
                SurfaceAdhesion, SurfaceAdhesionOverlap, CableDamping, CableYoungsModulus };
        }
    }

    public class PhysicsMaterialLibraryItem
    {
        public string Name { get; set; }
        public PhysicsMaterial Material { get; set; }
        public bool IsCableMaterial { get; set; }

        public override string ToString() { return Name; }
    }

    public static class PhysicsMaterialLibrary
    {
        static PhysicsMaterialLibraryItem Item(string name, bool cable, double density, double youngs, double poisson,
            double restitution, double roughness, double cableYoungs = 0)
        {
            return new PhysicsMaterialLibraryItem
            {
                Name = name,
                IsCableMaterial = cable,
                Material = new PhysicsMaterial
                {
                    Density = density, YoungsModulus = youngs, PoissonsRatio = poisson, Restitution = restitution,
                    Damping = 0.075, SurfaceRoughness = roughness, SurfaceViscosity = 0.01,
                    CableDamping = cable ? 0.05 : 0, CableYoungsModulus = cableYoungs
                }
            };
        }

        /// <summary>
        /// Common materials in SI units: density in kg/m3, Young's moduli in Pa.
        /// </summary>
        public static readonly List<PhysicsMaterialLibraryItem> Materials = new List<PhysicsMaterialLibraryItem>
        {
            Item("Steel", false, 7850, 200e9, 0.30, 0.5, 0.4),
            Item("Aluminium", false, 2700, 69e9, 0.33, 0.5, 0.4),
            Item("Wood", false, 600, 11e9, 0.35, 0.4, 0.5),
            Item("ABS plastic", false, 1050, 2.3e9, 0.35, 0.5, 0.35),
            Item("Rubber", false, 1100, 0.05e9, 0.49, 0.8, 0.9),
            Item("Silicone tube", true, 1150, 5e6, 0.49, 0.6, 0.8, 1e6),
            Item("Rubber hose", true, 1100, 0.05e9, 0.49, 0.7, 0.9, 5e6),
            Item("PVC cable", true, 1400, 3e9, 0.4, 0.5, 0.5, 50e6)
        };

        /// <summary>
        /// The item whose material equals every given one, to nine significant digits; null when
        /// none does or none is given.
        /// </summary>
        public static PhysicsMaterialLibraryItem FindMatchingMaterial(params PhysicsMaterial[] materials)
        {
            if (materials.Length == 0)
                return null;
            return Materials.FirstOrDefault(item => materials.All(m => item.Material.Values().Zip(m.Values(),
                (a, b) => Math.Abs(a - b) <= 1e-9 * Math.Max(Math.Abs(a), Math.Abs(b))).All(same => same)));
        }
    }

    public enum PhysicsMode
    {
        Disabled,
        Running,
        Damped
    }

    /// <summary>
    /// The physics engine, plain: it keeps what the add-in gives it and steps on request.
    /// </summary>
    public class PhysicsService
    {
        public static event EventHandler AfterTimeStep;

        public event EventHandler CollisionGeometryUpdating;
        public event EventHandler CollisionGeometryUpdated;

        readonly Dictionary<Part, Vector3> _surfaceVelocity = new Dictionary<Part, Vector3>();
        bool _statistics;
        int _steps;
        double _time;
        GraphicComponent _freehandBody;
        Vector3 _freehandPoint;

        public PhysicsMode Mode { get; set; } = PhysicsMode.Running;

        internal void OnCollisionGeometryUpdating(Part part) { CollisionGeometryUpdating?.Invoke(part, EventArgs.Empty); }
        internal void OnCollisionGeometryUpdated(Part part) { CollisionGeometryUpdated?.Invoke(part, EventArgs.Empty); }

        public IEnumerable<GraphicComponent> GetGraphicComponents(PhysicsMotionControl motionControl)
        {
            return Station.ActiveStation.Descendants().OfType<GraphicComponent>().Where(gc => gc.PhysicsMotionControl == motionControl);
        }

        public Vector3 GetSurfaceVelocity(Part part)
        {
            Vector3 v;
            return _surfaceVelocity.TryGetValue(part, out v) ? v : Vector3.ZeroVector;
        }

        public void SetSurfaceVelocity(Part part, Vector3 velocity)
        {
            _surfaceVelocity[part] = velocity;
        }

        /// <summary>
        /// False where the cable would not keep a positive length.
        /// </summary>
        public bool AdjustCableLength(Cable cable, double delta)
        {
            double length = cable.GetLength() + delta;
            if (length <= 0)
                return false;
            cable.SetLength(length);
            return true;
        }

        /// <summary>
        /// Advances the simulation by the station's time step, unless physics is disabled.
        /// </summary>
        public void Step()
        {
            if (Mode == PhysicsMode.Disabled)
                return;
            _steps++;
            _time += Station.ActiveStation.PhysicsSimulationProperties.TimeStep;
            AfterTimeStep?.Invoke(this, EventArgs.Empty);
        }

        public void EnableStatistics(bool enable)
        {
            _statistics = enable;
        }

        public string GetStatisticsText()
        {
            if (!_statistics)
                return string.Empty;
            var bodies = Station.ActiveStation.Descendants().OfType<GraphicComponent>().ToList();
            return string.Format("Mode: {0}\nSteps: {1}\nTime: {2:F3} s\nStatic bodies: {3}\nKinematic bodies: {4}\nDynamic bodies: {5}\nConstraints: {6}",
                Mode, _steps, _time, bodies.Count(b => b.PhysicsMotionControl == PhysicsMotionControl.Static),
                bodies.Count(b => b.PhysicsMotionControl == PhysicsMotionControl.Kinematic),
                bodies.Count(b => b.PhysicsMotionControl == PhysicsMotionControl.Dynamic),
                Station.ActiveStation.PhysicsConstraints.Count);
        }

        /// <summary>
        /// Starts dragging a Freehand body by the given point.
        /// </summary>
        public bool ActivateFreehand(GraphicComponent body, Vector3 position, bool useTarget)
        {
            if (body.PhysicsMotionControl != PhysicsMotionControl.Freehand)
                return false;
            _freehandBody = body;
            _freehandPoint = position;
            return true;
        }

        /// <summary>
        /// Moves the dragged body so that its grabbed point comes onto the ray, at the point of
        /// the ray nearest to it.
        /// </summary>
        public void UpdateFreehand(Ray ray)
        {
            if (_freehandBody == null)
                return;
            Vector3 target = ray.Origin + ray.Direction * ((_freehandPoint - ray.Origin).Dot(ray.Direction) / ray.Direction.SquareLength());
            Matrix4 m = _freehandBody.Transform.GlobalMatrix;
            m.Translation = m.Translation + target - _freehandPoint;
            _freehandBody.Transform.GlobalMatrix = m;
            _freehandPoint = target;
        }

        public void DeactivateFreehand(GraphicComponent body)
        {
            _freehandBody = null;
        }

        // The enums give several names to one value, so the file names them itself.
        static readonly string[] MotionControlNames = { "None", "Static", "Kinematic", "Dynamic" };
        static readonly string[] ConstraintTypeNames = { "Hinge", "Slider", "Cylinder", "Ball", "d6" };

        static string Format(Vector3 v) { return string.Format("{0} {1} {2}", v.x, v.y, v.z); }
        static string Format(Matrix4 m) { return string.Join(" ", new[] { m.x, m.y, m.z, m.t }.Select(c => Format(new Vector3(c)))); }

        /// <summary>
        /// Writes the station's bodies, constraints and cables to the file, one line each.
        /// </summary>
        public void SaveAgxFile(string fileName)
        {
            Station station = Station.ActiveStation;
            using (var w = new StreamWriter(fileName))
            {
                foreach (Part p in station.Descendants().OfType<Part>())
                {
                    PhysicsMaterial m = p.GetPhysicsMaterial();
                    w.WriteLine("body \"{0}\" motion {1} frame {2} size {3} density {4} youngs {5} restitution {6} roughness {7} surfaceVelocity {8}",
                        p.Name, MotionControlNames[(int)p.PhysicsMotionControl], Format(p.Transform.GlobalMatrix), Format(p.Size),
                        m.Density, m.YoungsModulus, m.Restitution, m.SurfaceRoughness, Format(GetSurfaceVelocity(p)));
                }
                foreach (PhysicsConstraint c in station.PhysicsConstraints)
                {
                    w.WriteLine("constraint \"{0}\" type {1} enabled {2} first \"{3}\" second \"{4}\" frame1 {5} frame2 {6}",
                        c.Name, ConstraintTypeNames[(int)c.ConstraintType], c.IsEnabled, c.FirstComponent.Name, c.SecondComponent?.Name ?? "World",
                        Format(c.FirstFrame), Format(c.SecondFrame));
                }
                foreach (Cable c in station.Descendants().OfType<Cable>())
                {
                    w.WriteLine("cable \"{0}\" radius {1} length {2} youngs {3} points {4}", c.Name, c.Radius, c.GetLength(),
                        c.GetPhysicsMaterial().CableYoungsModulus, string.Join(", ", c.InternalControlPointList.Select(p => Format(p.Position))));
                }
            }
        }
    }
}

namespace ABBInternal.StationLogic
{
    public static class NamingManager
    {
        /// <summary>
        /// The type's name with the lowest number not yet used in the station, as "Cable_1".
        /// </summary>
        public static string GetUniqueNameForType(Type type, Station station)
        {
            var used = new HashSet<string>(station.Descendants().Select(o => o.Name));
            for (int i = 1; ; i++)
            {
                string name = type.Name + "_" + i;
                if (!used.Contains(name))
                    return name;
            }
        }
    }
}

namespace ABBInternal.SpecialNodes
{
    /// <summary>
    /// A browser node whose children the add-in lists.
    /// </summary>
    public abstract class SpecialNodeBase : ProjectObject
    {
        protected SpecialNodeBase(ProjectObject owner)
        {
            Parent = owner;
        }

        public abstract bool HasNodeChildren();
        public abstract object[] GetNodeChildren();
    }

    /// <summary>
    /// What a browser filter's browserProvider class gives the host.
    /// </summary>
    public interface IBrowserProvider
    {
        SpecialNodeBase[] GetRootNodes(Station station);
    }
}
