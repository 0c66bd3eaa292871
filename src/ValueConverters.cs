/*
 * Two WPF value converters present a NumBits value in the view, one as a text label and one as a
 * colour. Both work one way only and throw if asked to convert back or to produce a different
 * target type.
 */
namespace BelneLia.ASWXL {
  using System;
  using System.Globalization;
  using System.Windows.Data;
  using System.Windows.Media;

  [ValueConversion(typeof(NumBits), typeof(String))]
  public class ConvNumBitsToString : IValueConverter {

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      // Only a string target is accepted; binding to any other target type throws.
      if (targetType != typeof(System.String)) {
        throw new InvalidOperationException("The target must be an object (string)");
      }
      string result = string.Empty;
      // A value outside the three handled members yields an empty string.
      switch ((NumBits)value) {
      case NumBits.Bits32:
        result = "32 bit";
        break;
      case NumBits.Bits64:
        result = "64 bit";
        break;
      case NumBits.Unknown:
        result = "NONE DETECTED";
        break;
      }
      return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new Exception("Convert back from string to NumBits not valid");
    }
  }

  [ValueConversion(typeof(NumBits), typeof(Brush))]
  public class ConvNumBitsToBrush : IValueConverter {

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      if (targetType != typeof(System.Windows.Media.Brush)) {
        throw new InvalidOperationException("The target must be a Brush");
      }
      // Blue is the default, so every value except Unknown, which turns red, shows blue.
      SolidColorBrush result = Brushes.Blue;
      switch ((NumBits)value) {
      case NumBits.Unknown:
        result = Brushes.Red;
        break;
      }
      return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new Exception("Convert back from Brush to NumBits not valid");
    }
  }
}
