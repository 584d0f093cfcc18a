/*
 * Edits the physics material of the selected parts and cables through a property grid, with a
 * drop-down of standard presets. On each selection change Populate builds one
 * DynamicPropertyContainer for each selected component that has a material, tags it with that
 * component, and refills the preset list. Edits and presets change only these containers, and
 * Apply copies their values back into each component's material. The _isPopulating flag stops the
 * preset handler from acting while Populate itself changes the drop-down. Young's moduli are
 * stored in Pa and shown in MPa, so reads scale by 1e-6 and Apply scales back by 1e6.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio;

using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.Stations.Forms;

using ABBInternal.GUISupport;

using RobotStudio.API.Internal;
using RobotStudio.Services.Physics;

namespace RobotStudio.UI.Physics
{
    public partial class MaterialPropertiesTool : ToolControlBase
    {
        /// <summary>
        /// Hooks the selection, apply, grid-edit and drop-down events, which drive every later step
        /// of the tool.
        /// </summary>
        public MaterialPropertiesTool()
        {
            InitializeComponent();
            this.propertyGrid.LineColor = UIEnvironment.VisualStyle.GetThemeColor(ThemeColor.Window);
            this.SelectionChanged += MaterialPropertiesTool_SelectionChanged;
            this.Apply += MaterialPropertiesTool_Apply;
            this.propertyGrid.PropertyValueChanged += propertyGrid_PropertyValueChanged;
            this.comboBoxStandardMaterial.SelectedIndexChanged += ComboBoxStandardMaterial_SelectedIndexChanged;
        }
        /// <summary>
        /// True only while Populate runs, so drop-down changes made by Populate are not taken as a
        /// user's choice of preset.
        /// </summary>
        bool _isPopulating;

        /// <summary>
        /// Copies the chosen preset into every container in the grid and overwrites any unsaved
        /// edits; the components themselves change only on Apply.
        /// </summary>
        private void ComboBoxStandardMaterial_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_isPopulating)
                return;
            var sm = this.comboBoxStandardMaterial.SelectedItem as PhysicsMaterialLibraryItem;
            // A null item means the drop-down was cleared, for instance by
            // propertyGrid_PropertyValueChanged setting index -1, so nothing is copied.
            if (sm != null)
            {
                foreach (DynamicPropertyContainer pc in this.propertyGrid.SelectedObjects)
                {
                    pc.SetValue("SurfaceViscosity", sm.Material.SurfaceViscosity);
                    pc.SetValue("SurfaceRoughness", sm.Material.SurfaceRoughness);
                    pc.SetValue("SurfaceAdhesion", sm.Material.SurfaceAdhesion);
                    pc.SetValue("SurfaceAdhesionOverlap", sm.Material.SurfaceAdhesionOverlap);
                    pc.SetValue("Density", sm.Material.Density);
                    pc.SetValue("Damping", sm.Material.Damping);
                    pc.SetValue("PoissonsRatio", sm.Material.PoissonsRatio);
                    pc.SetValue("Restitution", sm.Material.Restitution);
                    // The grid shows Young's moduli in MPa, as CreatePropContainer puts them.
                    pc.SetValue("YoungsModulus", sm.Material.YoungsModulus * 1e-6);

                    // CreatePropContainer gives CableDamping only to cable containers, so this
                    // check keeps the cable fields off part containers.
                    if (pc.GetValue("CableDamping") != null)
                    {
                        pc.SetValue("CableDamping", sm.Material.CableDamping);
                        pc.SetValue("CableYoungsModulus", sm.Material.CableYoungsModulus * 1e-6);
                    }
                }
                this.propertyGrid.Refresh();
                // The containers now differ from the components, so the preset can be applied.
                this.EnableApplyButton(true);
            }
        }

        /// <summary>
        /// An edited value no longer matches any preset, so the drop-down is cleared; the
        /// SelectedIndexChanged this raises finds no item and does nothing.
        /// </summary>
        void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            this.EnableApplyButton(true);
            this.comboBoxStandardMaterial.SelectedIndex = -1;
        }

        /// <summary>
        /// The new containers mirror the components exactly, so there is nothing to apply until
        /// something is edited or a preset is chosen.
        /// </summary>
        void MaterialPropertiesTool_SelectionChanged(object sender, EventArgs e)
        {
            Populate();
            this.EnableApplyButton(false);
        }

        private void Populate()
        {
            _isPopulating = true;

            // These two flags decide which kinds of preset are offered below.
            var selectedComponents = this.Selection.OfType<GraphicComponent>();
            bool parts = selectedComponents.OfType<Part>().Any();
            bool cables = selectedComponents.OfType<Cable>().Any();

            var propConts = this.Selection.OfType<GraphicComponent>().Select(
                gc => CreatePropContainer(gc)).Where(
                pc => pc != null).ToArray();

            propertyGrid.SelectedObjects = propConts;

            // Standard materials combobox
            comboBoxStandardMaterial.Items.Clear();
            // Because && binds tighter than ||, a material is listed if it is a body material and
            // parts are selected, or a cable material and cables are selected; a mixed selection
            // lists both kinds and an empty one lists none.
            foreach (var m in PhysicsMaterialLibrary.Materials.Where(m => parts && !m.IsCableMaterial || cables && m.IsCableMaterial))
                comboBoxStandardMaterial.Items.Add(m);

            // The materials of all selected parts and cables are passed in; a preset is selected
            // only if the library returns one, otherwise the cleared list leaves nothing selected.
            var physMatch = PhysicsMaterialLibrary.FindMatchingMaterial(this.Selection.OfType<GraphicComponent>().Select(
                gc => GetComponentMaterial(gc)).Where(
                mat => mat.HasValue).Select(
                mat => mat.Value).ToArray());
            if (physMatch != null)
                comboBoxStandardMaterial.SelectedItem = physMatch;

            _isPopulating = false;
        }

        /// <summary>
        /// Returns null for any component that is neither a Part nor a Cable, and this is how
        /// CreatePropContainer and Populate skip such components.
        /// </summary>
        private PhysicsMaterial? GetComponentMaterial(GraphicComponent gc)
        {
            var part = gc as Part;
            var cable = gc as Cable;

            if (part != null)
            {
                return part.GetPhysicsMaterial();
            }
            else if (cable != null)
            {
                return cable.GetPhysicsMaterial();
            }

            return null;
        }

        private DynamicPropertyContainer CreatePropContainer(GraphicComponent gc)
        {
            var pmat = GetComponentMaterial(gc);
            if (!pmat.HasValue)
                return null;
            var material = pmat.Value;

            var pc = new DynamicPropertyContainer();
            // Apply reads this tag to find the component to write back to.
            pc.Tag = gc;
            pc.AddProperty("Density", Resource.Density, typeof(double), material.Density,
                false, Resource.BulkProperties);
            // Example: a stored modulus of 2e11 Pa shows in the grid as 200000.
            pc.AddProperty("YoungsModulus", Resource.YoungsModulus, typeof(double), material.YoungsModulus * 1e-6,
                false, Resource.BulkProperties);
            pc.AddProperty("PoissonsRatio", Resource.PoissonsRatio, typeof(double), material.PoissonsRatio,
                false, Resource.BulkProperties);
            pc.AddProperty("Restitution", Resource.Restitution, typeof(double), material.Restitution,
                false, Resource.BulkProperties);
            pc.AddProperty("Damping", Resource.Damping, typeof(double), material.Damping,
                false, Resource.BulkProperties);

            pc.AddProperty("SurfaceRoughness", Resource.Roughness, typeof(double), material.SurfaceRoughness,
                false, Resource.SurfaceProperties);
            // No grid rows for these, but Apply reads them back, as it does after a preset.
            pc.SetValue("SurfaceViscosity", material.SurfaceViscosity);
            pc.SetValue("SurfaceAdhesion", material.SurfaceAdhesion);
            pc.SetValue("SurfaceAdhesionOverlap", material.SurfaceAdhesionOverlap);

            // Only cables get the cable rows, and the preset handler and Apply rely on this to
            // tell the two kinds of container apart.
            if (gc is Cable)
            {
                pc.AddProperty("CableDamping", Resource.Damping, typeof(double), material.CableDamping,
                    false, Resource.CableProperties);
                pc.AddProperty("CableYoungsModulus", Resource.YoungsModulus, typeof(double), material.CableYoungsModulus * 1e-6,
                    false, Resource.CableProperties);
            }

            return pc;
        }

        /// <summary>
        /// Starts from each component's current material, overwrites only the fields the container
        /// carries, and sets it back. PhysicsMaterial is a value type, as its use with Nullable
        /// shows, so changes to the local copy take effect only through SetPhysicsMaterial.
        /// </summary>
        private void MaterialPropertiesTool_Apply(object sender, EventArgs e)
        {
            foreach (DynamicPropertyContainer pc in this.propertyGrid.SelectedObjects)
            {
                var part = pc.Tag as Part;
                var cable = pc.Tag as Cable;

                PhysicsMaterial material;
                if (part != null)
                {
                    material = part.GetPhysicsMaterial();
                }
                else
                {
                    // Containers are created only for parts and cables, so this branch guards
                    // against a tag of any other type.
                    if (cable != null)
                        material = cable.GetPhysicsMaterial();
                    else
                        throw new InvalidOperationException();
                }

                // All
                material.SurfaceViscosity = (double)pc.GetValue("SurfaceViscosity");
                material.SurfaceRoughness = (double)pc.GetValue("SurfaceRoughness");
                material.SurfaceAdhesion = (double)pc.GetValue("SurfaceAdhesion");
                material.SurfaceAdhesionOverlap = (double)pc.GetValue("SurfaceAdhesionOverlap");

                material.Density = (double)pc.GetValue("Density");
                material.Damping = (double)pc.GetValue("Damping");
                material.PoissonsRatio = (double)pc.GetValue("PoissonsRatio");
                material.Restitution = (double)pc.GetValue("Restitution");
                // Example: 200000 from the grid becomes 2e11 again.
                material.YoungsModulus = (double)pc.GetValue("YoungsModulus")*1e6;

                if (part != null)
                {
                    part.SetPhysicsMaterial(material);
                }
                else
                {
                    // Only cable containers carry these values; a part's cable fields keep
                    // whatever the component already had.
                    material.CableYoungsModulus = (double)pc.GetValue("CableYoungsModulus")*1e6;
                    material.CableDamping = (double)pc.GetValue("CableDamping");

                    cable.SetPhysicsMaterial(material);
                }
            }

            // The components now match the containers, so there is nothing left to apply.
            this.EnableApplyButton(false);
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Runs the command registered under this ID through the command bar.
            CommandBarButton.FromID("PhysicsMaterialManager").Execute();
        }
    }
}
