using System;
using Brimerel.MethodEditor.Link.PropertyGrids;

namespace Brimerel.MethodEditor.Freya
{
  /// <summary>
  /// This class is replaced a text matching request with a numeric matching one for labeling.
  /// </summary>
  public class RangeReplacement : IRangeReplacement
  {
    /// <summary>
    /// This is the range tag name.
    /// </summary>
    private string m_name;

    /// <summary>
    /// This is the compare type.
    /// </summary>
    private StringComparison m_comparer;

    /// <summary>
    /// This is the start of the range.
    /// </summary>
    private decimal m_start;

    /// <summary>
    /// This is the end of the range.
    /// </summary>
    private decimal m_end;

    /// <summary>
    /// This is the distance mode.
    /// </summary>
    private bool m_matchDistance;

    /// <summary>
    /// This function constructs the <see cref="T:RangeReplacement"/> class.
    /// </summary>
    /// <param name="name">The range category name.</param>
    /// <param name="start">The inclusive start of the range.</param>
    /// <param name="end">The inclusive end of the range.</param>
    /// <param name="matchDistance">This flag specifies a "between range" or "near distance" comparison.</param>
    /// <param name="comparer">The instance in which we compare our labels.</param>
    /// <remarks>
    /// We make this class internal so that it is instantiated only by the module which 
    /// supposedly provides range values known to that module only.
    /// </remarks>
    internal RangeReplacement( string name, decimal start, decimal end, bool matchDistance=false, StringComparison comparer = StringComparison.CurrentCultureIgnoreCase)
    {
      // The values are fixed at construction and only read afterwards; start and end are stored as
      // given, with no check that start is not greater than end.
      m_name          = name;
      m_comparer      = comparer;
      m_start         = start;
      m_end           = end;
      m_matchDistance = matchDistance;
    }

    #region IRangeReplacement Members

    /// <summary>
    /// Gets the range tag.
    /// </summary>
    public string Name
    {
      get { return m_name; }
    }

    /// <summary>
    /// Gets the name comparer.
    /// </summary>
    public StringComparison NameComparer
    {
      get { return m_comparer; }
    }

    /// <summary>
    /// Gets the start range.
    /// </summary>
    public decimal Start
    {
      get { return m_start; }
    }

    /// <summary>
    /// Gets the end range.
    /// </summary>
    public decimal End
    {
      get { return m_end; }
    }

    /// <summary>
    /// Gets the match distance compare mode.
    /// </summary>
    public bool MatchDistance
    {
      get { return m_matchDistance; }
    }

    #endregion
  }
}
