// Stand-in for the method editor host's library Brimerel.MethodEditor.Link (with .Data and .Management):
// plain types that let the plug-in run outside the method editor.
using System;
using System.Collections.Generic;
using System.Drawing;
using Brimerel.MethodEditor.Link.Data;

namespace Brimerel.MethodEditor.Link
{
  /// <summary>A node of the method tree.</summary>
  public interface INode
  {
  }

  /// <summary>A node that takes part in a method and tells its changes.</summary>
  public interface IAction : INode
  {
    /// <summary>Raised when a value of the node changes.</summary>
    event EventHandler ContentChanged;
  }

  /// <summary>A segment of the method, the place where experiments are dropped.</summary>
  public interface ISegment : IAction
  {
  }

  /// <summary>A template node.</summary>
  public interface ITemplate : IAction
  {
  }

  /// <summary>A node drawn in the method timeline.</summary>
  public interface IActivityNode
  {
  }

  /// <summary>The visual state of a node icon.</summary>
  public interface INodeVisualState
  {
  }

  /// <summary>An entry of the toolbox.</summary>
  public interface INodeInfo
  {
    /// <summary>The prototype node of the entry.</summary>
    INode Node { get; }
  }

  /// <summary>A position in the timeline.</summary>
  public interface IPosition
  {
    /// <summary>The horizontal coordinate.</summary>
    decimal X { get; }
    /// <summary>The vertical coordinate.</summary>
    decimal Y { get; }
  }

  /// <summary>A size in the timeline; it is filled in by whoever creates an image manager.</summary>
  public interface ISpan
  {
    /// <summary>The width.</summary>
    decimal Width { get; set; }
    /// <summary>The height.</summary>
    decimal Height { get; set; }
  }

  /// <summary>An area in the timeline, given by its horizontal and vertical ranges.</summary>
  public interface IArea
  {
    /// <summary>The horizontal range.</summary>
    IRange RangeX { get; set; }
    /// <summary>The vertical range.</summary>
    IRange RangeY { get; set; }
  }

  /// <summary>Holds the image with which a node is drawn.</summary>
  public interface IImageManager
  {
    /// <summary>The image.</summary>
    Image Image { get; }
    /// <summary>The size at which the image is drawn.</summary>
    ISpan Size { get; }
  }

  /// <summary>A plain position.</summary>
  public class Position : IPosition
  {
    /// <summary>Creates the position.</summary>
    public Position(decimal x, decimal y) { X = x; Y = y; }
    /// <inheritdoc />
    public decimal X { get; private set; }
    /// <inheritdoc />
    public decimal Y { get; private set; }
  }

  /// <summary>A plain size.</summary>
  public class Span : ISpan
  {
    /// <summary>Creates the size.</summary>
    public Span(decimal width, decimal height) { Width = width; Height = height; }
    /// <inheritdoc />
    public decimal Width { get; set; }
    /// <inheritdoc />
    public decimal Height { get; set; }
  }

  /// <summary>A plain area.</summary>
  public class Area : IArea
  {
    /// <summary>Creates an empty area.</summary>
    public Area() { RangeX = new Range(0, 0); RangeY = new Range(0, 0); }
    /// <inheritdoc />
    public IRange RangeX { get; set; }
    /// <inheritdoc />
    public IRange RangeY { get; set; }
    /// <summary>The area as a rectangle at the given zoom level.</summary>
    public RectangleF ToRectangle(decimal scale)
    {
      return new RectangleF((float)(RangeX.Start * scale), (float)(RangeY.Start * scale), (float)(RangeX.Width * scale), (float)(RangeY.Width * scale));
    }
  }

  /// <summary>A plain image manager.</summary>
  public class ImageManager : IImageManager
  {
    /// <summary>Creates the image manager.</summary>
    public ImageManager(Image image, ISpan size) { Image = image; Size = size; }
    /// <inheritdoc />
    public Image Image { get; private set; }
    /// <inheritdoc />
    public ISpan Size { get; private set; }
  }

  /// <summary>An entry of the list of changes and errors that is shown to the user.</summary>
  public class Cfr21Entry
  {
    /// <summary>The kinds of entries.</summary>
    [Flags]
    public enum Type
    {
      /// <summary>No entry.</summary>
      None = 0,
      /// <summary>A feature that is not available.</summary>
      Feature = 1,
      /// <summary>A setting that was changed.</summary>
      SettingChange = 2
    }

    /// <summary>Creates the entry.</summary>
    public Cfr21Entry(Type kind, string name, string oldValue, string newValue)
    {
      Kind = kind; Name = name; OldValue = oldValue; NewValue = newValue;
    }
    /// <summary>The kind of the entry.</summary>
    public Type Kind { get; private set; }
    /// <summary>The name of the setting or feature.</summary>
    public string Name { get; private set; }
    /// <summary>The value before.</summary>
    public string OldValue { get; private set; }
    /// <summary>The value now, or the error.</summary>
    public string NewValue { get; private set; }
    /// <inheritdoc />
    public override string ToString() { return Name + ": " + OldValue + " -> " + NewValue; }
  }

