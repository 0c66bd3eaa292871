/*
 * Reads Strings.resx from the test output folder and expects 18 data entries. It checks that
 * TranslateExtension returns each entry's value for its key and gives back an unknown key
 * unchanged.
 */
namespace BelneLia.ASWXL.Tests {
  using System;
  using System.IO;
  using System.Linq;
  using System.Xml.Linq;
  using Xunit;

  public class StringsTests {
    [Fact]
    public void TranslateGivesTheResxTextAndTheKeyForAnUnknownOne() {
      var data = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Strings.resx")).Root.Elements("data").ToList();
      Assert.Equal(18, data.Count);
      foreach (var entry in data) {
        var key = (string)entry.Attribute("name");
        Assert.Equal((string)entry.Element("value"), new TranslateExtension(key).ProvideValue(null));
      }
      Assert.Equal("ASW_NoSuchKey", new TranslateExtension("ASW_NoSuchKey").ProvideValue(null));
    }
  }
}
