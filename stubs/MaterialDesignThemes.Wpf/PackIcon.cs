// Stand-in for MaterialDesignThemes.Wpf (MaterialDesignThemes package): PackIcon only, drawn as a
// plain shape in its Foreground instead of the package's icon geometry.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// Only two kinds exist here, unlike the package's large icon set.
    /// </summary>
    public enum PackIconKind
    {
        Play,
        Pause
    }

    /// <summary>
    /// Derives from Control and paints in OnRender here; the package's PackIcon derives from
    /// PackIconBase and draws a path from its Data.
    /// </summary>
    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            "Kind", typeof(PackIconKind), typeof(PackIcon),
            new FrameworkPropertyMetadata(PackIconKind.Play, FrameworkPropertyMetadataOptions.AffectsRender));

        public PackIconKind Kind
        {
            get { return (PackIconKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double w = ActualWidth, h = ActualHeight;
            // The transparent square keeps the whole icon area clickable.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, w, h));
            if (Kind == PackIconKind.Pause)
            {
                drawingContext.DrawRectangle(Foreground, null, new Rect(w * 0.2, h * 0.15, w * 0.2, h * 0.7));
                drawingContext.DrawRectangle(Foreground, null, new Rect(w * 0.6, h * 0.15, w * 0.2, h * 0.7));
            }
            else
            {
                StreamGeometry triangle = new StreamGeometry();
                using (StreamGeometryContext context = triangle.Open())
                {
                    context.BeginFigure(new Point(w * 0.25, h * 0.15), true, true);
                    context.LineTo(new Point(w * 0.85, h * 0.5), true, false);
                    context.LineTo(new Point(w * 0.25, h * 0.85), true, false);
                }
                drawingContext.DrawGeometry(Foreground, null, triangle);
            }
        }
    }
}
