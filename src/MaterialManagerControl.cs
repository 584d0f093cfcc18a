/*
 * Shows the physics material library as a read-only table: the constructor adds one GridView
 * column per value through AddColumn, each bound by a path on the row's item, and docks a bold
 * heading above the ListView in a DockPanel that becomes the content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RobotStudio.Services.Physics;

namespace RobotStudio.UI.Physics
{
    /// <summary>
    /// WPF control that lists the physics material library, read-only, one row a material with
    /// its values as columns. Written in C# only.
    /// </summary>
    public class MaterialManagerControl : UserControl
    {
        public MaterialManagerControl()
        {
            GridView view = new GridView();
            // Name is read from the row item, the other columns from its Material; a path that
            // does not resolve leaves the cell empty rather than throwing.
            AddColumn(view, Resource.Name, "Name");
            AddColumn(view, Resource.Density, "Material.Density");
            AddColumn(view, Resource.YoungsModulus, "Material.YoungsModulus");
            AddColumn(view, Resource.PoissonsRatio, "Material.PoissonsRatio");
            AddColumn(view, Resource.Restitution, "Material.Restitution");
            AddColumn(view, Resource.Damping, "Material.Damping");
            AddColumn(view, Resource.Roughness, "Material.SurfaceRoughness");
            AddColumn(view, Resource.Viscosity, "Material.SurfaceViscosity");
            AddColumn(view, Resource.Adhesion, "Material.SurfaceAdhesion");
            AddColumn(view, Resource.AdhesionOverlap, "Material.SurfaceAdhesionOverlap");

            TextBlock heading = new TextBlock
            {
                Text = Resource.BuiltinMaterials,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(4)
            };
            // The heading is added before the list, so the list, as the DockPanel's last child,
            // fills the space below it.
            DockPanel.SetDock(heading, Dock.Top);

            DockPanel panel = new DockPanel();
            panel.Children.Add(heading);
            panel.Children.Add(new ListView { View = view, ItemsSource = PhysicsMaterialLibrary.Materials });
            Content = panel;
        }

        static void AddColumn(GridView view, string header, string path)
        {
            view.Columns.Add(new GridViewColumn { Header = header, DisplayMemberBinding = new Binding(path) });
        }
    }
}
