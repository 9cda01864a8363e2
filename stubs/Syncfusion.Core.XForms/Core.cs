// Stands in for Syncfusion.Core.XForms: SfTextInputLayout, SfBorder and SfGradientView as content views.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType { Filled, Outlined, None }
    public enum ViewPosition { Inside, Outside }

    // The input view with its hint above it and the leading view before it.
    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty InputViewProperty = Create<View>(nameof(InputView), null);
        public static readonly BindableProperty LeadingViewProperty = Create<View>(nameof(LeadingView), null);
        public static readonly BindableProperty HintProperty = Create<string>(nameof(Hint), null);
        /// <summary>
        /// LeadingViewPosition, ContainerType and FocusedColor only trigger Arrange, which never
        /// reads them, so the layout looks the same for every value, unlike Syncfusion's, which
        /// draws a filled or outlined container and a focus colour.
        /// </summary>
        public static readonly BindableProperty LeadingViewPositionProperty = Create(nameof(LeadingViewPosition), ViewPosition.Inside);
        public static readonly BindableProperty ContainerTypeProperty = Create(nameof(ContainerType), ContainerType.Filled);
        public static readonly BindableProperty ContainerBackgroundColorProperty = Create(nameof(ContainerBackgroundColor), Color.Default);
        public static readonly BindableProperty FocusedColorProperty = Create(nameof(FocusedColor), Color.Default);

        static BindableProperty Create<T>(string name, T value) =>
            BindableProperty.Create(name, typeof(T), typeof(SfTextInputLayout), value, propertyChanged: (b, o, n) => ((SfTextInputLayout)b).Arrange());

        readonly Label hint = new Label { IsVisible = false };
        readonly StackLayout row = new StackLayout { Orientation = StackOrientation.Horizontal };

        public SfTextInputLayout()
        {
            Content = new StackLayout { Spacing = 0, Children = { hint, row } };
        }

        public View InputView { get => (View)GetValue(InputViewProperty); set => SetValue(InputViewProperty, value); }
        public View LeadingView { get => (View)GetValue(LeadingViewProperty); set => SetValue(LeadingViewProperty, value); }
        public string Hint { get => (string)GetValue(HintProperty); set => SetValue(HintProperty, value); }
        public ViewPosition LeadingViewPosition { get => (ViewPosition)GetValue(LeadingViewPositionProperty); set => SetValue(LeadingViewPositionProperty, value); }
        public ContainerType ContainerType { get => (ContainerType)GetValue(ContainerTypeProperty); set => SetValue(ContainerTypeProperty, value); }
        public Color ContainerBackgroundColor { get => (Color)GetValue(ContainerBackgroundColorProperty); set => SetValue(ContainerBackgroundColorProperty, value); }
        public Color FocusedColor { get => (Color)GetValue(FocusedColorProperty); set => SetValue(FocusedColorProperty, value); }

        void Arrange()
        {
            hint.Text = Hint;
            hint.IsVisible = !string.IsNullOrEmpty(Hint);
            row.BackgroundColor = ContainerBackgroundColor;
            row.Children.Clear();
            if (LeadingView != null)
                row.Children.Add(LeadingView);
            if (InputView != null)
            {
                InputView.HorizontalOptions = LayoutOptions.FillAndExpand;
                row.Children.Add(InputView);
            }
        }
    }
}

namespace Syncfusion.XForms.Border
{
    public class SfBorder : ContentView
    {
        /// <summary>
        /// These three properties are stored but nothing draws a border or rounds the corners,
        /// unlike Syncfusion's SfBorder, which draws them around its content.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(SfBorder), default(Thickness));
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(SfBorder), 1d);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfBorder), Color.Black);

        public Thickness CornerRadius { get => (Thickness)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    }
}

namespace Syncfusion.XForms.Graphics
{
    public abstract class SfGradientBrush : BindableObject { }

    public class SfGradientStop : BindableObject
    {
        public static readonly BindableProperty OffsetProperty = BindableProperty.Create(nameof(Offset), typeof(double), typeof(SfGradientStop), 0d);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(SfGradientStop), Color.Default);

        public double Offset { get => (double)GetValue(OffsetProperty); set => SetValue(OffsetProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class GradientStopCollection : ObservableCollection<SfGradientStop> { }

    public class SfLinearGradientBrush : SfGradientBrush
    {
        public static readonly BindableProperty StartPointProperty = BindableProperty.Create(nameof(StartPoint), typeof(Point), typeof(SfLinearGradientBrush), default(Point));
        public static readonly BindableProperty EndPointProperty = BindableProperty.Create(nameof(EndPoint), typeof(Point), typeof(SfLinearGradientBrush), new Point(1, 1));

        public Point StartPoint { get => (Point)GetValue(StartPointProperty); set => SetValue(StartPointProperty, value); }
        public Point EndPoint { get => (Point)GetValue(EndPointProperty); set => SetValue(EndPointProperty, value); }
        public GradientStopCollection GradientStops { get; set; } = new GradientStopCollection();
    }

    // A content view painted with a gradient; its background colour is the first stop's colour.
    public class SfGradientView : ContentView
    {
        public static readonly BindableProperty BackgroundBrushProperty = BindableProperty.Create(nameof(BackgroundBrush), typeof(SfGradientBrush), typeof(SfGradientView), null,
            propertyChanged: (b, o, n) =>
            {
                if (n is SfLinearGradientBrush brush && brush.GradientStops.Count > 0)
                    ((View)b).BackgroundColor = brush.GradientStops[0].Color;
            });

        public SfGradientBrush BackgroundBrush { get => (SfGradientBrush)GetValue(BackgroundBrushProperty); set => SetValue(BackgroundBrushProperty, value); }
    }
}
