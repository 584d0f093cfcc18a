// Stand-in for the host application's forms controls, tool host and graphics view. The view is a
// plain top-down drawing, not the host's renderer. Only what the add-in, the example and the
// stand-in itself use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.Stations.Forms;
using ABBInternal.SpecialNodes;

namespace ABB.Robotics.RobotStudio.Stations.Forms
{
    /// <summary>
    /// A tool shown in a tool host, which gives it its selection and its Create, Apply, Clear and
    /// Close buttons.
    /// </summary>
    public class ToolControlBase : UserControl
    {
        bool _applyEnabled = true;

        public string Caption { get; set; }
        public bool ShowCreateButton { get; set; }
        public bool ShowApplyButton { get; set; }
        public bool ShowClearButton { get; set; }
        public bool ShowCloseButton { get; set; }
        public bool NeedsSelection { get; set; }
        public bool SupportsSelectionChange { get; set; }
        public bool StickySelection { get; set; }
        public bool AdjustableHeight { get; set; }

        /// <summary>
        /// The tool's own copy of the selection.
        /// </summary>
        public Selection Selection { get; internal set; } = new Selection();

        internal ABBInternal.GUISupport.ToolHost Host { get; set; }

        public event EventHandler Apply;
        public event EventHandler Clear;
        public event EventHandler SelectionChanged;
        public event EventHandler Deactivate;

        protected virtual bool ValidateToolControl()
        {
            return true;
        }

        protected void EnableApplyButton(bool enable)
        {
            _applyEnabled = enable;
            Host?.UpdateButtons();
        }

        protected void CloseTool()
        {
            Host?.CloseTool();
        }

        internal bool CanApply { get { return _applyEnabled && ValidateToolControl(); } }
        internal void RaiseApply() { Apply?.Invoke(this, EventArgs.Empty); }
        internal void RaiseClear() { Clear?.Invoke(this, EventArgs.Empty); }
        internal void RaiseSelectionChanged() { SelectionChanged?.Invoke(this, EventArgs.Empty); }
        internal void RaiseDeactivate() { Deactivate?.Invoke(this, EventArgs.Empty); }
    }

    public class ObjectSelectionControlChangingEventArgs : CancelEventArgs
    {
        public ObjectSelectionControlChangingEventArgs(object changingObject)
        {
            ChangingObject = changingObject;
        }

        public object ChangingObject { get; }
    }

    /// <summary>
    /// Picks one object of the valid types from its drop-down values and the objects in its scopes.
    /// </summary>
    public class ObjectSelectionControl : UserControl
    {
        readonly Label _label = new Label { Dock = DockStyle.Top, Height = 15 };
        readonly ComboBox _combo = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        readonly List<Type> _validTypes = new List<Type>();
        readonly List<object> _values = new List<object>();
        readonly List<Station> _scopes = new List<Station>();
        object _selectedObject;

        public ObjectSelectionControl()
        {
            Controls.Add(_combo);
            Controls.Add(_label);
            _combo.DropDown += (s, e) => ShowItems();
            _combo.SelectionChangeCommitted += (s, e) => SelectedObject = _combo.SelectedItem;
        }

        public event EventHandler<ObjectSelectionControlChangingEventArgs> SelectedObjectChanging;
        public event EventHandler SelectedObjectChanged;

        public bool AutoSelectNextControl { get; set; }
        public object Filter { get; set; }
        public string InitialText { get; set; }
        public bool ReadOnly { get; set; }
        public string LabelText { get { return _label.Text; } set { _label.Text = value; } }

        public void AddValidType(Type type) { _validTypes.Add(type); }
        public void AddDropDownValue(object value) { _values.Add(value); }
        public void AddDropDownScope(Station scope) { _scopes.Add(scope); }

        public IEnumerable<object> DropDownItems
        {
            get { return _values.Concat(_scopes.SelectMany(s => s.Descendants())).Where(o => _validTypes.Any(t => t.IsInstanceOfType(o))); }
        }

        /// <summary>
        /// A new object is taken unless a SelectedObjectChanging handler cancels it.
        /// </summary>
        public object SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                if (!Equals(value, _selectedObject))
                {
                    var args = new ObjectSelectionControlChangingEventArgs(value);
                    SelectedObjectChanging?.Invoke(this, args);
                    if (!args.Cancel)
                    {
                        _selectedObject = value;
                        SelectedObjectChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
                ShowItems();
            }
        }

