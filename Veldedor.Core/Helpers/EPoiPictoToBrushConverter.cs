/*
 * Converts an EPoiPicto value into a two-stop LinearGradientBrush, picking a pair of hex colors
 * for each category through a ColorConverter. Like the other converters here, it keeps one private
 * static instance, exposes it through Instance and returns it from ProvideValue, and its
 * ConvertBack is a pass-through. Categories missing from the switch, such as ANRU, OIN or Info,
 * fall through with both colors left at default(Color), which gives a fully transparent brush.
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
    public class EPoiPictoToBrushConverter : MarkupExtension, IValueConverter
    {
        #region private static readonly

        private static readonly EPoiPictoToBrushConverter _instance = new EPoiPictoToBrushConverter();

        #endregion

        #region Constructor
        public static EPoiPictoToBrushConverter Instance
        {
            get
            {
                return _instance;
            }
        }

        private EPoiPictoToBrushConverter() { }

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
            // ColorConverter parses both "#RRGGBB" and "#AARRGGBB" strings, and six-digit forms
            // get full alpha, so every matched category gives an opaque brush.
            ColorConverter converter = new ColorConverter();
            // Both colors start as default Color, with A, R, G and B all 0. An unmatched category
            // therefore still yields a valid brush, just a transparent one, instead of an error.
            Color firstColorRGB = new Color();
            Color lastColorRGB = new Color();

            switch (ValueParsed)
            {
                case EPoiPicto.Economie:
                    firstColorRGB = (Color)converter.ConvertFrom("#3a2b6d");
                    lastColorRGB = (Color)converter.ConvertFrom("#8D6CC8");
                    break;
                case EPoiPicto.Equipement:
                    firstColorRGB = (Color)converter.ConvertFrom("#005683");
                    lastColorRGB = (Color)converter.ConvertFrom("#00ADE8");
                    break;
                case EPoiPicto.Logement:
                    firstColorRGB = (Color)converter.ConvertFrom("#4a6517");
                    lastColorRGB = (Color)converter.ConvertFrom("#a0bf42");
                    break;
                case EPoiPicto.Mobilité:
                    firstColorRGB = (Color)converter.ConvertFrom("#f3a028");
                    lastColorRGB = (Color)converter.ConvertFrom("#f6b73b");
                    break;
                // Both network categories use a single color at both stops, so the brush paints a
                // flat fill even though it is a gradient.
                case EPoiPicto.NetworkInfo:
                    firstColorRGB = (Color)converter.ConvertFrom("#FF567F9B");
                    lastColorRGB = (Color)converter.ConvertFrom("#FF567F9B");
                    break;
                case EPoiPicto.NetworkMobilité:
                    firstColorRGB = (Color)converter.ConvertFrom("#FF567F9B");
                    lastColorRGB = (Color)converter.ConvertFrom("#FF567F9B");
                    break;
            }

            // The stops are crossed over: offset 0 takes lastColorRGB and offset 1 takes
            // firstColorRGB. For Economie, the gradient therefore starts at #8D6CC8 and ends at
            // #3a2b6d.
            GradientStop firstgradientStop = new GradientStop { Offset = 0.0, Color = lastColorRGB };
            GradientStop secondgradientStop = new GradientStop { Offset = 1, Color = firstColorRGB };

            // StartPoint and EndPoint keep their defaults of (0,0) and (1,1), so the blend runs
            // diagonally from the top-left to the bottom-right of the painted element.
            return new LinearGradientBrush { GradientStops = new GradientStopCollection { firstgradientStop, secondgradientStop } };
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }


        #endregion


    }
}
