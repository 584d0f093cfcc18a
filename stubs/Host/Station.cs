// Stand-in for the host application's station model: the station, its parts, cables and other
// objects, the selection, the log and the temporary graphics. Plain, with only what the add-in,
// the example and the stand-in itself use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.API.Internal;
using RobotStudio.Services.Physics;

namespace ABB.Robotics.RobotStudio
{
    public enum BuiltinQuantity
    {
        None,
        Length
    }

    public enum SimulationState
    {
        Stopped,
        Running
    }

    public static class Simulator
    {
        public static SimulationState State { get; set; }
    }

    public enum LogMessageSeverity
    {
        Information,
        Error
    }

    public class LogMessage
    {
        public LogMessage(string text, LogMessageSeverity severity = LogMessageSeverity.Information)
        {
            Text = text;
            Severity = severity;
        }

        public string Text { get; }
        public LogMessageSeverity Severity { get; }
    }

    /// <summary>
    /// Keeps every message, prints it, and tells the main window.
    /// </summary>
    public static class Logger
    {
        public static readonly List<LogMessage> Messages = new List<LogMessage>();
        public static event EventHandler<LogMessage> MessageAdded;

        public static void AddMessage(string text)
        {
            AddMessage(new LogMessage(text));
        }

        public static void AddMessage(LogMessage message)
        {
            Messages.Add(message);
            Console.WriteLine(message.Text);
            MessageAdded?.Invoke(null, message);
        }
    }

    public delegate void SelectionEventHandler(object sender, SelectionEventArgs e);

    public class SelectionEventArgs : EventArgs
    {
        public SelectionEventArgs(object selectionObject)
        {
            SelectionObject = selectionObject;
        }

        public object SelectionObject { get; }
    }

    /// <summary>
    /// An ordered set of objects. SelectedObjects is the application's selection; a tool gets a
    /// copy of its own.
    /// </summary>
    public class Selection : IEnumerable<object>
    {
        public static Selection SelectedObjects { get; } = new Selection();

        readonly List<object> _items = new List<object>();

        public event SelectionEventHandler ObjectAdded;
        public event SelectionEventHandler ObjectRemoved;

        public Selection(params object[] items)
        {
            _items.AddRange(items);
        }

        public int Count { get { return _items.Count; } }

        public object SingleSelectedObject { get { return _items.Count == 1 ? _items[0] : null; } }

        public void Add(object o)
        {
            if (_items.Contains(o))
                return;
            _items.Add(o);
            ObjectAdded?.Invoke(this, new SelectionEventArgs(o));
        }

        public void Remove(object o)
        {
            if (_items.Remove(o))
                ObjectRemoved?.Invoke(this, new SelectionEventArgs(o));
        }

        public void Clear()
        {
            foreach (object o in _items.ToArray())
                Remove(o);
        }

