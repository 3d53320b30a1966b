/*
 * Converts an EMode value into a WPF Geometry for a bound shape's Data by choosing one of three
 * path-markup strings and parsing it on every call. The private constructor leaves _instance as
 * the only object of the class. Instance hands that object out to code, and ProvideValue returns
 * it when the class is used as a markup extension. The conversion is one-way, because ConvertBack
 * passes its input through untouched.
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
    public class EModeToPictoConverter : MarkupExtension, IValueConverter
    {
        #region private static readonly

        /// <summary>
        /// Created once when the type initializes. The converter holds no state, so one instance
        /// can serve every binding that uses it.
        /// </summary>
        private static readonly EModeToPictoConverter _instance = new EModeToPictoConverter();

        #endregion

        #region Constructor
        public static EModeToPictoConverter Instance
        {
            get
            {
                return _instance;
            }
        }

        private EModeToPictoConverter() { }

        #endregion

        #region Public functions

        /// <summary>
        /// Returns the instance it is called on, so markup-extension use yields the same shared
        /// converter instead of a wrapper.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null source yields null, which leaves the target without a geometry instead of
            // failing on the cast below.
            if (value == null) { return null; };
            // Unboxing requires value to be a boxed EMode; a source of another type throws here.
            EMode ValueParsed = (EMode)value;
            // This is a placeholder only: every switch branch, including default, replaces it, so
            // an empty PathGeometry is never returned.
            Geometry geometry = new PathGeometry();


            switch (ValueParsed)
            {
                // Each branch parses path mini-language text with Geometry.Parse, so a new
                // Geometry is built for each conversion. A malformed string would throw when the
                // binding runs, not at compile time.
                case EMode.ANRU:
                    geometry = Geometry.Parse(@"M5.4,3.4C0.9,3.4,0,10.5,0,10.8c0,0.4,0.3,0.8,0.7,0.9c0.4,0,0.8-0.3,0.9-0.7c0,0,0.1-0.6,0.2-1.1H9
	c0.4,1.8,0.5,3.7,0.5,3.8c0,0.4,0.4,0.9,0.8,0.9c0,0,0,0,0,0c0.4,0,0.8-0.5,0.8-0.9C11.1,13.1,10.8,3.4,5.4,3.4z M2.3,8
	c0.6-1.2,1.5-3.2,3.1-3.2C7,4.9,8,6.3,8.6,8H2.3z M25.1,9.5c1-0.5,3.1-1.6,3.1-3.5c0-1.8-1.7-3-4.4-3c-2.2,0-3.6,1.1-3.6,2.8l0,4.4
	c0,0.2-0.1,0.8-0.6,0.8c-0.1,0-0.5-0.3-0.8-0.5l-4.6-6C13.8,3.8,13,3.6,12.3,4c-0.5,0.3-0.7,0.9-0.7,1.4v5.4c0,0.4,0.4,0.8,0.9,0.8
	c0.4,0,0.9-0.4,0.9-0.8V5.9l4.2,5.4c0,0,0.1,0,0.1,0.1c0.2,0.3,1.2,1.1,2.1,1.1c1.6,0,1.8-1.4,2.4-2.4V5.7c0-1,1.1-1.1,1.8-1.1
	c0.3,0,2.7,0,2.7,1.4c0,0.9-1.7,1.9-2.6,2.2c0,0-0.1,0-0.1,0c-0.3,0.2-0.7,0.6-0.7,1.2c0,0.5,0.3,0.8,0.4,1c0,0,0,0,0.1,0.1l5.5,4.9
	c0.2,0.1,0.3,0.2,0.5,0.2c0.2,0,0.4-0.1,0.6-0.3c0.3-0.3,0.3-0.8-0.1-1.1L25.1,9.5z M13.3,5c0,0,0,0.1,0.1,0.2
	C13.4,5.1,13.4,5,13.3,5z M40.5,4.3c0,0.3-0.9,7.7-5.6,7.7c-4.7,0-5.8-8.1-5.8-8.4c-0.1-0.4,0.3-0.9,0.7-0.9
	c0.4-0.1,0.9,0.3,0.9,0.7c0.2,1.8,1.5,7,4.2,7c3.2,0,3.9-6.2,3.9-6.2c0-0.4,0.4-0.8,0.9-0.7C40.2,3.5,40.5,3.9,40.5,4.3z M33.4,1.9
	c0-1,0.6-1.9,1.4-1.9c0.8,0,1.4,0.8,1.4,1.9c0,1-0.6,1.9-1.4,1.9C34,3.8,33.4,2.9,33.4,1.9z");
                    break;

                case EMode.OIN:
                    // The leading F1 selects the Nonzero fill rule for this path. The other two
                    // strings have no F prefix and use the default EvenOdd rule.
                    geometry = Geometry.Parse(@"F1M28.282,10.342L24.22,4.047 24.22,10.342 22.218,10.342 22.218,0.086 24.006,0.086 28.066,6.366 28.066,0.086 30.07,0.086 30.07,10.342z M17.898,8.21L20.044,8.21 20.044,10.342 17.898,10.342z M13.722,0.086L15.724,0.086 15.724,10.342 13.722,10.342z M9.404,8.21L11.55,8.21 11.55,10.342 9.404,10.342z M5.07,2.333C4.782,2.002 4.336,1.786 3.788,1.786 3.24,1.786 2.78,2.002 2.492,2.333 2.104,2.765 2.002,3.241 2.002,5.214 2.002,7.187 2.104,7.663 2.492,8.095 2.78,8.426 3.24,8.643 3.788,8.643 4.336,8.643 4.782,8.426 5.07,8.095 5.46,7.663 5.574,7.187 5.574,5.214 5.574,3.241 5.46,2.765 5.07,2.333 M6.554,9.305C5.834,10.026 4.954,10.429 3.788,10.429 2.622,10.429 1.728,10.026 1.008,9.305 -0.029,8.268 0,6.986 0,5.214 0,3.442 -0.029,2.16 1.008,1.123 1.728,0.403 2.622,0 3.788,0 4.954,0 5.834,0.403 6.554,1.123 7.59,2.16 7.576,3.442 7.576,5.214 7.576,6.986 7.59,8.268 6.554,9.305");
                    break;
                // Any EMode value other than ANRU and OIN, including undefined numeric values,
                // gets this shared picture.
                default:
                    geometry = Geometry.Parse(@"M8,10.4H2v-6h6V10.4z M16,10.4h-6v-6h6V10.4z M5.1,16.5c0,0.6-0.4,1-1,1s-1-0.4-1-1c0-0.6,0.4-1,1-1
	S5.1,15.9,5.1,16.5z M16.1,16.5c0,0.6-0.4,1-1,1c-0.6,0-1-0.4-1-1c0-0.6,0.4-1,1-1C15.6,15.5,16.1,15.9,16.1,16.5z M18,4.1
	C18,2.1,13.6,0,8.9,0S0,2.1,0,4.1v14.2h2v2h2v-2h10v2h2v-2h2V4.1z");
                    break;
            }
            return geometry;
        }

        /// <summary>
        /// There is no inverse mapping, so a value sent back from the target is returned unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }


        #endregion


    }
}
