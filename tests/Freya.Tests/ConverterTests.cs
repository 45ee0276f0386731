/*
 * Checks how the grid reads and shows three values of a node's view: the normalized and absolute
 * collision energies and the charge exclusion mask. Each test adds an experiment to a fresh Host,
 * or takes the first child of a Top-N one. It then uses Grid.Set and Grid.Get on the node's view
 * and compares the node's own properties. Values out of range or count are expected to throw
 * ArgumentException, and text that does not parse FormatException.
 */
using System;
using System.Linq;
using Brimerel.MethodEditor.Generic;
using Xunit;

namespace Freya.Tests
{
  public class ConverterTests
  {
    [Fact]
    public void NormalizedCollisionEnergyTakesAtMostOneEnergyOrOff()
    {
      Host host = new Host();
      PrometheusAction child = (PrometheusAction)host.Add(Host.TopN).Children[0];
      object view = Grid.View(child);

      // A bare number is stored as a normalized energy and shown back with one decimal.
      Grid.Set(view, "HCD (N)CE", "35");
      Assert.Equal(new[] { 35.0m }, child.HcdEnergies.ToArray());
      Assert.Equal(CollisionEnergies.EnergyType.Normalized, child.HcdEnergies.Type);
      Assert.Equal("35.0", Grid.Get(view, "HCD (N)CE"));
      // Both "-" and "Off" empty the energy list, which then shows as "Off".
      Grid.Set(view, "HCD (N)CE", "-");
      Assert.Equal(0, child.HcdEnergies.Count);
      Assert.Equal("Off", Grid.Get(view, "HCD (N)CE"));
      Grid.Set(view, "HCD (N)CE", "Off");
      Assert.Equal(0, child.HcdEnergies.Count);

      // 400 is out of range, two energies are one too many, and the unit V is not read for this
      // row.
      Assert.ThrowsAny<ArgumentException>(() => Grid.Set(view, "HCD (N)CE", "400"));
      Assert.ThrowsAny<ArgumentException>(() => Grid.Set(view, "HCD (N)CE", "30, 40"));
      Assert.ThrowsAny<FormatException>(() => Grid.Set(view, "HCD (N)CE", "30 V"));
    }

    [Fact]
    public void AbsoluteCollisionEnergyTakesExactlyOneEnergy()
    {
      Host host = new Host();
      PrometheusAction aif = host.Add(Host.Aif);
      object view = Grid.View(aif);

      Grid.Set(view, "HCD CE", "20 eV");
      Assert.Equal(new[] { 20.0m }, aif.HcdEnergies.ToArray());
      Assert.Equal(CollisionEnergies.EnergyType.Absolute, aif.HcdEnergies.Type);
      Assert.Equal("20.0 eV", Grid.Get(view, "HCD CE"));
      Grid.Set(view, "HCD CE", "25");
      Assert.Equal(CollisionEnergies.EnergyType.Absolute, aif.HcdEnergies.Type);

      Assert.ThrowsAny<ArgumentException>(() => Grid.Set(view, "HCD CE", ""));
      Assert.ThrowsAny<ArgumentException>(() => Grid.Set(view, "HCD CE", "0.5 eV"));
      Assert.Equal(25m, aif.HcdEnergies[0]);
    }

    [Fact]
    public void ChargeExclusionMaskShowsAsChargesAndReadsBack()
    {
      Host host = new Host();
      PrometheusAction child = (PrometheusAction)host.Add(Host.TopN).Children[0];
      object view = Grid.View(child);

      Assert.Equal("―", Grid.Get(view, "Charge exclusion"));
      Grid.Set(view, "Charge exclusion", "1, 3, 30");
      // Charge z sets bit z-1, so 1, 3 and 30 give 1 | 4 | 1 << 29 and read back as the same list.
      Assert.Equal(1 | 4 | (1 << 29), child.ChargeExclusionMask);
      Assert.Equal("1, 3, 30", Grid.Get(view, "Charge exclusion"));

      // After both refusals the mask keeps the last accepted charges.
      Assert.ThrowsAny<ArgumentException>(() => Grid.Set(view, "Charge exclusion", "31"));
      Assert.ThrowsAny<FormatException>(() => Grid.Set(view, "Charge exclusion", "two"));
      Assert.Equal("1, 3, 30", Grid.Get(view, "Charge exclusion"));
    }
  }
}