        public IEnumerator<object> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace ABB.Robotics.RobotStudio.Stations
{
    public class ProjectObject
    {
        public string Name { get; set; }
        public ProjectObject Parent { get; internal set; }

        /// <summary>
        /// Tells the station this object belongs to that its contents changed.
        /// </summary>
        protected internal void NotifyChanged()
        {
            ProjectObject root = this;
            while (root.Parent != null)
                root = root.Parent;
            (root as Station)?.OnChanged();
        }

        public override string ToString() { return Name; }
    }

    /// <summary>
    /// The objects that a station or group holds; adding one makes the owner its parent.
    /// </summary>
    public class ProjectObjectCollection<T> : Collection<T> where T : ProjectObject
    {
        readonly ProjectObject _owner;

        public ProjectObjectCollection(ProjectObject owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.Parent = _owner;
            _owner.NotifyChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
            _owner.NotifyChanged();
        }
    }

    public class Station : ProjectObject
    {
        static Station _activeStation;

        public static event EventHandler ActiveStationChanged;

        public static Station ActiveStation
        {
            get { return _activeStation; }
            set
            {
                _activeStation = value;
                ActiveStationChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when an object is added or removed, or a body's motion control changes.
        /// </summary>
        public event EventHandler Changed;

        public Station()
        {
            GraphicComponents = new ProjectObjectCollection<GraphicComponent>(this);
            PhysicsConstraints = new ProjectObjectCollection<PhysicsConstraint>(this);
            PhysicsSimulationProperties = new PhysicsSimulationProperties { TimeStep = 0.01, Floor = true, Gravity = 9.81 };
        }

        public ProjectObjectCollection<GraphicComponent> GraphicComponents { get; }
        public ProjectObjectCollection<PhysicsConstraint> PhysicsConstraints { get; }
        public TemporaryGraphicCollection TemporaryGraphics { get; } = new TemporaryGraphicCollection();

        /// <summary>
        /// A struct: reading gives a copy, assigning stores it.
        /// </summary>
        public PhysicsSimulationProperties PhysicsSimulationProperties { get; set; }

        public IEnumerable<ProjectObject> Descendants()
        {
            return GraphicComponents.SelectMany(gc => gc.Descendants(true)).Cast<ProjectObject>().Concat(PhysicsConstraints);
        }

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Transform
    {
        public Matrix4 GlobalMatrix { get; set; } = Matrix4.Identity;
    }

    public interface IGfxObject
    {
        Transform Gfx { get; }
    }

    public class Frame : ProjectObject, IGfxObject
    {
        public Transform Gfx { get; } = new Transform();
    }

    public class RsTarget : Frame { }
    public class RsWorkObject : Frame { }
    public class RsToolData : Frame { }

    public interface IMechanismLink { }

    public class GraphicComponent : ProjectObject
    {
        PhysicsMotionControl _motionControl;

        public Transform Transform { get; } = new Transform();

        /// <summary>
        /// The library the component was loaded from, or null.
        /// </summary>
        public object Library { get; set; }

        public bool IsHighlighted { get; private set; }

        public PhysicsMotionControl PhysicsMotionControl
        {
            get { return _motionControl; }
            set
            {
                _motionControl = value;
                NotifyChanged();
            }
        }

        /// <summary>
        /// This stub only records whether the component is highlighted and ignores the colour,
        /// while RobotStudio draws the highlight in the colour given.
        /// </summary>
        public void Highlight(bool on, Color color)
        {
            IsHighlighted = on;
        }

        public virtual IEnumerable<GraphicComponent> Descendants(bool includeSelf)
        {
            return includeSelf ? new[] { this } : Enumerable.Empty<GraphicComponent>();
        }

        public virtual bool TryGetNormalToSurface(Vector3 position, out Vector3 planePoint, out Vector3 normal, out Face face)
        {
            planePoint = normal = Vector3.ZeroVector;
            face = null;
            return false;
        }
    }

    public class GraphicComponentGroup : GraphicComponent
    {
        public GraphicComponentGroup()
        {
            GraphicComponents = new ProjectObjectCollection<GraphicComponent>(this);
        }

        public ProjectObjectCollection<GraphicComponent> GraphicComponents { get; }

        public override IEnumerable<GraphicComponent> Descendants(bool includeSelf)
        {
            return base.Descendants(includeSelf).Concat(GraphicComponents.SelectMany(gc => gc.Descendants(true)));
        }
    }

    /// <summary>
    /// A box, from its local origin to Size, placed by its transform.
    /// </summary>
    public class Part : GraphicComponent
    {
        PhysicsMaterial _material = PhysicsMaterialLibrary.Materials.First(m => !m.IsCableMaterial).Material;
        MeshPart _collisionGeometry;

        public Part()
        {
        }

        public Part(string name, Vector3 size, Vector3 position)
        {
            Name = name;
            Size = size;
            Transform.GlobalMatrix = new Matrix4(position);
        }

        public Vector3 Size { get; set; }

        public PhysicsMaterial GetPhysicsMaterial() { return _material; }
        public void SetPhysicsMaterial(PhysicsMaterial material) { _material = material; }

        /// <summary>
        /// The present collision geometry; with create, a missing one is built in the background
        /// at the given quality, between the physics service's Updating and Updated events.
        /// </summary>
        public Task<MeshPart> GetCollisionGeometry(bool create, int quality = 0)
        {
            if (_collisionGeometry != null || !create)
                return Task.FromResult(_collisionGeometry);
            return BuildCollisionGeometry(quality);
        }

        async Task<MeshPart> BuildCollisionGeometry(int quality)
        {
            ApiServices.Physics.OnCollisionGeometryUpdating(this);
            Vector3 size = Size;
            // Resumes on the caller's (UI) thread, so Updated is raised there, and never before the
            // call returns: Task.Yield posts the rest even when the build has finished already.
            _collisionGeometry = await Task.Run(() => MeshPart.Box(size, quality));
            await Task.Yield();
            ApiServices.Physics.OnCollisionGeometryUpdated(this);
            return _collisionGeometry;
        }

        public void RemoveCollisionGeometry()
        {
            _collisionGeometry = null;
        }

        /// <summary>
        /// Finds the box side within a millimetre of the position, and its outward normal.
        /// </summary>
        public override bool TryGetNormalToSurface(Vector3 position, out Vector3 planePoint, out Vector3 normal, out Face face)
        {
            Matrix4 inverse = Transform.GlobalMatrix;
            inverse.InvertRigid();
            Vector3 local = inverse.MultiplyPoint(position);
            foreach (Face f in MeshPart.Box(Size, 0).Bodies[0].Faces)
            {
                double distance = (local - f.Vertices[0]).Dot(f.Normal);
                if (System.Math.Abs(distance) < 0.001)
                {
                    planePoint = Transform.GlobalMatrix.MultiplyPoint(local - f.Normal * distance);
                    normal = Transform.GlobalMatrix.MultiplyPoint(f.Normal) - Transform.GlobalMatrix.Translation;
                    face = f;
                    return true;
                }
            }
            return base.TryGetNormalToSurface(position, out planePoint, out normal, out face);
        }
    }

    public class MechanismLink : Part, IMechanismLink
    {
    }

    public class CableControlPoint
    {
        public CableControlPoint(Vector3 position, Vector3 direction, GraphicComponent attachedTo)
        {
            Position = position;
            Direction = direction;
            AttachedTo = attachedTo;
        }

        public Vector3 Position { get; set; }
        public Vector3 Direction { get; set; }
        public GraphicComponent AttachedTo { get; set; }
    }

    public class Cable : GraphicComponent
    {
        PhysicsMaterial _material = PhysicsMaterialLibrary.Materials.First(m => m.IsCableMaterial).Material;
        double? _length;

        public Cable(List<CableControlPoint> controlPoints, double maxSegmentLength)
        {
            InternalControlPointList = controlPoints;
            MaxSegmentLength = maxSegmentLength;
        }

        public List<CableControlPoint> InternalControlPointList { get; }
        public double MaxSegmentLength { get; set; }
        public double Radius { get; set; }

        public PhysicsMaterial GetPhysicsMaterial() { return _material; }
        public void SetPhysicsMaterial(PhysicsMaterial material) { _material = material; }

        /// <summary>
        /// The length along the control points, until the physics engine sets another.
        /// </summary>
        public double GetLength()
        {
            return _length ?? InternalControlPointList.Zip(InternalControlPointList.Skip(1), (a, b) => (b.Position - a.Position).Length()).Sum();
        }

        internal void SetLength(double length)
        {
            _length = length;
        }
    }

    public class Material
    {
        public Material(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class Face
    {
        public List<Vector3> Vertices { get; } = new List<Vector3>();
        public Vector3 Normal { get; set; }
        public Material Material { get; set; }

        /// <summary>
        /// The faces are flat and the view draws no shading, so there is nothing to generate.
        /// </summary>
        public void GenerateNormals(double creaseAngle)
        {
        }
    }

    public class Body
    {
        public List<Face> Faces { get; } = new List<Face>();
    }

    public class MeshPart
    {
        public List<Body> Bodies { get; } = new List<Body>();
        public int Quality { get; private set; }

        /// <summary>
        /// A box mesh from the origin to size; each side is a grid of quality + 1 squares a row.
        /// </summary>
        public static MeshPart Box(Vector3 size, int quality)
        {
            var mesh = new MeshPart { Quality = quality };
            var body = new Body();
            int n = quality + 1;
            for (int axis = 0; axis < 3; axis++)
            {
                Vector3 u = Unit((axis + 1) % 3, size), v = Unit((axis + 2) % 3, size), w = Unit(axis, size);
                foreach (bool far in new[] { false, true })
                {
                    var face = new Face { Normal = Unit(axis, new Vector3(1, 1, 1)) * (far ? 1 : -1) };
                    for (int i = 0; i <= n; i++)
                        for (int j = 0; j <= n; j++)
                            face.Vertices.Add((far ? w : Vector3.ZeroVector) + u * ((double)i / n) + v * ((double)j / n));
                    body.Faces.Add(face);
                }
            }
            mesh.Bodies.Add(body);
            return mesh;
        }

        static Vector3 Unit(int axis, Vector3 size)
        {
            return new Vector3(axis == 0 ? size.x : 0, axis == 1 ? size.y : 0, axis == 2 ? size.z : 0);
        }

        public MeshPart Clone()
        {
            var clone = new MeshPart { Quality = Quality };
            foreach (Body b in Bodies)
            {
                var body = new Body();
                foreach (Face f in b.Faces)
                {
                    var face = new Face { Normal = f.Normal, Material = f.Material };
                    face.Vertices.AddRange(f.Vertices);
                    body.Faces.Add(face);
                }
                clone.Bodies.Add(body);
            }
            return clone;
        }
    }

    /// <summary>
    /// A graphic drawn in the view and not saved. Points are local to Matrix.
    /// </summary>
    public class TemporaryGraphic
    {
        internal TemporaryGraphicCollection Owner;

        public string Kind;
        public Vector3[] Points;
        public double Radius;
        public Color Color;
        public string Text;
        public Matrix4 Matrix = Matrix4.Identity;
        public bool Pickable;
        public bool Topmost;
        public MeshPart Mesh;
        public GraphicComponent AttachedTo;

        /// <summary>
        /// The graphic follows the component.
        /// </summary>
        public void Attach(GraphicComponent component)
        {
            AttachedTo = component;
        }

        public void Delete()
        {
            Owner.Remove(this);
        }
    }

    public class TemporaryGraphicCollection : IEnumerable<TemporaryGraphic>
    {
        readonly List<TemporaryGraphic> _items = new List<TemporaryGraphic>();

        TemporaryGraphic Add(TemporaryGraphic g)
        {
            g.Owner = this;
            _items.Add(g);
            return g;
        }

        internal void Remove(TemporaryGraphic g)
        {
            _items.Remove(g);
        }

        public TemporaryGraphic DrawLine(Vector3 start, Vector3 end, double width, Color color)
        {
            return Add(new TemporaryGraphic { Kind = "Line", Points = new[] { start, end }, Radius = width, Color = color });
        }

        /// <summary>
        /// The arrowSize argument is ignored in this stub, which keeps only the two points, the
        /// width and the colour, while RobotStudio draws the arrowhead at the size given.
        /// </summary>
        public TemporaryGraphic DrawArrow(Vector3 start, Vector3 end, double width, double arrowSize, Color color)
        {
            return Add(new TemporaryGraphic { Kind = "Arrow", Points = new[] { start, end }, Radius = width, Color = color });
        }

        /// <summary>
        /// A cylinder along the matrix's z axis, from its origin.
        /// </summary>
        public TemporaryGraphic DrawCylinder(Matrix4 matrix, double radius, double length, Color color)
        {
            return Add(new TemporaryGraphic { Kind = "Cylinder", Points = new[] { Vector3.ZeroVector, new Vector3(0, 0, length) }, Matrix = matrix, Radius = radius, Color = color });
        }

        public TemporaryGraphic DrawSphere(Vector3 center, double radius, Color color)
        {
            return Add(new TemporaryGraphic { Kind = "Sphere", Points = new[] { Vector3.ZeroVector }, Matrix = new Matrix4(center), Radius = radius, Color = color });
        }

        public TemporaryGraphic DrawText(Vector3 position, string text)
        {
            return Add(new TemporaryGraphic { Kind = "Text", Points = new[] { Vector3.ZeroVector }, Matrix = new Matrix4(position), Text = text, Color = Color.Black });
        }

        public TemporaryGraphic DrawMesh(Matrix4 matrix, MeshPart mesh)
        {
            return Add(new TemporaryGraphic { Kind = "Mesh", Points = new Vector3[0], Matrix = matrix, Mesh = mesh });
        }

        public IEnumerator<TemporaryGraphic> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
