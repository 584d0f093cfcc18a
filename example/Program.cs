// The host's part that loads the add-in: a station with two boxes on a table, the add-in loaded
// through its manifest, and the host's main window.
using System;
using System.IO;
using System.Windows.Forms;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;

namespace Example
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // An exception in an add-in's handler is reported in the log, and the program goes on.
            Application.ThreadException += (s, e) => Logger.AddMessage(new LogMessage(e.Exception.GetType().Name + ": " + e.Exception.Message, LogMessageSeverity.Error));
            var station = new Station { Name = "Station" };
            station.GraphicComponents.Add(new Part("Table", new Vector3(1.2, 0.8, 0.7), new Vector3(-0.6, -0.4, 0)));
            station.GraphicComponents.Add(new Part("Box1", new Vector3(0.2, 0.2, 0.2), new Vector3(-0.4, -0.1, 0.7)));
            station.GraphicComponents.Add(new Part("Box2", new Vector3(0.3, 0.2, 0.1), new Vector3(0.1, -0.1, 0.7)));
            Station.ActiveStation = station;

            AddInManager.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Physics.addin.xml"));
            Application.Run(new MainWindow());
        }
    }
}
