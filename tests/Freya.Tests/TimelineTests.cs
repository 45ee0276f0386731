/*
 * Paints experiments onto a 400 by 100 white bitmap and checks which pixels changed. Paint lays
 * out the node at the given x, with y at 10, and paints it at scale 1. Painted is true for any
 * pixel that is not white. The tests check that a canned experiment's image stays inside its
 * bounds, that the TopN child paints nothing, and that the TopN image changes with the loop count.
 */
using System.Drawing;
using System.Linq;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Xunit;

namespace Freya.Tests
{
  public class TimelineTests
  {
    private static Bitmap Paint(PrometheusAction node, decimal x)
    {
      Bitmap bitmap = new Bitmap(400, 100);
      using (Graphics g = Graphics.FromImage(bitmap))
      {
        g.Clear(Color.White);
        node.Layout(new Position(x, 10));
        node.PaintItem(g, node, new Region(), 1m);
      }
      return bitmap;
    }

    private static bool Painted(Bitmap bitmap, int x, int y) { return bitmap.GetPixel(x, y).ToArgb() != Color.White.ToArgb(); }

    [Fact]
    public void CannedExperimentPaintsItsImageInsideItsBoundsAndTheChildNothing()
    {
      Host host = new Host();
      PrometheusAction topN = host.Add(Host.TopN);
      Bitmap bitmap = Paint(host.Add(Host.FullMs), 100);
      // With the Full MS experiment placed at x 100 and y 10, pixels at (101, 11) and (194, 40)
      // are painted. Pixels at x 99 and x 197, and at (150, 43) below, stay white.
      Assert.True(Painted(bitmap, 101, 11));
      Assert.True(Painted(bitmap, 194, 40));
      Assert.False(Painted(bitmap, 99, 11));
      Assert.False(Painted(bitmap, 197, 11));
      Assert.False(Painted(bitmap, 150, 43));

      PrometheusAction child = (PrometheusAction)topN.Children[0];
      bitmap = Paint(child, 100);
      // The non-public Bounds is read by reflection. For the child, its RangeX starts at -1, and
      // no pixel in row 20 is painted.
      Assert.Equal(-1m, ((IArea)child.GetType().GetProperty("Bounds", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(child)).RangeX.Start);
      Assert.DoesNotContain(Enumerable.Range(0, 400), x => Painted(bitmap, x, 20));
    }

    [Fact]
    public void TopNImageFollowsItsLoopCount()
    {
      Host host = new Host();
      PrometheusAction topN = host.Add(Host.TopN);
      ICannedExperiment canned = (ICannedExperiment)topN;
      object childView = Grid.View((PrometheusAction)topN.Children[0]);
      Image many = canned.Image;
      Grid.Set(childView, "Loop count", "1");
      Image one = canned.Image;
      Assert.NotSame(many, one);
      Assert.NotEqual(((Bitmap)many).GetPixel(0, 0), ((Bitmap)one).GetPixel(0, 0));
      Grid.Set(childView, "Loop count", "5");
      // Going back to a loop count of 5, the TopN default, returns the same image instance as the
      // first read. The image for that count is reused, not built again.
      Assert.Same(many, canned.Image);
    }
  }
}
