// Stand-in for FontAwesome.WPF (FontAwesome.WPF package): ImageAwesome only, drawn as a filled
// square in its Foreground instead of the font's glyph.
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("https://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    /// <summary>
    /// Only seven icon names exist here, unlike the package's full icon set.
    /// </summary>
    public enum FontAwesomeIcon
    {
        FolderOpen,
        Music,
        Close,
        Eye,
        DownloadProperties,
        Times,
        Play
    }

    /// <summary>
    /// Derives from FrameworkElement here, not Image, and lacks the package's spin, rotation and
    /// flip properties.
    /// </summary>
    public class ImageAwesome : FrameworkElement
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            "Icon", typeof(FontAwesomeIcon), typeof(ImageAwesome),
            new FrameworkPropertyMetadata(FontAwesomeIcon.FolderOpen, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register(
            "Foreground", typeof(Brush), typeof(ImageAwesome),
            new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        public FontAwesomeIcon Icon
        {
            get { return (FontAwesomeIcon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Foreground, null, new Rect(0, 0, ActualWidth, ActualHeight));
        }
    }
}
