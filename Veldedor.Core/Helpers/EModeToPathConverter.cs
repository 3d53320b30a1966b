/*
 * Maps an EMode value to a vector shape for display, typically as the data of a bound path. XAML
 * uses the class as a markup extension, and ProvideValue hands every binding the one static
 * instance. Each call to Convert picks a path-markup string by mode and parses it into a new
 * Geometry. Four modes have their own shape, and every other value gets a shared fallback shape.
 * Converting back does no mapping at all.
 */
#region

using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Veldedor.Core.Model;

#endregion

namespace Veldedor.Core.Helpers
{
    /// <summary>
    /// Bound through XAML as a markup extension, so a single shared instance serves every binding.
    /// </summary>
    public class EModeToPathConverter : MarkupExtension, IValueConverter
    {
        #region Singleton

        /// <summary>
        /// This is created once when the type is initialised. Instances that XAML builds through
        /// the public constructor are only used to reach ProvideValue, which returns this field
        /// instead.
        /// </summary>
        private static readonly EModeToPathConverter _instance = new EModeToPathConverter();

        public static EModeToPathConverter Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Public so that XAML can create it as a markup extension; ProvideValue then hands back
        /// the shared instance.
        /// </summary>
        public EModeToPathConverter()
        {
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The service provider is not read, so the result is the same wherever the extension
        /// appears in markup.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns the shared instance whenever it is used as a markup extension.
            return _instance;
        }

        #endregion

        #region IValueConverter implementation

        /// <summary>
        /// WPF calls this each time the bound EMode changes. The target type, parameter and culture
        /// are ignored, so the result depends only on the mode.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives no geometry, which leaves the bound path empty.
            if (value == null)
            {
                // Returning null rather than the fallback shape lets an unset mode show nothing
                // instead of the default icon.
                return null;
            }

            // A value that is not EMode throws InvalidCastException.
            EMode mode = (EMode) value;
            // A new PathGeometry is built on every conversion.
            Geometry pathGeometry = new PathGeometry();

