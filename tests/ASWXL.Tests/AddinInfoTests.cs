/*
 * Tests add-in entries: enabling one vendor version turns off that product's other versions and
 * marks both dirty, a reset undoes it, and the load-behavior text and registry location show as
 * expected.
 */
namespace BelneLia.ASWXL.Tests {
  using System.Collections.ObjectModel;
  using Xunit;

  public class AddinInfoTests {
    /// <summary>
    /// Builds a vendor entry whose two connect names and display name carry the version, so entries
    /// of one product differ only by version.
    /// </summary>
    private static BravilioAddinInfo Vendor(string version, string product, bool loadAddin) {
      return new BravilioAddinInfo(false, "Loader.Connect." + version, "Loader.LMConnect." + version, product + " " + version,
                                   "desc", string.Empty, AddinLoadBehavior.LoadAtStartup, loadAddin, product);
    }

    [Fact]
    public void SwitchingOneVersionOnSwitchesTheProductsOtherVersionsOff() {
      var v11 = Vendor("V11", "Calculator", true);
      var v12 = Vendor("V12", "Calculator", false);
      var other = Vendor("V1", "Workbook", true);
      var lst = new ObservableCollection<BravilioAddinInfo> { v11, v12, other };
      // Every entry points at the shared list, which switching off sibling versions is expected to
      // go through.
      foreach (var addin in lst) {
        addin.ParentLst = lst;
      }

      v12.LoadAddin = true;

      Assert.False(v11.LoadAddin);
      Assert.True(other.LoadAddin);
      Assert.True(v11.IsDirty);
      Assert.True(v12.IsDirty);
      Assert.False(other.IsDirty);
      // The test expects code 3 for the entry switched on and 2 for the one switched off, though
      // both were built with LoadAtStartup.
      Assert.Equal(3, v12.LoadBehaviorRegCode);
      Assert.Equal(2, v11.LoadBehaviorRegCode);

      // Resetting v11 is expected to roll back the whole product: v12 goes off again and neither
      // entry stays dirty.
      v11.ResetLoadAddinValue(true);

      Assert.False(v12.LoadAddin);
      Assert.False(v11.IsDirty);
      Assert.False(v12.IsDirty);
    }

    [Theory]
    [InlineData(AddinLoadBehavior.NotSetYet, true, "--")]
    [InlineData(AddinLoadBehavior.DoNotLoadAuto, false, "Do not load (Disabled)")]
    [InlineData(AddinLoadBehavior.LoadAtStartup, true, "Load at startup (Enabled)")]
    [InlineData(AddinLoadBehavior.LoadOnDemand, false, "Load on demand (Disabled)")]
    [InlineData(AddinLoadBehavior.LoadFirstTimeThenOnDemand_Connect, true, "Load first time on demand (Enabled)")]
    [InlineData(AddinLoadBehavior.LoadFirstTimeThenOnDemand_ShellExt, true, " (Enabled)")]
    public void LoadBehaviorDescNamesTheBehaviorAndWhetherItIsEnabled(AddinLoadBehavior behavior, bool active, string expected) {
      var addin = new AddinInfo(false, "Other.Connect", "Other", "desc", string.Empty, behavior, active);
      Assert.Equal(expected, addin.LoadBehaviorDesc);
    }

    [Fact]
    public void RegistryLocationFollowsTheHiveExceptForVendorEntries() {
      var addin = new AddinInfo();
      Assert.Equal("--", addin.RegistryLocation);
      addin.IsLM = true;
      Assert.Equal("Local machine", addin.RegistryLocation);
      addin.IsLM = false;
      Assert.Equal("Current user", addin.RegistryLocation);

      // A vendor entry reports Current user even after IsLM is set to true.
      var vendor = Vendor("V12", "Calculator", false);
      vendor.IsLM = true;
      Assert.Equal("Current user", vendor.RegistryLocation);
    }
  }
}
