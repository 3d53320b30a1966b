/*
 * Converts an EPoiPicto value into a vertical three-stop LinearGradientBrush. Each category maps
 * to a base color and a highlight color, both parsed from hex strings by a ColorConverter. The
 * class follows the same shared-instance pattern as the other converters: a private constructor, a
 * static Instance, a ProvideValue that returns that instance and a pass-through ConvertBack.
 * Categories without a case, such as NetworkInfo and NetworkMobilité, keep default(Color) for both
 * colors and so produce a transparent brush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Veldedor.Core.Model;

namespace Veldedor.Core.Helpers
{
    public class EPoiPictoToGradientConverter : MarkupExtension, IValueConverter
    {
        #region private static readonly

        private static readonly EPoiPictoToGradientConverter _instance = new EPoiPictoToGradientConverter();

        #endregion

        #region Constructor
        public static EPoiPictoToGradientConverter Instance
        {
            get
            {
                return _instance;
            }
        }

        private EPoiPictoToGradientConverter() { }

        #endregion

        #region Public functions

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) { return null; };
            EPoiPicto ValueParsed = (EPoiPicto)value;
            ColorConverter converter = new ColorConverter();
            Color firstColorRGB = new Color();
            Color lastColorRGB = new Color();

            switch (ValueParsed)
            {
                case EPoiPicto.Economie:
                    firstColorRGB = (Color)converter.ConvertFrom("#876BC6");
                    lastColorRGB = (Color)converter.ConvertFrom("#E2B9F1");
                    break;
                case EPoiPicto.Equipement:
                    firstColorRGB = (Color)converter.ConvertFrom("#1CACE4");
                    lastColorRGB = (Color)converter.ConvertFrom("#35FFFE");
                    break;
                case EPoiPicto.Logement:
                    firstColorRGB = (Color)converter.ConvertFrom("#A0AE00");
                    lastColorRGB = (Color)converter.ConvertFrom("#ffff17");
                    break;
                case EPoiPicto.Mobilité:
                    firstColorRGB = (Color)converter.ConvertFrom("#F5B84F");
                    lastColorRGB = (Color)converter.ConvertFrom("#FFFD88");
                    break;
                // ANRU, OIN and Info share the same color pair, so all three render identically.
                case EPoiPicto.ANRU:
                    firstColorRGB = (Color)converter.ConvertFrom("#8a9fa4");
                    lastColorRGB = (Color)converter.ConvertFrom("#c6e0e6");
                    break;
                case EPoiPicto.OIN:
                    firstColorRGB = (Color)converter.ConvertFrom("#8a9fa4");
                    lastColorRGB = (Color)converter.ConvertFrom("#c6e0e6");
                    break;
                case EPoiPicto.Info:
                    firstColorRGB = (Color)converter.ConvertFrom("#8a9fa4");
                    lastColorRGB = (Color)converter.ConvertFrom("#c6e0e6");
                    break;
            }

            // The first two stops both hold the base color, so the brush is solid from offset 0 to
            // 0.773. Only the last 22.7% blends toward the highlight; at offset 0.8865, halfway
            // through that band, the color is an even mix of the two.
            GradientStop firstgradientStop = new GradientStop { Offset = 0.0, Color = firstColorRGB };
            GradientStop secondgradientStop = new GradientStop { Offset = 0.773, Color = firstColorRGB };
            GradientStop lastgradientStop = new GradientStop { Offset = 1, Color = lastColorRGB };

            // StartPoint (0.5, 1) and EndPoint (0.5, 0) run the gradient from the bottom edge to
            // the top. The solid base fills the lower part of the element, and the highlight
            // reaches full strength only at the top edge.
            return new LinearGradientBrush { GradientStops = new GradientStopCollection { firstgradientStop, secondgradientStop, lastgradientStop }, StartPoint = new Point(0.5, 1), EndPoint = new Point(0.5, 0) };
        }

        /// <summary>
        /// This is a pass-through, because no mapping from a brush back to a category exists.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }


        #endregion


    }
}
