using System.Drawing;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Toolbox;

namespace Brimerel.MethodEditor.Freya
{
  /// <summary>
  /// This is a helper class that keeps functionality common to all canned experiments.
  /// </summary>
  internal abstract class CannedExperiment : UhmrAction, ICannedExperiment
  {
    /// <summary>
    /// This contains the interface which supports all additional functionality not directly related to this class.
    /// </summary>
    private CannedExperimentAdapter m_adapter;

    /// <summary>
    /// This is the default image for the canned experiment.
    /// </summary>
    /// <remarks>This member is used when creating a new ImageManager only.</remarks>
    private Image m_defaultImage;

    /// <summary>
    /// This function is a constructor for the class and it initializes the member variables.
    /// </summary>
    public CannedExperiment( IToolbox toolbox, InstrumentValues instrumentValues, Image defaultImage )
      : base( toolbox, instrumentValues )
    {
      // The image is owned from here on and is disposed with this element, so callers must not
      // dispose or share it.
      m_defaultImage = defaultImage;

      // The adapter receives this instance, so it is created last, after the image field is set.
      m_adapter = new CannedExperimentAdapter( this );
    }

    /// <summary>
    /// This function performs object cleanup when the element is no longer used.
    /// </summary>
    protected override void Dispose( bool disposeEvenManagedStuff )
    {
      if (disposeEvenManagedStuff)
      {
        /*
         * Get rid of the default image.
         */
        Image defaultImage = m_defaultImage;
        // The field is cleared before disposing so a repeated Dispose call finds null and does not
        // dispose the image twice.
        m_defaultImage     = null;
        if(defaultImage!=null)
        {
          defaultImage.Dispose();
        }
      }

      // The base class is always disposed, whether or not managed resources were released here.
      base.Dispose( disposeEvenManagedStuff );
    }

    /// <summary>
    /// This property is the image (that was passed in at construction) and
    /// represents this element in the method tree.
    /// </summary>
    public virtual Image Image
    {
      get
      {
        return m_defaultImage;
      }
    }

    /// <summary>
    /// This property is the image manager for the canned experiment.
    /// </summary>
    /// <returns>An IImageManager reference or null if not set.</returns>
    public IImageManager ImageManagerForAdapter
    {
      get
      {
        return ImageManager;
      }

      set
      {
        // Assigning through this property changes the base class image manager that the adapter
        // reads back.
        ImageManager = value; // base class property.
      }
    }

    /// <summary>
    /// This function paints all additional text defined in a deriviative class.
    /// </summary>
    /// <param name="g">This is the graphic upon which to paint the additional text.</param>
    /// <param name="inner">This contains the full coordinates of the data and text regions (minus the border).</param>
    /// <param name="scale">This specifies the zoom level of the graphic.</param>
    public void PaintTextForAdapter( Graphics g, IArea inner, decimal scale )
    {
      // Gives the adapter access to the protected PaintText so derived classes can add their own
      // text through it.
      PaintText( g, inner, scale );
    }

    /// <summary>
    /// This function is overridden to set some variables used in layout and size
    /// and must be called before the size is calculated and before layout occurs.
    /// </summary>
    /// <param name="upperLeft">This contains the upper-left coordinate of element.</param>
    /// <remarks>This function is overridden.</remarks>
    public override void Layout( IPosition upperLeft )
    {
      // The adapter must prepare its layout values before the base layout runs, because the base
      // layout computes the size from them.
      m_adapter.PrepareLayout();
      base.Layout( upperLeft );
    }

    /// <summary>
    /// This function create a new image manager for this element.
    /// </summary>
    /// <param name="size">This contains the size upon exit.</param>
    /// <remarks>This function is overridden from the base class.</remarks>
    protected override void CreateNewImageManager( ISpan size )
    {
      // Image manager creation is passed to the adapter instead of the base class, which keeps the
      // default image in use.
      m_adapter.CreateNewImageManager(size);
    }

    /// <summary>
    /// This function performs no operation and must be implemented within a derived class
    /// to provide the actual functionality.
    /// </summary>
    /// <param name="g">This is the graphic upon which to paint the text.</param>
    /// <param name="inner">This contains the full coordinates of the data and text regions (minus the border).</param>
    /// <param name="scale">This specifies the zoom level of the graphic.</param>
    /// <remarks>This function is overridden.</remarks>
    protected override void PaintText( Graphics g, IArea inner, decimal scale )
    {
    }
    
    /// <summary>
    /// This function paints the time-line contribution for this node and this node only.
    /// </summary>
    /// <param name="g">This is the graphic upon which to have the time-line painted.</param>
    /// <param name="node">This is the activity node for whom we will paint.</param>
    /// <param name="region">This contains the region of which this activity node is assigned to paint in.</param>
    /// <param name="scale">This specifies the zoom level of the graphic.</param>
    /// <remarks>This function is overridden from the base class.</remarks>
    public override void PaintItem( Graphics g, IActivityNode node, Region region, decimal scale )
    {
      // Time-line painting is handled by the adapter alone; the base implementation is not called.
      m_adapter.PaintItem( g, node, region, scale );
    }
  }
}
