// Stand-in for the Syncfusion.SfChart.XForms assembly: replaces SfChart, Syncfusion's chart, with the
// series, axes, legend, data markers, colour model and enums the dashboard sets. A chart is drawn by a
// platform renderer, which this program does not have: this SfChart is a plain view that holds its
// settings and series, and hands its binding context on to the series so their ItemsSource bindings work.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public enum ChartColorPalette { Metro, Custom }
    public enum ChartLegendIcon { Circle, Rectangle }
    public enum ChartLegendOverflowMode { Wrap, Scroll }
    public enum CircularSeriesDataMarkerPosition { Inside, Outside, OutsideExtended }
    public enum LegendPlacement { Top, Bottom, Left, Right }

    public class ChartColorCollection : List<Color> { }

    public class ChartColorModel
    {
        public ChartColorPalette Palette { get; set; }
        public ChartColorCollection CustomBrushes { get; set; }
    }

    public class ChartLegend
    {
        public LegendPlacement DockPosition { get; set; } = LegendPlacement.Top;
        public double IconHeight { get; set; } = 12;
        public double IconWidth { get; set; } = 12;
        public ChartLegendOverflowMode OverflowMode { get; set; }
    }

    public class DataMarkerLabelStyle
    {
        public double Angle { get; set; }
        public Color BackgroundColor { get; set; } = Color.Transparent;
        public string LabelFormat { get; set; }
    }

    public class ChartDataMarker
    {
        public bool ShowLabel { get; set; } = true;
        public DataMarkerLabelStyle LabelStyle { get; set; } = new DataMarkerLabelStyle();
        public DataTemplate LabelTemplate { get; set; }
    }

    public class ChartAxisLabelStyle
    {
        public string LabelFormat { get; set; }
    }

    public abstract class ChartAxis
    {
        public ChartAxisLabelStyle LabelStyle { get; set; } = new ChartAxisLabelStyle();
    }

    public class CategoryAxis : ChartAxis { }
    public class NumericalAxis : ChartAxis { }

    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(ChartSeries), null);

        /// <summary>The data points: one per item, X and Y read by XBindingPath and YBindingPath.</summary>
        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public ChartColorModel ColorModel { get; set; }
        public ChartDataMarker DataMarker { get; set; }
        public ChartLegendIcon LegendIcon { get; set; }
        public bool EnableAnimation { get; set; }
        public bool EnableTooltip { get; set; }
        public bool EnableDataPointSelection { get; set; }
        public Color SelectedDataPointColor { get; set; } = Color.Default;
    }

    public abstract class AccumulationSeries : ChartSeries
    {
        public static readonly BindableProperty ExplodeIndexProperty =
            BindableProperty.Create(nameof(ExplodeIndex), typeof(int), typeof(AccumulationSeries), -1);

        /// <summary>Position of the segment drawn pulled out of the circle (-1: none).</summary>
        public int ExplodeIndex { get => (int)GetValue(ExplodeIndexProperty); set => SetValue(ExplodeIndexProperty, value); }
        public bool ExplodeOnTouch { get; set; }
        public double CircularCoefficient { get; set; } = 0.8;
        public CircularSeriesDataMarkerPosition DataMarkerPosition { get; set; }
        public bool EnableSmartLabels { get; set; }
        public Color StrokeColor { get; set; } = Color.Default;
        public double StrokeWidth { get; set; }
    }

    public class PieSeries : AccumulationSeries { }
    public class DoughnutSeries : AccumulationSeries { }
    public class ColumnSeries : ChartSeries { }

    public class SfChart : View
    {
        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();
        public ChartLegend Legend { get; set; }
        /// <summary>
        /// Only ItemsSource and ExplodeIndex are bindable here; these and the other settings are
        /// plain properties that a XAML binding cannot target, whereas Syncfusion's series expose
        /// most of them as bindable properties.
        /// </summary>
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }
        public ChartColorModel ColorModel { get; set; }

        public SfChart()
        {
            Series.CollectionChanged += (s, e) =>
            {
                foreach (ChartSeries series in e.NewItems ?? new ChartSeries[0])
                    SetInheritedBindingContext(series, BindingContext);
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var series in Series)
                SetInheritedBindingContext(series, BindingContext);
        }
    }
}
