/*
 * Checks that GetRegistryView returns the 32-bit view whenever it is forced, and otherwise the
 * view matching this test process's own bitness.
 */
namespace BelneLia.ASWXL.Tests {
  using System;
  using Microsoft.Win32;
  using Xunit;

  public class ASWRegUtilTests {
    [Fact]
    public void AForced32BitViewWinsOverTheProcessBitness() {
      Assert.Equal(RegistryView.Registry32, ASWRegUtil.GetRegistryView(true));
      var own = Environment.Is64BitProcess ? RegistryView.Registry64 : RegistryView.Registry32;
      Assert.Equal(own, ASWRegUtil.GetRegistryView(false));
    }
  }
}