        void ShowItems()
        {
            _combo.Items.Clear();
            _combo.Items.AddRange(DropDownItems.ToArray());
            if (_selectedObject != null && !_combo.Items.Contains(_selectedObject))
                _combo.Items.Add(_selectedObject);
            _combo.SelectedItem = _selectedObject;
        }
    }

    /// <summary>
    /// A label and three number boxes that edit a vector.
    /// </summary>
    public class VectorControl : UserControl
    {
        readonly Label _label = new Label { Dock = DockStyle.Top, Height = 15 };
        readonly TextBox[] _boxes = { new TextBox(), new TextBox(), new TextBox() };
        Vector3 _value;
        bool _showing;

        public VectorControl()
        {
            var row = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 24 };
            foreach (TextBox box in _boxes)
            {
                box.Width = 60;
                box.TextChanged += Box_TextChanged;
                row.Controls.Add(box);
            }
            Controls.Add(row);
            Controls.Add(_label);
            ShowValue();
        }

        public event EventHandler ValueChanged;

        public string LabelText { get { return _label.Text; } set { _label.Text = value; } }
        public bool ReadOnly { get; set; }

        public Vector3 Value
        {
            get { return _value; }
            set
            {
                if (value == _value)
                    return;
                _value = value;
                ShowValue();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        void ShowValue()
        {
            _showing = true;
            _boxes[0].Text = _value.x.ToString(CultureInfo.InvariantCulture);
            _boxes[1].Text = _value.y.ToString(CultureInfo.InvariantCulture);
            _boxes[2].Text = _value.z.ToString(CultureInfo.InvariantCulture);
            _showing = false;
        }

        void Box_TextChanged(object sender, EventArgs e)
        {
            double[] v = new double[3];
            if (_showing || !_boxes.Select((b, i) => double.TryParse(b.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])).All(ok => ok))
                return;
            _value = new Vector3(v[0], v[1], v[2]);
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DirectionControl : VectorControl
    {
    }

    public class PositionControl : VectorControl
    {
        public object ErrorProviderControl { get; set; }
        public string ExpressionErrorString { get; set; }
        public string MaxValueErrorString { get; set; }
        public string MinValueErrorString { get; set; }
        public BuiltinQuantity LabelQuantity { get; set; }
        public int NumTextBoxes { get; set; }
        public object RefCoordSys { get; set; }
        public bool ShowLabel { get; set; }
        public bool VerticalLayout { get; set; }
    }

    /// <summary>
    /// A label and a number box; a typed value outside the range is not taken.
    /// </summary>
    public class NumericTextBox : UserControl
    {
        readonly Label _label = new Label { Dock = DockStyle.Top, Height = 15 };
        readonly TextBox _box = new TextBox { Dock = DockStyle.Top };
        double _value;
        bool _showing;

        public NumericTextBox()
        {
            Controls.Add(_box);
            Controls.Add(_label);
            ShowValue();
            _box.TextChanged += (s, e) =>
            {
                double v;
                if (!_showing && double.TryParse(_box.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out v) && v >= MinValue && v <= MaxValue)
                {
                    UserEdited = true;
                    _value = v;
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        public event EventHandler ValueChanged;

        public string LabelText { get { return _label.Text; } set { _label.Text = value; } }
        public double MinValue { get; set; } = double.MinValue;
        public double MaxValue { get; set; } = double.MaxValue;
        public double StepSize { get; set; }
        public BuiltinQuantity Quantity { get; set; }
        public bool UserEdited { get; set; }
        public bool ReadOnly { get; set; }
        public bool ShowLabel { get; set; }
        public object ErrorProviderControl { get; set; }
        public string ExpressionErrorString { get; set; }
        public string MaxValueErrorString { get; set; }
        public string MinValueErrorString { get; set; }

        public double Value
        {
            get { return _value; }
            set
            {
                if (value == _value)
                    return;
                _value = value;
                ShowValue();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        void ShowValue()
        {
            _showing = true;
            _box.Text = _value.ToString(CultureInfo.InvariantCulture);
            _showing = false;
        }
    }

    /// <summary>
    /// Asks for a file name in a small dialog of the stand-in's own.
    /// </summary>
    public class ShellSaveFileDialog
    {
        public string DefaultExt { get; set; }
        public string FileName { get; set; }
        public string Filter { get; private set; }

        public void SetFilter(string filter)
        {
            Filter = filter;
        }

        public DialogResult ShowDialog()
        {
            var box = new TextBox { Dock = DockStyle.Top, Text = FileName };
            DialogResult result = ModalDialog.Show("Save As", box);
            if (result == DialogResult.OK)
                FileName = Path.HasExtension(box.Text) ? box.Text : box.Text + "." + DefaultExt;
            return result;
        }
    }

    [Flags]
    public enum SelectionModes
    {
        None = 0,
        Objects = 1,
        Graphics = 2,
        Positions = 4
    }

    public enum FreehandMode
    {
        None,
        MoveXYZ
    }

    public interface IFreehandObject
    {
        bool BeforeManipulation(FreehandMode mode, Axis axis);
        void AfterManipulation();
        Matrix4 GetTransform();
        bool SetTransform(Matrix4 transform);
    }

    public class GraphicPickEventArgs : EventArgs
    {
        public GraphicPickEventArgs(ProjectObject pickedObject, Vector3 pickedPosition, TemporaryGraphic pickedTemporaryGraphic)
        {
            PickedObject = pickedObject;
            PickedPosition = pickedPosition;
            PickedTemporaryGraphic = pickedTemporaryGraphic;
        }

        public ProjectObject PickedObject { get; }
        public Vector3 PickedPosition { get; }
        public TemporaryGraphic PickedTemporaryGraphic { get; }
    }

    public delegate void GraphicPickEventHandler(object sender, GraphicPickEventArgs e);

    public class GraphicPicker
    {
        public static event GraphicPickEventHandler GraphicPick;

        public SelectionModes SelectionMode { get; set; } = SelectionModes.Objects;
        public FreehandMode FreehandMode { get; set; }
        public IFreehandObject FreehandObject { get; set; }

        /// <summary>
        /// Raises a pick of an object (or null for empty space) at a position, or of a temporary
        /// graphic.
        /// </summary>
        public void Pick(ProjectObject pickedObject, Vector3 position, TemporaryGraphic graphic)
        {
            GraphicPick?.Invoke(this, new GraphicPickEventArgs(pickedObject, position, graphic));
        }

        /// <summary>
        /// Moves the freehand object by the offset, as a drag of its handle does.
        /// </summary>
        public bool Drag(Vector3 offset)
        {
            IFreehandObject f = FreehandObject;
            if (f == null || !f.BeforeManipulation(FreehandMode, Axis.X))
                return false;
            Matrix4 m = f.GetTransform();
            m.Translation = m.Translation + offset;
            bool moved = f.SetTransform(m);
            f.AfterManipulation();
            return moved;
        }
    }

    public class PickRay
    {
        public PickRay(Ray ray)
        {
            Ray = ray;
        }

        public Ray Ray { get; }
    }

    public class View
    {
        readonly GraphicControl _control;

        internal View(GraphicControl control)
        {
            _control = control;
        }

        /// <summary>
        /// The view looks straight down: the ray starts above the point under the cursor.
        /// </summary>
        public PickRay PickRayFromScreenPos(int x, int y, double size)
        {
            return new PickRay(new Ray(new Vector3(_control.ToWorldX(x), _control.ToWorldY(y), 10), new Vector3(0, 0, -1)));
        }
    }

    /// <summary>
    /// The graphics view: the station seen from above, parts as outlines, temporary graphics as
    /// lines, circles and face outlines. A click raises a pick; a drag moves the freehand object.
    /// </summary>
    public class GraphicControl : Control
    {
        const double PixelsPerMetre = 200;
        Point _dragFrom;

        public GraphicControl()
        {
            ActiveGraphicControl = this;
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        public static GraphicControl ActiveGraphicControl { get; private set; }

        public GraphicPicker Picker { get; } = new GraphicPicker();

        public View GetView() { return new View(this); }

        internal double ToWorldX(int x) { return (x - Width / 2) / PixelsPerMetre; }
        internal double ToWorldY(int y) { return (Height / 2 - y) / PixelsPerMetre; }
        PointF ToScreen(Vector3 v) { return new PointF((float)(Width / 2 + v.x * PixelsPerMetre), (float)(Height / 2 - v.y * PixelsPerMetre)); }

        static Vector3 World(TemporaryGraphic g, Vector3 point)
        {
            Matrix4 m = g.AttachedTo == null ? g.Matrix : g.AttachedTo.Transform.GlobalMatrix * g.Matrix;
            return m.MultiplyPoint(point);
        }

        /// <summary>
        /// The convex outline of the points, in order around it; a face seen edge-on gives a line.
        /// </summary>
        static PointF[] Outline(IEnumerable<PointF> points)
        {
            List<PointF> sorted = points.Distinct().OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            var outline = new List<PointF>();
            foreach (List<PointF> pass in new[] { sorted, Enumerable.Reverse(sorted).ToList() })
            {
                int start = outline.Count;
                foreach (PointF p in pass)
                {
                    while (outline.Count >= start + 2 && Cross(outline[outline.Count - 2], outline[outline.Count - 1], p) <= 0)
                        outline.RemoveAt(outline.Count - 1);
                    outline.Add(p);
                }
                outline.RemoveAt(outline.Count - 1);
            }
            return outline.ToArray();
        }

        static float Cross(PointF o, PointF a, PointF b)
        {
            return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Station station = Station.ActiveStation;
            if (station == null)
                return;
            foreach (Part p in station.Descendants().OfType<Part>())
            {
                Matrix4 m = p.Transform.GlobalMatrix;
                Vector3 s = p.Size;
                e.Graphics.DrawPolygon(p.IsHighlighted ? Pens.Orange : Pens.Gray, new[] { new Vector3(0, 0, 0), new Vector3(s.x, 0, 0), new Vector3(s.x, s.y, 0), new Vector3(0, s.y, 0) }
                    .Select(c => ToScreen(m.MultiplyPoint(c))).ToArray());
                e.Graphics.DrawString(p.Name, Font, Brushes.Gray, ToScreen(m.Translation));
            }
            foreach (TemporaryGraphic g in station.TemporaryGraphics)
            {
                if (g.Kind == "Mesh")
                {
                    foreach (Face f in g.Mesh.Bodies.SelectMany(b => b.Faces))
                        using (var pen = new Pen(f.Material.Color))
                            e.Graphics.DrawPolygon(pen, Outline(f.Vertices.Select(v => ToScreen(World(g, v)))));
                    continue;
                }
                using (var pen = new Pen(g.Color))
                {
                    PointF c = ToScreen(World(g, g.Points[0]));
                    float r = (float)(g.Radius * PixelsPerMetre);
                    if (g.Kind == "Sphere")
                        e.Graphics.DrawEllipse(pen, c.X - r, c.Y - r, 2 * r, 2 * r);
                    else if (g.Kind == "Text")
                        e.Graphics.DrawString(g.Text, Font, Brushes.Black, c);
                    else if (g.Points.Length == 2)
                        e.Graphics.DrawLine(pen, c, ToScreen(World(g, g.Points[1])));
                }
            }
        }

        /// <summary>
        /// Picks the pickable sphere or cylinder under the cursor, else the highest part, else the
        /// floor.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _dragFrom = e.Location;
            Station station = Station.ActiveStation;
            if (station == null || e.Button != MouseButtons.Left)
                return;
            var at = new Vector3(ToWorldX(e.X), ToWorldY(e.Y), 0);
            foreach (TemporaryGraphic g in station.TemporaryGraphics.Where(t => t.Pickable).ToList())
            {
                Vector3 a = World(g, g.Points[0]), b = World(g, g.Points[g.Points.Length - 1]), ab = new Vector3(b.x - a.x, b.y - a.y, 0);
                double t = ab.SquareLength() == 0 ? 0 : System.Math.Max(0, System.Math.Min(1, new Vector3(at.x - a.x, at.y - a.y, 0).Dot(ab) / ab.SquareLength()));
                Vector3 near = a + (b - a) * t;
                if (new Vector3(at.x - near.x, at.y - near.y, 0).Length() <= g.Radius)
                {
                    Picker.Pick(null, near, g);
                    return;
                }
            }
            foreach (Part p in station.Descendants().OfType<Part>().OrderByDescending(p => p.Transform.GlobalMatrix.Translation.z + p.Size.z))
            {
                Matrix4 inverse = p.Transform.GlobalMatrix;
                inverse.InvertRigid();
                Vector3 l = inverse.MultiplyPoint(at);
                if (l.x >= 0 && l.x <= p.Size.x && l.y >= 0 && l.y <= p.Size.y)
                {
                    Picker.Pick(p, p.Transform.GlobalMatrix.MultiplyPoint(new Vector3(l.x, l.y, p.Size.z)), null);
                    return;
                }
            }
            Picker.Pick(null, at, null);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left && Picker.FreehandObject != null)
            {
                Picker.Drag(new Vector3(ToWorldX(e.X) - ToWorldX(_dragFrom.X), ToWorldY(e.Y) - ToWorldY(_dragFrom.Y), 0));
                _dragFrom = e.Location;
            }
        }
    }
}

namespace ABBInternal.GUISupport
{
    public class RefreshingListBox : ListBox
    {
        /// <summary>
        /// Shows the selected item's text again after it changed.
        /// </summary>
        public void RefreshSelectedItem()
        {
            if (SelectedIndex >= 0)
                RefreshItem(SelectedIndex);
        }
    }

    /// <summary>
    /// Named values that a PropertyGrid shows as properties, by category. A value set with
    /// SetValue alone has no grid row.
    /// </summary>
    public class DynamicPropertyContainer : CustomTypeDescriptor
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        readonly List<PropertyDescriptor> _properties = new List<PropertyDescriptor>();

        public object Tag { get; set; }

        public void AddProperty(string key, string displayName, Type type, object value, bool readOnly, string category)
        {
            _values[key] = value;
            _properties.RemoveAll(p => p.Name == key);
            _properties.Add(new Property(key, displayName, type, readOnly, category ?? CategoryAttribute.Default.Category));
        }

        /// <summary>
        /// Null for a key never set.
        /// </summary>
        public object GetValue(string key)
        {
            object value;
            _values.TryGetValue(key, out value);
            return value;
        }

        public void SetValue(string key, object value)
        {
            _values[key] = value;
        }

        public override PropertyDescriptorCollection GetProperties() { return new PropertyDescriptorCollection(_properties.ToArray()); }
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) { return GetProperties(); }
        public override object GetPropertyOwner(PropertyDescriptor pd) { return this; }

        class Property : PropertyDescriptor
        {
            readonly Type _type;
            readonly bool _readOnly;

            public Property(string key, string displayName, Type type, bool readOnly, string category)
                : base(key, new Attribute[] { new DisplayNameAttribute(displayName), new CategoryAttribute(category) })
            {
                _type = type;
                _readOnly = readOnly;
            }

            public override Type ComponentType { get { return typeof(DynamicPropertyContainer); } }
            public override bool IsReadOnly { get { return _readOnly; } }
            public override Type PropertyType { get { return _type; } }
            public override bool CanResetValue(object component) { return false; }
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) { return false; }
            public override object GetValue(object component) { return ((DynamicPropertyContainer)component).GetValue(Name); }

            public override void SetValue(object component, object value)
            {
                ((DynamicPropertyContainer)component).SetValue(Name, value);
                OnValueChanged(component, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Shows one tool at a time with its Create, Apply, Clear and Close buttons. Create and Apply
    /// are enabled while the tool validates and has not turned them off.
    /// </summary>
    public class ToolHost : UserControl
    {
        readonly Panel _toolArea = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
        readonly Label _caption = new Label { Dock = DockStyle.Top, Height = 18, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };

        public ToolHost()
        {
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
            buttons.Controls.AddRange(new Control[] { CreateButton, ApplyButton, ClearButton, CloseButton });
            Controls.Add(_toolArea);
            Controls.Add(buttons);
            Controls.Add(_caption);
            CreateButton.Click += ApplyButton_Click;
            ApplyButton.Click += ApplyButton_Click;
            ClearButton.Click += (s, e) => Tool?.RaiseClear();
            CloseButton.Click += (s, e) => CloseTool();
            Selection.SelectedObjects.ObjectAdded += GlobalSelection_Changed;
            Selection.SelectedObjects.ObjectRemoved += GlobalSelection_Changed;
            Application.Idle += (s, e) => UpdateButtons();
            ShowButtons();
        }

        public Button CreateButton { get; } = new Button { Text = "Create" };
        public Button ApplyButton { get; } = new Button { Text = "Apply" };
        public Button ClearButton { get; } = new Button { Text = "Clear" };
        public Button CloseButton { get; } = new Button { Text = "Close" };

        public ToolControlBase Tool { get; private set; }

        void ApplyButton_Click(object sender, EventArgs e)
        {
            if (Tool != null && Tool.CanApply)
                Tool.RaiseApply();
            UpdateButtons();
        }

        /// <summary>
        /// A tool that supports selection changes gets each new selection, unless it needs one
        /// and the new one is empty.
        /// </summary>
        void GlobalSelection_Changed(object sender, SelectionEventArgs e)
        {
            if (Tool == null || !Tool.SupportsSelectionChange || (Tool.NeedsSelection && Selection.SelectedObjects.Count == 0))
                return;
            Tool.Selection = new Selection(Selection.SelectedObjects.ToArray());
            Tool.RaiseSelectionChanged();
        }

        public void ShowTool(ToolControlBase tool)
        {
            CloseTool();
            Tool = tool;
            tool.Host = this;
            tool.Selection = new Selection(Selection.SelectedObjects.ToArray());
            tool.Dock = DockStyle.Top;
            _toolArea.Controls.Add(tool);
            _caption.Text = tool.Caption;
            ShowButtons();
            tool.RaiseSelectionChanged();
        }

        /// <summary>
        /// Raises the tool's Deactivate and disposes it.
        /// </summary>
        public void CloseTool()
        {
            ToolControlBase tool = Tool;
            if (tool == null)
                return;
            Tool = null;
            _toolArea.Controls.Remove(tool);
            _caption.Text = string.Empty;
            tool.RaiseDeactivate();
            tool.Dispose();
            ShowButtons();
        }

        /// <summary>
        /// Shows the buttons that the tool asks for.
        /// </summary>
        void ShowButtons()
        {
            CreateButton.Visible = Tool != null && Tool.ShowCreateButton;
            ApplyButton.Visible = Tool != null && Tool.ShowApplyButton;
            ClearButton.Visible = Tool != null && Tool.ShowClearButton;
            CloseButton.Visible = Tool != null && Tool.ShowCloseButton;
            UpdateButtons();
        }

        public void UpdateButtons()
        {
            CreateButton.Enabled = ApplyButton.Enabled = Tool != null && Tool.CanApply;
        }
    }

    /// <summary>
    /// A tool window holding a browser tree over a tool host.
    /// </summary>
    public class BrowserWindow : ToolWindow
    {
        IBrowserProvider _provider;
        Station _station;

        public BrowserWindow(string id) : base(id)
        {
            var split = new SplitContainer { Orientation = Orientation.Horizontal, Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(Tree);
            split.Panel2.Controls.Add(ToolHost);
            Control = split;
            Tree.AfterSelect += (s, e) =>
            {
                if (e.Node.Tag != null && e.Action != TreeViewAction.Unknown)
                {
                    Selection.SelectedObjects.Clear();
                    Selection.SelectedObjects.Add(e.Node.Tag);
                }
            };
            Station.ActiveStationChanged += (s, e) => WatchStation();
            WatchStation();
        }

        public TreeView Tree { get; } = new TreeView { Dock = DockStyle.Fill };
        public ToolHost ToolHost { get; } = new ToolHost { Dock = DockStyle.Fill };

        public IBrowserProvider Provider
        {
            get { return _provider; }
            set
            {
                _provider = value;
                RefreshTree();
            }
        }

        void WatchStation()
        {
            if (_station != null)
                _station.Changed -= Station_Changed;
            _station = Station.ActiveStation;
            if (_station != null)
                _station.Changed += Station_Changed;
            RefreshTree();
        }

        void Station_Changed(object sender, EventArgs e)
        {
            RefreshTree();
        }

        /// <summary>
        /// The provider's root nodes, each with its children.
        /// </summary>
        public void RefreshTree()
        {
            Tree.Nodes.Clear();
            if (_provider == null || _station == null)
                return;
            foreach (SpecialNodeBase node in _provider.GetRootNodes(_station))
            {
                TreeNode treeNode = Tree.Nodes.Add(node.Name);
                if (node.HasNodeChildren())
                {
                    foreach (object child in node.GetNodeChildren())
                        treeNode.Nodes.Add(new TreeNode(child.ToString()) { Tag = child });
                }
            }
            Tree.ExpandAll();
        }
    }

    public static class ToolControlManager
    {
        static readonly Dictionary<string, ToolHost> _toolCommands = new Dictionary<string, ToolHost>();

        internal static BrowserWindow FindBrowserWindow(string id)
        {
            var window = UIEnvironment.Windows[id] as BrowserWindow;
            if (window == null)
                UIEnvironment.Windows.Add(window = new BrowserWindow(id));
            return window;
        }

        /// <summary>
        /// The tool host of the window with that id, which is created when it is missing.
        /// </summary>
        public static ToolHost FindToolHost(string id)
        {
            return FindBrowserWindow(id).ToolHost;
        }

        public static void RegisterToolCommand(string commandId, ToolHost host)
        {
            _toolCommands[commandId] = host;
        }

        /// <summary>
        /// Creates the tool and shows it in the host registered for the command.
        /// </summary>
        public static void ShowTool(Type toolType, string commandId)
        {
            _toolCommands[commandId].ShowTool((ToolControlBase)Activator.CreateInstance(toolType));
        }
    }
}
