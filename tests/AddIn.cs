using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABBInternal.GUISupport;
using RobotStudio.API.Internal;
using RobotStudio.Services.Physics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The host's part, as the example has it: a station with two boxes on a table, the add-in
    /// loaded once through its manifest, and the main window; and the user's hands.
    /// </summary>
    static class AddIn
    {
        static MainWindow _main;
        static readonly UiThread _uiThread = new UiThread();

        /// <summary>
        /// The test's thread stands for the UI thread: what is posted to it runs when Finish asks.
        /// xunit may run tests on different threads, so a Windows Forms context, bound to the
        /// thread that made it first, would not serve.
        /// </summary>
        class UiThread : SynchronizationContext
        {
            readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                _posted.Enqueue(() => d(state));
            }

            public void RunPosted()
            {
                Action a;
                while (_posted.TryDequeue(out a))
                    a();
            }
        }

        /// <summary>
        /// Runs what the task posts to the UI thread until it ends, ten seconds at most.
        /// </summary>
        public static void Finish(Task task)
        {
            var clock = Stopwatch.StartNew();
            while (!task.IsCompleted && clock.Elapsed.TotalSeconds < 10)
                _uiThread.RunPosted();
            Assert.True(task.IsCompleted);
            task.Wait();
        }

        public static Part Table, Box1, Box2;

        public static ToolHost Host { get { return ToolControlManager.FindToolHost("PhysicsBrowser"); } }

        /// <summary>
        /// A new station, no tool open, nothing selected, and the add-in loaded.
        /// </summary>
        public static Station Start()
        {
            SynchronizationContext.SetSynchronizationContext(_uiThread);
            if (_main == null)
            {
                AddInManager.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Physics.addin.xml"));
                _main = new MainWindow();
                _main.Show();
            }
            Host.CloseTool();
            Selection.SelectedObjects.Clear();
            ApiServices.Physics.Mode = PhysicsMode.Running;
            var station = new Station { Name = "Station" };
            station.GraphicComponents.Add(Table = new Part("Table", new Vector3(1.2, 0.8, 0.7), new Vector3(-0.6, -0.4, 0)));
            station.GraphicComponents.Add(Box1 = new Part("Box1", new Vector3(0.2, 0.2, 0.2), new Vector3(-0.4, -0.1, 0.7)));
            station.GraphicComponents.Add(Box2 = new Part("Box2", new Vector3(0.3, 0.2, 0.1), new Vector3(0.1, -0.1, 0.7)));
            Station.ActiveStation = station;
            return station;
        }

        public static Cable AddCable(params Vector3[] points)
        {
            var cable = new Cable(points.Select(p => new CableControlPoint(p, Vector3.ZeroVector, null)).ToList(), 0.1) { Name = "Cable", Radius = 0.01 };
            Station.ActiveStation.GraphicComponents.Add(cable);
            return cable;
        }

        public static void Select(params object[] objects)
        {
            Selection.SelectedObjects.Clear();
            foreach (object o in objects)
                Selection.SelectedObjects.Add(o);
        }

        public static void Run(string id)
        {
            CommandBarButton.FromID(id).Execute();
        }

        public static (bool Enabled, bool Checked) State(string id)
        {
            CommandBarButton button = CommandBarButton.FromID(id);
            button.UpdateUi();
            return (button.Enabled, button.Checked);
        }

        public static T Find<T>(string name) where T : Control
        {
            return (T)Host.Tool.Controls.Find(name, true).Single();
        }

        public static bool Enabled(Button button)
        {
            Host.UpdateButtons();
            return button.Enabled;
        }

        public static void Click(Button button)
        {
            Host.UpdateButtons();
            button.PerformClick();
        }

        public static PropertyGrid Grid { get { return Host.Tool.Controls.OfType<PropertyGrid>().Single(); } }

        /// <summary>
        /// What a grid edit does: the value into every shown container, then PropertyValueChanged.
        /// </summary>
        public static void Edit(string key, object value)
        {
            foreach (DynamicPropertyContainer c in Grid.SelectedObjects)
                c.SetValue(key, value);
            typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Grid, new object[] { new PropertyValueChangedEventArgs(null, null) });
        }

        public static object Value(string key)
        {
            return ((DynamicPropertyContainer)Grid.SelectedObjects[0]).GetValue(key);
        }

        /// <summary>
        /// Answers the next modal dialog, once it shows, and leaves it with OK or Cancel.
        /// </summary>
        public static void Answer(bool ok, Action<Form> fill = null)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog == null)
                    return;
                timer.Stop();
                fill?.Invoke(dialog);
                (ok ? dialog.AcceptButton : dialog.CancelButton).PerformClick();
            };
            timer.Start();
        }

        /// <summary>
        /// The first control of that type in the parent, at any depth.
        /// </summary>
        public static T Control<T>(Control parent) where T : Control
        {
            return parent.Controls.OfType<T>().Concat(parent.Controls.Cast<Control>().Select(c => Control<T>(c))).FirstOrDefault(c => c != null);
        }
    }
}
