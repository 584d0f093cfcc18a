using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The host's part, as the example has it: a station with two boxes on a table, the add-in
    /// loaded once through its manifest, and the main window.
    /// </summary>
    static class AddIn
    {
        static MainWindow _main;

        public static Part Table, Box1, Box2;

        /// <summary>
        /// A new station, nothing selected, and the add-in loaded.
        /// </summary>
        public static Station Start()
        {
            var station = new Station { Name = "Station" };
            station.GraphicComponents.Add(Table = new Part("Table", new Vector3(1.2, 0.8, 0.7), new Vector3(-0.6, -0.4, 0)));
            station.GraphicComponents.Add(Box1 = new Part("Box1", new Vector3(0.2, 0.2, 0.2), new Vector3(-0.4, -0.1, 0.7)));
            station.GraphicComponents.Add(Box2 = new Part("Box2", new Vector3(0.3, 0.2, 0.1), new Vector3(0.1, -0.1, 0.7)));
            Selection.SelectedObjects.Clear();
            Station.ActiveStation = station;
            if (_main == null)
            {
                AddInManager.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Physics.addin.xml"));
                _main = new MainWindow();
                _main.Show();
            }
            return station;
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
    }
}
