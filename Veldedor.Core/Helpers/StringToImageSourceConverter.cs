/*
 * Turns a path string into a frozen BitmapImage for WPF bindings, with one shared instance serving
 * both as converter and as markup extension. Plain file paths are read fully from disk and decoded
 * at a width of 640, while strings containing a site-of-origin pack URI are handed straight to
 * BitmapImage. A missing file or a null value yields null, so the bound image shows nothing.
 * ConvertBack hands back the image's UriSource.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Markup;

namespace Veldedor.Core.Helpers
{
    public class StringToImageSourceConverter : MarkupExtension, IValueConverter
    {
        // Singleton
        private static readonly StringToImageSourceConverter _instance = new StringToImageSourceConverter();
        public static StringToImageSourceConverter Instance
        {
            get
            {
                return _instance;
            }
        }

        // Constructeur
        private StringToImageSourceConverter()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        // Méthode de conversion
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;

            BitmapImage image = new BitmapImage();

            // The value must be a string, since the cast throws for any other type.
            if (!((string)value).Contains("pack://siteoforigin:,,,"))
            {
                if (File.Exists((string)value))
                {
                    using (FileStream stream = new FileStream((string)value, FileMode.Open, FileAccess.Read))
                    {
                        stream.Position = 0;
                        image.BeginInit();
                        // Only the width is fixed, so the height is decoded to keep the aspect
                        // ratio; for example, a 1920 by 1080 photo decodes to 640 by 360.
                        image.DecodePixelWidth = 640;
                        // OnLoad reads all pixels during EndInit, which is what lets the stream be
                        // closed at the end of the using block without breaking the image.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.StreamSource = stream;
                        image.EndInit();
                        stream.Close();
                    }
                    // Freezing makes the image read-only and usable from threads other than the
                    // one that created it.
                    image.Freeze();
                }
                else
                {
                    return null;
                }
            }
            else
            {
                image = new BitmapImage(new Uri((string)value));
                image.Freeze();
            }

            return image;
        }

        // Méthode de reconversion
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Images built from a file stream never set UriSource, so for them this returns null;
            // only pack URI images give back their URI.
            return ((BitmapImage)value).UriSource;
        }
    }

}
