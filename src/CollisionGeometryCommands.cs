/*
 * Rebuilds and displays physics collision geometry for the station. The four create commands
 * rebuild the collision geometry of every part under the selected graphic components, at a quality
 * level read from the clicked button's tag. The show command toggles drawing each station part's
 * collision mesh as a randomly tinted temporary graphic. The drawn graphics are kept in a
 * dictionary keyed by part. UpdateGfx reconciles that dictionary with the station, and the
 * collision-geometry update event redraws one part at a time, but only while the display is on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.Stations.Forms;
using ABBInternal.GUISupport;
using RobotStudio.API.Internal;

namespace RobotStudio.UI.Physics
{
    /// <summary>
    /// Every id registered in the constructor has a case in both OnUpdateUi and OnExecuteCommand,
    /// so a new id needs a case in each.
    /// </summary>
    class CollisionGeometryCommands : CommandHandlerBase
    {
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public CollisionGeometryCommands()
        {
            Register("PhysicsShowCollisionGeometry");
            Register("PhysicsCreateCollisionGeometry0");
            Register("PhysicsCreateCollisionGeometry1");
            Register("PhysicsCreateCollisionGeometry2");
            Register("PhysicsCreateCollisionGeometry3");
            Register("PhysicsCollisionGeometryOriginal");
            Register("PhysicsCollisionGeometrySimplified");
        }
        #endregion

        #region Commands
        public override void OnUpdateUi(string id, UpdateCommandUIEventArgs args)
        {
            // Null unless SingleSelectedObject is a GraphicComponent; only the Simplified case
            // reads it.
            var gc = Selection.SelectedObjects.SingleSelectedObject as GraphicComponent;
            switch (id)
            {
                case "PhysicsCreateCollisionGeometry0":
                case "PhysicsCreateCollisionGeometry1":
                case "PhysicsCreateCollisionGeometry2":
                case "PhysicsCreateCollisionGeometry3":
                    // Enabled when at least one selected graphic component has a null Library.
                    args.Enabled = Selection.SelectedObjects.OfType<GraphicComponent>().Where(c => c.Library == null).Any();
                    break;
                case "PhysicsCollisionGeometryOriginal":
                    args.Enabled = false;
                    args.Checked = false;
                    break;
                case "PhysicsCollisionGeometrySimplified":
                    args.Enabled = gc != null;
                    args.Checked = true;
                    break;
                case "PhysicsShowCollisionGeometry":
                    args.Enabled = Station.ActiveStation != null;
                    // The checked state mirrors _showHulls, which OnExecuteCommand toggles.
                    args.Checked = _showHulls;
                    break;
            }
        }

        public override void OnExecuteCommand(ExecuteCommandEventArgs e)
        {
            switch (e.Id)
            {
                case "PhysicsCreateCollisionGeometry0":
                case "PhysicsCreateCollisionGeometry1":
                case "PhysicsCreateCollisionGeometry2":
                case "PhysicsCreateCollisionGeometry3":
                    var cb = CommandBarButton.FromID(e.Id);
                    // The button's Tag must hold an integer string, or int.Parse throws. The
                    // returned task becomes the command's completion task, so the caller can
                    // observe when every rebuild has finished.
                    e.CompletionTask = RecreateSelectionCollisionGeometry(int.Parse(cb.Tag as string));
                    break;
                case "PhysicsCollisionGeometryOriginal":
                    break;
                case "PhysicsCollisionGeometrySimplified":
                    break;
                case "PhysicsShowCollisionGeometry":
                    // The flag is toggled before UpdateGfx runs, so that call sees the new state:
                    // when on, it draws every station part, and when off, it removes every
                    // drawing.
                    _showHulls = !_showHulls;
                    UpdateGfx();
                    // Each toggle pairs one += with one -=, so the handler is subscribed at most
                    // once and only while hulls are shown.
                    if (_showHulls)
                        ApiServices.Physics.CollisionGeometryUpdated += Mesh_CollisionGeometryChanged;
                    else
                        ApiServices.Physics.CollisionGeometryUpdated -= Mesh_CollisionGeometryChanged;
                    break;
            }
        }
        #endregion

        #region Show physics hulls

        public bool _showHulls = false;

        /// <summary>
        /// Maps each drawn part to its temporary mesh, with at most one graphic per part; AddGfx
        /// uses Add, which throws on a duplicate key, so any redraw must remove the old entry
        /// first.
        /// </summary>
        Dictionary<Part, TemporaryGraphic> _tempGfx = new Dictionary<Part, TemporaryGraphic>();

        Random _rand = new Random();

        private void Mesh_CollisionGeometryChanged(object sender, EventArgs e)
        {
            // The sender is cast to Part, so the cast throws for any other sender.
            Part mesh = (Part)sender;
            // The old drawing is removed first because AddGfx would otherwise hit the duplicate
            // key; if the display was switched off in the meantime, the part is simply left
            // undrawn.
            RemoveGfx(mesh);
            if (_showHulls)
                AddGfx(mesh);
        }

        /// <summary>
        /// All rebuilds are started before anything is awaited, so they run together. The task
        /// completes once every part's rebuild has finished and faults if any of them faults.
        /// </summary>
        private async Task RecreateSelectionCollisionGeometry(int quality)
        {
            List<Task> getCollGeomTasks = new List<Task>();
            foreach (GraphicComponent gc in Selection.SelectedObjects.OfType<GraphicComponent>())
            {
                var meshes = gc.Descendants(true).OfType<Part>();
                foreach (Part p in meshes)
                {
                    p.RemoveCollisionGeometry();
                    getCollGeomTasks.Add(p.GetCollisionGeometry(true, quality));
                }
            }
            await Task.WhenAll(getCollGeomTasks);
        }

        private void UpdateGfx()
        {
            // When hiding, the target set is empty, so every drawn part is removed and none is
            // added.
            IEnumerable<Part> all = _showHulls ? Station.ActiveStation.Descendants().OfType<Part>() : Enumerable.Empty<Part>();
            // ToArray snapshots the keys because RemoveGfx changes the dictionary during the loop.
            foreach (Part t in _tempGfx.Keys.Except(all).ToArray())
            {
                RemoveGfx(t);
            }
            // Only parts not yet drawn are added, so repeated calls do not duplicate graphics. For
            // example, drawn {A, B} against station {B, C} removes A and adds C.
            foreach (Part m in all.Except(_tempGfx.Keys))
            {
                AddGfx(m);
            }
        }

        private void RemoveGfx(Part part)
        {
            // Parts that were never drawn are ignored, so the event handler can call this for any
            // part.
            if (_tempGfx.ContainsKey(part))
            {
                _tempGfx[part].Delete();
                _tempGfx.Remove(part);
            }
        }

        private void AddGfx(Part part)
        {
            MeshPart c = part.GetCollisionGeometry(false).Result;
            // A part whose collision geometry comes back null gets no drawing and no dictionary
            // entry, so UpdateGfx will try it again on its next run.
            if (c != null)
            {
                var cc = c.Clone();
                foreach (var body in cc.Bodies)
                {
                    foreach (var face in body.Faces)
                    {                        
                        // The angle argument is 5 degrees converted to radians, about 0.0873.
                        face.GenerateNormals(Math.PI * 5.0 / 180.0);
                        // Each channel is 128 plus a value from 0 to 127, keeping colours in the
                        // range 128–255; for example, Next() = 300 gives 128 + 44 = 172.
                        face.Material = new Material(Color.FromArgb(128 + (_rand.Next() % 128), 128 + (_rand.Next() % 128), 128 + (_rand.Next() % 128)));
                    }
                }
                // The mesh is drawn at the identity transform and then attached to its part.
                TemporaryGraphic tg = Station.ActiveStation.TemporaryGraphics.DrawMesh(Matrix4.Identity, cc);
                tg.Attach(part);
                _tempGfx.Add(part, tg);
            }
        }
        #endregion
    }
}