  /// <summary>How collision energies are given.</summary>
  public enum CollisionEnergyMode
  {
    /// <summary>Normalized collision energies.</summary>
    Normalized,
    /// <summary>Absolute collision energies in eV.</summary>
    Absolute
  }

  /// <summary>The kinds of description texts of a node.</summary>
  public enum DescriptionType
  {
    /// <summary>A short summary.</summary>
    Summary,
    /// <summary>The full description.</summary>
    Full,
    /// <summary>The caption.</summary>
    Caption,
    /// <summary>The tooltip.</summary>
    Tooltip,
    /// <summary>The text in the method tree.</summary>
    Tree
  }

  /// <summary>Elements of the editor.</summary>
  [Flags]
  public enum EditorElements
  {
    /// <summary>The mass list table.</summary>
    MassListTable = 0x1,
    /// <summary>The mass calibration information.</summary>
    MassCalibrationInfo = 0x10,
    /// <summary>The isolation information.</summary>
    IsolationInfo = 0x20,
    /// <summary>The detector mode.</summary>
    DetectorMode = 0x40
  }

  /// <summary>Properties of the instrument for the editor.</summary>
  [Flags]
  public enum EditorProperties
  {
    /// <summary>None.</summary>
    None = 0,
    /// <summary>The instrument is loaded when a method is generated.</summary>
    IsLoadedAtGeneration = 1
  }

  /// <summary>How a summary is shown.</summary>
  public enum SummaryMode
  {
    /// <summary>The plain summary.</summary>
    Standard
  }

  /// <summary>The parts of a table column text.</summary>
  public enum TableColumnText
  {
    /// <summary>The full header.</summary>
    FullText,
    /// <summary>The short header.</summary>
    ShortText,
    /// <summary>The tooltip.</summary>
    ToolTip
  }

  /// <summary>The columns of the tables.</summary>
  [Flags]
  public enum TableField
  {
    /// <summary>No column.</summary>
    None = 0,
    /// <summary>The activation type.</summary>
    ActivationType = 1,
    /// <summary>The activation energy.</summary>
    ActivationEnergy = 2
  }
}

namespace Brimerel.MethodEditor.Link.Data
{
  /// <summary>Copies the values of an object into another.</summary>
  public interface ICopyTo<T>
  {
    /// <summary>Copies the values into o.</summary>
    void CopyTo(T o);
  }

  /// <summary>A range of values.</summary>
  public interface IRange
  {
    /// <summary>The start.</summary>
    decimal Start { get; set; }
    /// <summary>The end.</summary>
    decimal End { get; set; }
    /// <summary>The width, end less start.</summary>
    decimal Width { get; }
    /// <summary>Raised when start or end really changes.</summary>
    event EventHandler Changed;
    /// <summary>Sets start and end.</summary>
    void Set(decimal start, decimal end);
    /// <summary>Takes start and end of another range.</summary>
    void Set(IRange source);
  }

  /// <summary>A plain range.</summary>
  public class Range : IRange
  {
    private decimal m_start;
    private decimal m_end;

    /// <summary>Creates the range.</summary>
    public Range(decimal start, decimal end) { m_start = start; m_end = end; }
    /// <inheritdoc />
    public event EventHandler Changed;
    /// <inheritdoc />
    public decimal Start { get { return m_start; } set { Set(value, m_end); } }
    /// <inheritdoc />
    public decimal End { get { return m_end; } set { Set(m_start, value); } }
    /// <inheritdoc />
    public decimal Width { get { return m_end - m_start; } }
    /// <inheritdoc />
    public void Set(IRange source) { Set(source.Start, source.End); }
    /// <inheritdoc />
    public void Set(decimal start, decimal end)
    {
      if (start == m_start && end == m_end) return;
      m_start = start;
      m_end = end;
      if (Changed != null) Changed(this, EventArgs.Empty);
    }
  }
}

namespace Brimerel.MethodEditor.Link.Management
{
  using Brimerel.MethodEditor.Link.Toolbox;

  /// <summary>A factory of toolbox entries for one instrument.</summary>
  public interface IFactory
  {
    /// <summary>The instrument name.</summary>
    string Name { get; }
    /// <summary>The toolbox entries.</summary>
    IList<INodeInfo> GetNodes();
    /// <summary>The toolbox.</summary>
    IToolbox Toolbox { get; set; }
  }

  /// <summary>Gives the factories of a plug-in.</summary>
  public interface IFactoryProvider
  {
    /// <summary>The factories.</summary>
    IList<IFactory> MethodEditorFactories { get; }
  }
}
