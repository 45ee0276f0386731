// Stand-in for the method editor's window (the host program): it loads the plug-in and does the host's
// part of each job, and no more.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Brimerel.MethodEditor.Freya;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Reporter;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Management;
using Brimerel.MethodEditor.Link.Toolbox;

namespace Brimerel.MethodEditor.Host
{
  /// <summary>The example host window.</summary>
  internal class MainForm : Form
  {
    private readonly UhmrValues m_values = new UhmrValues(string.Empty, null);
    private readonly MethodDocument m_method;
    private readonly object m_settings;
    private readonly ListBox m_templates = new ListBox { Dock = DockStyle.Top, Height = 80 };
    private readonly TreeView m_tree = new TreeView { Dock = DockStyle.Fill, ImageList = new ImageList { ImageSize = new Size(24, 12) } };
    private readonly PropertyGrid m_grid = new PropertyGrid { Dock = DockStyle.Fill };
    private readonly Panel m_timeline = new Panel { Dock = DockStyle.Bottom, Height = 80, BackColor = Color.White };
    private bool m_changePending;
    private readonly TextBox m_report = new TextBox { Dock = DockStyle.Right, Width = 380, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };

    /// <summary>Loads the plug-in and builds the window.</summary>
    public MainForm()
    {
      MethodToolbox toolbox = new MethodToolbox(m_values);
      List<INodeInfo> nodes = new List<INodeInfo>();
      foreach (IFactory factory in Factories.Get().SelectMany(p => p.MethodEditorFactories))
      {
        factory.Toolbox = toolbox;
        nodes.AddRange(factory.GetNodes());
      }
      m_method = new MethodDocument(toolbox, nodes);
      m_settings = m_values.GetSegmentSettingsUi(0, null);
      foreach (ToolTemplate template in nodes.OfType<ToolTemplate>()) m_templates.Items.Add(new Item(((PrometheusAction)template.Node).PublicName, template));
      m_templates.SelectedIndex = 0;

      Text = "Method editor (example host) - " + m_values.InstrumentNameUi;
      Size = new Size(1150, 700);
      FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
      buttons.Controls.Add(Button("Add experiment", delegate { m_method.Add(((Item)m_templates.SelectedItem).Tool); Changed(); }));
      buttons.Controls.Add(Button("Save...", delegate { Save(); }));
      buttons.Controls.Add(Button("Open...", delegate { Open(); }));
      Panel left = new Panel { Dock = DockStyle.Left, Width = 260 };
      left.Controls.Add(m_tree);
      left.Controls.Add(m_templates);
      Controls.Add(m_grid);
      Controls.Add(new Splitter { Dock = DockStyle.Right });
      Controls.Add(m_report);
      Controls.Add(left);
      Controls.Add(m_timeline);
      Controls.Add(buttons);
      m_tree.AfterSelect += (sender, e) => m_grid.SelectedObject = e.Node.Tag is PrometheusAction ? ((PrometheusAction)e.Node.Tag).PropertyContent : e.Node.Tag;
      m_grid.PropertyValueChanged += NodeChanged;
      m_timeline.Paint += PaintTimeline;
      Changed();
    }

    /// <summary>An entry of the template list.</summary>
    private class Item
    {
      public Item(string text, INodeInfo tool) { Text = text; Tool = tool; }
      public string Text { get; private set; }
      public INodeInfo Tool { get; private set; }
      public override string ToString() { return Text; }
    }

    private static Button Button(string text, EventHandler click)
    {
      Button ret_val = new Button { Text = text, AutoSize = true };
      ret_val.Click += click;
      return ret_val;
    }

    /// <summary>Shows the method anew once the grid's edit is over.</summary>
    private void NodeChanged(object sender, EventArgs e)
    {
      if (m_changePending) return;
      m_changePending = true;
      BeginInvoke(new Action(Changed));
    }

    /// <summary>Shows the method tree, the timeline, the report and the summary anew.</summary>
    private void Changed()
    {
      m_changePending = false;
      object selected = m_tree.SelectedNode != null ? m_tree.SelectedNode.Tag : null;
      m_tree.Nodes.Clear();
      m_tree.ImageList.Images.Clear();
      TreeNode settings = m_tree.Nodes.Add("Global settings");
      settings.Tag = m_settings;
      foreach (PrometheusAction node in m_method.Experiments) m_tree.Nodes.Add(TreeNode(node));
      m_tree.ExpandAll();
      m_tree.SelectedNode = m_tree.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).FirstOrDefault(n => n.Tag == selected) ?? settings;
      m_grid.Refresh();
      m_timeline.Invalidate();

      StringBuilder report = new StringBuilder();
      foreach (PrometheusAction node in m_method.Experiments)
      {
        TextReporter reporter = new TextReporter();
        reporter.Report(node);
        report.AppendLine(node.PublicName).AppendLine("  " + string.Join(Environment.NewLine + "  ", reporter.Lines)).AppendLine();
      }
      report.AppendLine("Global settings");
      m_values.Summarize(0, report, CultureInfo.CurrentCulture, SummaryMode.Standard, 2);
      List<Cfr21Entry> changes = new List<Cfr21Entry>();
      m_values.GetStorageState(0, Cfr21Entry.Type.Feature | Cfr21Entry.Type.SettingChange, changes, Cfr21Entry.Type.None);
      report.AppendLine().AppendLine("Changes").AppendLine("  " + string.Join(Environment.NewLine + "  ", changes));
      m_report.Text = report.ToString();
    }

    private TreeNode TreeNode(PrometheusAction node)
    {
      TreeNode ret_val = new TreeNode(node.Get(DescriptionType.Tree)) { Tag = node };
      node.ContentChanged -= NodeChanged;
      node.ContentChanged += NodeChanged;
      ICannedExperiment canned = node as ICannedExperiment;
      if (canned != null && canned.Image != null)
      {
        m_tree.ImageList.Images.Add(canned.Image);
        ret_val.ImageIndex = ret_val.SelectedImageIndex = m_tree.ImageList.Images.Count - 1;
      }
      foreach (PrometheusAction child in node.Children) ret_val.Nodes.Add(TreeNode(child));
      return ret_val;
    }

    /// <summary>Lays out and paints the experiments one after another.</summary>
    private void PaintTimeline(object sender, PaintEventArgs e)
    {
      decimal x = 10;
      foreach (PrometheusAction node in m_method.AllNodes())
      {
        node.Layout(new Position(x, 10));
        node.PaintItem(e.Graphics, node, e.Graphics.Clip, 1m);
        if (node.Parent != null) continue;
        e.Graphics.DrawString(node.Get(DescriptionType.Tree), Font, Brushes.Black, (float)x, 48);
        x += 110;
      }
    }

    private void Save()
    {
      using (SaveFileDialog dialog = new SaveFileDialog { Filter = "Methods (*.xml)|*.xml" })
      {
        if (dialog.ShowDialog(this) == DialogResult.OK) m_method.Save(dialog.FileName);
      }
    }

    private void Open()
    {
      using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Methods (*.xml)|*.xml" })
      {
        if (dialog.ShowDialog(this) != DialogResult.OK) return;
        try
        {
          m_method.Open(dialog.FileName);
        }
        catch (Exception error)
        {
          MessageBox.Show(this, error.Message, "The method cannot be opened");
        }
        Changed();
      }
    }

    /// <summary>Starts the window.</summary>
    [STAThread]
    private static void Main()
    {
      Application.EnableVisualStyles();
      Application.Run(new MainForm());
    }
  }
}
