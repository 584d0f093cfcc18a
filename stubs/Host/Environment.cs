// Stand-in for the host application's environment: commands, ribbon, windows, options, the
// progress pane and the loading of an add-in from its manifest. Plain, with only what the add-in,
// the example and the stand-in itself use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ABB.Robotics.RobotStudio.Environment
{
    public class UpdateCommandUIEventArgs : EventArgs
    {
        public bool Enabled { get; set; }
        public bool Checked { get; set; }
    }

    public class ExecuteCommandEventArgs : EventArgs
    {
        public ExecuteCommandEventArgs(string id)
        {
            Id = id;
        }

        public string Id { get; }

        /// <summary>
        /// Set by a command that goes on after it returns.
        /// </summary>
        public Task CompletionTask { get; set; }
    }

    public abstract class CommandHandlerBase
    {
        /// <summary>
        /// Makes this handler answer for the command with the given id.
        /// </summary>
        protected void Register(string id)
        {
            CommandBarButton.FromID(id).Handler = this;
        }

        public virtual void OnUpdateUi(string id, UpdateCommandUIEventArgs args)
        {
        }

        public virtual void OnExecuteCommand(ExecuteCommandEventArgs e)
        {
        }
    }

    public class CommandBarControl
    {
        static readonly Dictionary<string, CommandBarControl> _controls = new Dictionary<string, CommandBarControl>();

        /// <summary>
        /// Every control asked for so far, in that order.
        /// </summary>
        public static IEnumerable<CommandBarControl> All { get { return _controls.Values; } }

        protected CommandBarControl(string id)
        {
            Id = id;
        }

        protected static T Get<T>(string id, Func<string, T> create) where T : CommandBarControl
        {
            CommandBarControl c;
            if (!_controls.TryGetValue(id, out c))
                _controls[id] = c = create(id);
            return (T)c;
        }

        public string Id { get; }
        public object Tag { get; set; }
        public bool Enabled { get; private set; } = true;
        public bool Checked { get; private set; }
        internal CommandHandlerBase Handler { get; set; }

        /// <summary>
        /// Asks the handler for the enabled and checked states.
        /// </summary>
        public void UpdateUi()
        {
            if (Handler == null)
                return;
            var args = new UpdateCommandUIEventArgs();
            Handler.OnUpdateUi(Id, args);
            Enabled = args.Enabled;
            Checked = args.Checked;
        }
    }

    public class CommandBarButton : CommandBarControl
    {
        CommandBarButton(string id) : base(id)
        {
        }

        public static CommandBarButton FromID(string id)
        {
            return Get(id, i => new CommandBarButton(i));
        }

        /// <summary>
        /// Runs the command; the task ends when the command's work does.
        /// </summary>
        public Task Execute()
        {
            var e = new ExecuteCommandEventArgs(Id);
            Handler?.OnExecuteCommand(e);
            return e.CompletionTask ?? Task.FromResult(0);
        }
    }

    public class CommandGroupItem
    {
        public string Text { get; set; }
        public object Tag { get; set; }
        public bool Checked { get; set; }
    }

    public class DisplayCommandGroupEventArgs : EventArgs
    {
        public List<CommandGroupItem> Items { get; } = new List<CommandGroupItem>();

        public void AddItem(string text, object tag, bool isChecked)
        {
            Items.Add(new CommandGroupItem { Text = text, Tag = tag, Checked = isChecked });
        }
    }

    public class CommandGroupExecuteCommandEventArgs : EventArgs
    {
        public CommandGroupExecuteCommandEventArgs(object tag)
        {
            Tag = tag;
        }

        public object Tag { get; }
    }

    /// <summary>
    /// A drop-down list of commands that the add-in fills each time it opens.
    /// </summary>
    public class CommandBarButtonGroup : CommandBarControl
    {
        CommandBarButtonGroup(string id) : base(id)
        {
        }

        public static CommandBarButtonGroup FromID(string id)
        {
            return Get(id, i => new CommandBarButtonGroup(i));
        }

        public event EventHandler<DisplayCommandGroupEventArgs> DisplayCommandGroup;
        public event EventHandler<CommandGroupExecuteCommandEventArgs> ExecuteCommand;

        public List<CommandGroupItem> Display()
        {
            var e = new DisplayCommandGroupEventArgs();
            DisplayCommandGroup?.Invoke(this, e);
            return e.Items;
        }

        public void Execute(CommandGroupItem item)
        {
            ExecuteCommand?.Invoke(this, new CommandGroupExecuteCommandEventArgs(item.Tag));
        }
    }

    public class RibbonTab
    {
        public RibbonTab(string caption)
        {
            Caption = caption;
        }

        public string Caption { get; }
    }

    public class RibbonContextTabGroup
    {
        static readonly Dictionary<string, RibbonContextTabGroup> _groups = new Dictionary<string, RibbonContextTabGroup>();

        public static RibbonContextTabGroup FromSelectionType(string selectionType)
        {
            RibbonContextTabGroup g;
            if (!_groups.TryGetValue(selectionType, out g))
                _groups[selectionType] = g = new RibbonContextTabGroup { RibbonTabs = { new RibbonTab(selectionType) } };
            return g;
        }

        public List<RibbonTab> RibbonTabs { get; } = new List<RibbonTab>();
    }

    public enum ThemeColor
    {
        ActiveColor,
        Window
    }

    public class VisualStyle
    {
        public Color GetThemeColor(ThemeColor color)
        {
            return color == ThemeColor.Window ? SystemColors.Window : SystemColors.Highlight;
        }
    }

    public class Window
    {
        static Window _activeWindow;
        bool _visible = true;

        public Window(string id)
        {
            Id = id;
            Caption = id;
        }

        public static Window ActiveWindow
        {
            get { return _activeWindow; }
            set
            {
                _activeWindow = value;
                UIEnvironment.Windows.OnChanged();
            }
        }

        public string Id { get; }
        public string Caption { get; set; }
        public Control Control { get; set; }

        public bool ActiveTab
        {
            get { return ActiveWindow == this; }
            set { if (value) ActiveWindow = this; }
        }

        /// <summary>
        /// Raised when a window that has been added is hidden or shown.
        /// </summary>
        public event EventHandler VisibleChanged;

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                    return;
                _visible = value;
                if (UIEnvironment.Windows.Contains(this))
                {
                    UIEnvironment.Windows.OnChanged();
                    VisibleChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void Close()
        {
            UIEnvironment.Windows.Remove(this);
        }
    }

    public class ToolWindow : Window
    {
        public ToolWindow(string id) : base(id)
        {
        }

        public bool DefaultTabVisibility { get; set; } = true;

        /// <summary>
        /// The stand-in's windows are not on ribbon tabs, so there is nothing to show or hide.
        /// </summary>
        public void SetTabVisibility(string tab, bool visible)
        {
        }
    }

    public class DocumentWindow : Window
    {
        public DocumentWindow(string id, Control control, string caption) : base(id)
        {
            Control = control;
            Caption = caption;
        }
    }

    public class WindowCollection : IEnumerable<Window>
    {
        readonly List<Window> _windows = new List<Window>();

        public event EventHandler Changed;

        /// <summary>
        /// The window with that id, or null.
        /// </summary>
        public Window this[string id] { get { return _windows.FirstOrDefault(w => w.Id == id); } }

        public bool Contains(Window w) { return _windows.Contains(w); }

        public void Add(Window w)
        {
            _windows.Add(w);
            OnChanged();
        }

        public void AddDockedOrTabbed(Window w, DockStyle dock)
        {
            Add(w);
        }

        public void Remove(Window w)
        {
            if (_windows.Remove(w))
                OnChanged();
        }

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerator<Window> GetEnumerator() { return _windows.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// A page of the options dialog; OnOK runs when the dialog is accepted.
    /// </summary>
    public class OptionsPage : UserControl
    {
        public virtual void OnOK()
        {
        }
    }

    public class ApplicationMenu
    {
        public List<Type> OptionsPages { get; } = new List<Type>();

        /// <summary>
        /// Opens the options dialog on the registered page whose type name is the id and "Page".
        /// </summary>
        public void LaunchOptionsPage(string id)
        {
            Type type = OptionsPages.First(t => t.Name == id + "Page");
            using (var page = (OptionsPage)Activator.CreateInstance(type))
            {
                page.Dock = DockStyle.Fill;
                if (ModalDialog.Show("Options", page) == DialogResult.OK)
                    page.OnOK();
            }
        }
    }

    public static class UIEnvironment
    {
        public static List<RibbonContextTabGroup> VisibleRibbonContextualTabs { get; } = new List<RibbonContextTabGroup>();
        public static RibbonTab ActiveRibbonTab { get; set; }
        public static WindowCollection Windows { get; } = new WindowCollection();
        public static ApplicationMenu ApplicationMenu { get; } = new ApplicationMenu();
        public static VisualStyle VisualStyle { get; } = new VisualStyle();

        /// <summary>
        /// The prompt shown in the notification area, or null when it is hidden.
        /// </summary>
        public static string NotificationText { get; private set; }

        public static void ShowNotificationArea(object icon, string text)
        {
            NotificationText = text;
        }

        public static void HideNotificationArea()
        {
            NotificationText = null;
        }

        /// <summary>
        /// Shows the browser that the filter XML names: its browserProvider gives the root nodes
        /// of the window named after the filter's value and "Browser".
        /// </summary>
        public static void RegisterBrowserFilter(string filterXml)
        {
            foreach (XElement type in XElement.Parse(filterXml).Elements("type"))
            {
                string provider = (string)type.Attribute("browserProvider");
                Type providerType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(provider)).First(t => t != null);
                ABBInternal.GUISupport.ToolControlManager.FindBrowserWindow((string)type.Attribute("value") + "Browser").Provider =
                    (ABBInternal.SpecialNodes.IBrowserProvider)Activator.CreateInstance(providerType);
            }
        }
    }

    public static class ProgressPane
    {
        /// <summary>
        /// The progress bar's text, or null when none is shown.
        /// </summary>
        public static string Text { get; private set; }

        public static void SetupProgressBar(string text, bool marquee)
        {
            Text = text;
        }

        public static void RemoveProgressBar()
        {
            Text = null;
        }
    }

    /// <summary>
    /// Loads an add-in from its manifest: the assembly, the buttons' tags and the entry method.
    /// </summary>
    public static class AddInManager
    {
        public static void Load(string manifestPath)
        {
            XElement manifest = XElement.Load(manifestPath);
            string path = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(manifestPath)), (string)manifest.Attribute("assembly"));
            Assembly assembly = Assembly.Load(AssemblyName.GetAssemblyName(path));
            foreach (XElement button in manifest.Elements("button"))
                CommandBarButton.FromID((string)button.Attribute("id")).Tag = (string)button.Attribute("tag");
            string entry = (string)manifest.Attribute("entry");
            int dot = entry.LastIndexOf('.');
            assembly.GetType(entry.Substring(0, dot), true).GetMethod(entry.Substring(dot + 1)).Invoke(null, null);
            Logger.AddMessage("Add-in loaded: " + assembly.GetName().Name);
        }
    }

    /// <summary>
    /// A modal dialog around one control, with OK and Cancel.
    /// </summary>
    static class ModalDialog
    {
        public static DialogResult Show(string caption, Control content)
        {
            using (var form = new Form { Text = caption, Size = new Size(360, 240), StartPosition = FormStartPosition.CenterScreen })
            {
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                form.Controls.Add(content);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                DialogResult result = form.ShowDialog();
                form.Controls.Remove(content);
                return result;
            }
        }
    }
}