            // An integer cast to EMode that matches no named member also lands in the default
            // branch, so every non-null EMode yields some shape.
            switch (mode)
            {
                case EMode.ANRU:
                    // This string has no fill-rule prefix, so path markup applies the EvenOdd
                    // default and overlapping subpaths can leave holes. A malformed string here
                    // would make Parse throw a FormatException on every conversion of this mode.
                    pathGeometry = PathGeometry.Parse(
                        "M5.4,3.4C0.9,3.4,0,10.5,0,10.8c0,0.4,0.3,0.8,0.7,0.9c0.4,0,0.8-0.3,0.9-0.7c0,0,0.1-0.6,0.2-1.1H9 c0.4,1.8,0.5,3.7,0.5,3.8c0,0.4,0.4,0.9,0.8,0.9c0,0,0,0,0,0c0.4,0,0.8-0.5,0.8-0.9C11.1,13.1,10.8,3.4,5.4,3.4z M2.3,8 c0.6-1.2,1.5-3.2,3.1-3.2C7,4.9,8,6.3,8.6,8H2.3z M25.1,9.5c1-0.5,3.1-1.6,3.1-3.5c0-1.8-1.7-3-4.4-3c-2.2,0-3.6,1.1-3.6,2.8l0,4.4 c0,0.2-0.1,0.8-0.6,0.8c-0.1,0-0.5-0.3-0.8-0.5l-4.6-6C13.8,3.8,13,3.6,12.3,4c-0.5,0.3-0.7,0.9-0.7,1.4v5.4c0,0.4,0.4,0.8,0.9,0.8 c0.4,0,0.9-0.4,0.9-0.8V5.9l4.2,5.4c0,0,0.1,0,0.1,0.1c0.2,0.3,1.2,1.1,2.1,1.1c1.6,0,1.8-1.4,2.4-2.4V5.7c0-1,1.1-1.1,1.8-1.1 c0.3,0,2.7,0,2.7,1.4c0,0.9-1.7,1.9-2.6,2.2c0,0-0.1,0-0.1,0c-0.3,0.2-0.7,0.6-0.7,1.2c0,0.5,0.3,0.8,0.4,1c0,0,0,0,0.1,0.1l5.5,4.9 c0.2,0.1,0.3,0.2,0.5,0.2c0.2,0,0.4-0.1,0.6-0.3c0.3-0.3,0.3-0.8-0.1-1.1L25.1,9.5z M13.3,5c0,0,0,0.1,0.1,0.2 C13.4,5.1,13.4,5,13.3,5z M40.5,4.3c0,0.3-0.9,7.7-5.6,7.7c-4.7,0-5.8-8.1-5.8-8.4c-0.1-0.4,0.3-0.9,0.7-0.9 c0.4-0.1,0.9,0.3,0.9,0.7c0.2,1.8,1.5,7,4.2,7c3.2,0,3.9-6.2,3.9-6.2c0-0.4,0.4-0.8,0.9-0.7C40.2,3.5,40.5,3.9,40.5,4.3z M33.4,1.9 c0-1,0.6-1.9,1.4-1.9c0.8,0,1.4,0.8,1.4,1.9c0,1-0.6,1.9-1.4,1.9C34,3.8,33.4,2.9,33.4,1.9z");
                    break;

                case EMode.OIN:
                    // The leading F1 sets the Nonzero fill rule, so overlapping subpaths in this
                    // shape are filled solid instead of alternating.
                    pathGeometry = PathGeometry.Parse(
                        "F1M5,0L5,2.396 0,4.908 0,6 5,6 5,11 0.999,11 0.999,25 19.999,25 19.999,16 14,16 14,11 7,11 7,6 17,6 17,12.001 16,12.001 16,14 18,14 18,12.001 18,6 19.017,6 19.072,4.954 6.875,0z M7,0.965L17.416,5.042 8.733,5 7,5.021z M3.999,14L10.999,14 10.999,15 3.999,15z M3.999,17L10.999,17 10.999,18 3.999,18z M3.999,20L10.999,20 10.999,21.001 3.999,21.001z");
                    break;

                case EMode.PLANRESEAU:
                    // This also starts with F1 for a Nonzero fill. It is a long string that is
                    // parsed again on each conversion, so the cost falls on every binding update,
                    // not once.
                    pathGeometry = PathGeometry.Parse(
                        "F1M13.349,13.134L11.837,14.128 8.483,10.754 10.029,9.764z M15.945,8.428C16.091,8.428,16.23,8.4,16.325,8.289L20.203,3.776C20.383,3.566 20.358,3.26 20.148,3.08 19.939,2.903 19.624,2.894 19.443,3.103L15.715,7.428 11.859,7.428C11.763,7.428,11.67,7.491,11.589,7.543L10.003,8.467 6.162,4.758 6.162,0.5C6.162,0.224 5.938,0 5.662,0 5.385,0 5.162,0.224 5.162,0.5L5.162,4.963C5.162,5.095,5.382,5.221,5.475,5.314L9.227,9.036 7.719,10.028 4.379,6.611C4.285,6.517,4.179,6.428,4.045,6.428L0.5,6.428C0.224,6.428 0,6.652 0,6.928 0,7.204 0.224,7.428 0.5,7.428L3.837,7.428 6.899,10.544 3.355,12.83C3.123,12.978 3.055,13.297 3.203,13.529 3.299,13.678 3.46,13.764 3.625,13.764 3.718,13.764 3.811,13.741 3.894,13.687L7.621,11.304 10.984,14.687 7.111,17.232C6.971,17.324,6.886,17.533,6.885,17.702L6.875,21.754C6.874,22.03,7.098,22.428,7.373,22.428L7.375,22.428C7.65,22.428,7.874,22.033,7.875,21.756L7.885,17.851 11.679,15.378 16.156,19.885C16.253,19.984 16.382,20.035 16.51,20.035 16.638,20.035 16.765,19.987 16.863,19.89 17.058,19.696 17.059,19.38 16.865,19.184L12.534,14.828 14.045,13.84 15.533,15.314C15.627,15.41,15.755,15.428,15.889,15.428L19.5,15.428C19.776,15.428 20,15.204 20,14.928 20,14.652 19.776,14.428 19.5,14.428L16.099,14.428 14.898,13.21 16.094,12.428 19.5,12.428C19.776,12.428 20,12.204 20,11.928 20,11.652 19.776,11.428 19.5,11.428L15.945,11.428C15.848,11.428,15.753,11.518,15.671,11.572L14.201,12.556 10.89,9.169 12.005,8.428z");
                    break;

                case EMode.TRAMEVB:
                    // This uses the Nonzero fill through F1. Each M starts a new closed or open
                    // figure within the same geometry.
                    pathGeometry = PathGeometry.Parse(
                        "F1M14.466,12.726L12.301,12.722C12.091,12.722 11.918,12.552 11.92,12.34 11.919,12.128 12.089,11.954 12.303,11.958L13.696,11.962C13.2,11.432 12.741,10.89 12.293,10.352 11.934,9.922 11.581,9.5 11.213,9.098L8.184,9.182C7.973,9.188 7.797,9.022 7.791,8.81 7.785,8.6 7.945,8.422 8.163,8.418L10.484,8.354C9.91,7.814 9.28,7.334 8.527,6.962 8.338,6.87 8.26,6.638 8.353,6.45 8.446,6.262 8.676,6.184 8.865,6.278 9.989,6.832 10.843,7.58 11.623,8.414 11.656,8.44 11.682,8.47 11.706,8.504 11.946,8.766 12.182,9.034 12.414,9.31L12.557,7.402C12.572,7.192 12.754,7.034 12.967,7.05 13.177,7.066 13.335,7.25 13.319,7.46L13.117,10.148C14.336,11.61 15.655,13.074 17.85,14.074 17.786,10.064 16.388,6.648 13.786,4.186 10.658,1.222 5.892,-0.244 0.362,0.033 0.158,0.045 0,0.236 0,0.44 0.015,4.758 1.813,8.99 4.801,11.684 7.69,14.284 11.522,15.52 15.865,15.078L15.866,15.078C16.402,15.024 16.946,14.86 17.497,14.752 16.261,14.178 15.287,13.484 14.466,12.726");
                    break;

                // Any mode not listed above gets this shape.
                default:
                    // This has no F1 prefix, so it uses EvenOdd like the ANRU shape. Each
                    // rectangle and circle is its own M-started figure.
                    pathGeometry = PathGeometry.Parse(
                        "M8,10.4H2v-6h6V10.4z M16,10.4h-6v-6h6V10.4z M5.1,16.5c0,0.6-0.4,1-1,1s-1-0.4-1-1c0-0.6,0.4-1,1-1 S5.1,15.9,5.1,16.5z M16.1,16.5c0,0.6-0.4,1-1,1c-0.6,0-1-0.4-1-1c0-0.6,0.4-1,1-1C15.6,15.5,16.1,15.9,16.1,16.5z M18,4.1 C18,2.1,13.6,0,8.9,0S0,2.1,0,4.1v14.2h2v2h2v-2h10v2h2v-2h2V4.1z");
                    break;
            }

            // Every case above assigns a freshly parsed Geometry, so no two bound elements share
            // one object. Changing one of them does not affect the others.
            return pathGeometry;
        }

        /// <summary>
        /// Passes the value back unchanged, so a two-way binding would write a Geometry into the
        /// EMode source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // WPF only calls this for TwoWay or OneWayToSource bindings. One-way bindings to a
            // path never reach it.
            return value;
        }

        #endregion
    }
}
