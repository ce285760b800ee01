// Stand-in for Microsoft's chart control (System.Web.UI.DataVisualization.Charting), which is
// not on Mono. Only the members the dashboard's chart pages call. Chart renders its series as
// one inline SVG: an area of the points scaled to the largest Y value, with each point's X label
// and Y value in the markup. The styling setters only keep their values.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace System.Web.UI.DataVisualization.Charting
{
    public enum SeriesChartType { Area }

    public enum GradientStyle { TopBottom }

    public enum TextOrientation { Horizontal }

    public enum LabelAutoFitStyles { WordWrap }

    public class NamedCollection<T> : List<T> where T : class
    {
        private readonly Func<T, string> _name;

        public NamedCollection(Func<T, string> name)
        {
            _name = name;
        }

        public T this[string name]
        {
            // A name that matches no item gives null in this stub, where the library's named
            // collections throw an ArgumentException.
            get { return Find(item => _name(item) == name); }
        }
    }

    public class DataPoint
    {
        public object XValue { get; set; }
        public double YValue { get; set; }
    }

    public class DataPointCollection : List<DataPoint>
    {
        /// <summary>
        /// The library's AddXY returns the index of the new point and takes its Y values as a
        /// params array; this stub returns nothing and keeps a single Y value.
        /// </summary>
        public void AddXY(object xValue, object yValue)
        {
            Add(new DataPoint { XValue = xValue, YValue = Convert.ToDouble(yValue, CultureInfo.InvariantCulture) });
        }
    }

    public class Series
    {
        private readonly Dictionary<string, string> _customProperties = new Dictionary<string, string>();

        public Series(string name)
        {
            Name = name;
            Points = new DataPointCollection();
        }

        public string Name { get; private set; }
        public DataPointCollection Points { get; private set; }
        public SeriesChartType ChartType { get; set; }
        public bool IsValueShownAsLabel { get; set; }
        public Color BorderColor { get; set; }
        public int BorderWidth { get; set; }
        public Color Color { get; set; }
        public GradientStyle BackGradientStyle { get; set; }

        public string this[string name]
        {
            get { return _customProperties[name]; }
            set { _customProperties[name] = value; }
        }
    }

    public class LabelStyle
    {
        public string Format { get; set; }
    }

    public class Grid
    {
        public Color LineColor { get; set; }
        public bool Enabled { get; set; }
    }

    public class Axis
    {
        public Axis()
        {
            LabelStyle = new LabelStyle();
            MajorGrid = new Grid();
            MinorGrid = new Grid();
        }

        public LabelStyle LabelStyle { get; private set; }
        public Grid MajorGrid { get; private set; }
        public Grid MinorGrid { get; private set; }
        public string Title { get; set; }
        public Font TitleFont { get; set; }
        public TextOrientation TextOrientation { get; set; }
        public LabelAutoFitStyles LabelAutoFitStyle { get; set; }
        public bool IsMarginVisible { get; set; }
    }

    public class ChartArea
    {
        public ChartArea(string name)
        {
            Name = name;
            AxisX = new Axis();
            AxisY = new Axis();
        }

        public string Name { get; private set; }
        public Axis AxisX { get; private set; }
        public Axis AxisY { get; private set; }
    }

    public class Chart : WebControl
    {
        public Chart()
        {
            Series = new NamedCollection<Series>(s => s.Name);
            ChartAreas = new NamedCollection<ChartArea>(a => a.Name);
        }

        public NamedCollection<Series> Series { get; private set; }
        public NamedCollection<ChartArea> ChartAreas { get; private set; }
        public string AlternateText { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            // An unset Width or Height gives 0 here, so the SVG has no size; the library's Chart
            // defaults to 300 by 300 pixels.
            int width = (int)Width.Value, height = (int)Height.Value;
            const int bottom = 20;
            Axis axisX = ChartAreas.Count > 0 ? ChartAreas[0].AxisX : new Axis();
            Axis axisY = ChartAreas.Count > 0 ? ChartAreas[0].AxisY : new Axis();

            writer.Write("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{0}\" height=\"{1}\" viewBox=\"0 0 {0} {1}\"", width, height);
            foreach (string key in Attributes.Keys)
            {
                writer.Write(" {0}=\"{1}\"", key, HttpUtility.HtmlAttributeEncode(Attributes[key]));
            }
            writer.Write("><title>{0}</title>", HttpUtility.HtmlEncode(AlternateText));
            writer.Write("<text x=\"2\" y=\"12\" font-size=\"11\">{0}</text>", HttpUtility.HtmlEncode(axisY.Title));

            foreach (Series series in Series)
            {
                double max = 0;
                foreach (DataPoint point in series.Points)
                {
                    max = Math.Max(max, point.YValue);
                }
                double step = series.Points.Count > 1 ? (double)width / (series.Points.Count - 1) : 0;
                int plotHeight = height - bottom;
                var polygon = new List<string> { "0," + plotHeight };
                var labels = new System.Text.StringBuilder();
                for (int i = 0; i < series.Points.Count; i++)
                {
                    DataPoint point = series.Points[i];
                    double x = i * step;
                    double y = plotHeight - (max > 0 ? point.YValue / max * (plotHeight - 15) : 0);
                    polygon.Add(Coordinate(x) + "," + Coordinate(y));

                    IFormattable formattable = point.XValue as IFormattable;
                    string label = formattable != null && !String.IsNullOrEmpty(axisX.LabelStyle.Format)
                        ? formattable.ToString(axisX.LabelStyle.Format, CultureInfo.CurrentCulture)
                        : Convert.ToString(point.XValue);
                    string value = point.YValue.ToString(CultureInfo.InvariantCulture);
                    labels.AppendFormat("<g><title>{0}: {1}</title><circle cx=\"{2}\" cy=\"{3}\" r=\"2\"/>"
                        + "<text x=\"{2}\" y=\"{4}\" font-size=\"8\" text-anchor=\"middle\" data-value=\"{1}\">{0}</text></g>",
                        HttpUtility.HtmlEncode(label), value, Coordinate(x), Coordinate(y), height - 6);
                }
                polygon.Add(Coordinate((series.Points.Count - 1) * step) + "," + plotHeight);
                writer.Write("<polygon points=\"{0}\" fill=\"{1}\" stroke=\"{2}\" stroke-width=\"{3}\"/>",
                    String.Join(" ", polygon), ColorTranslator.ToHtml(series.Color), ColorTranslator.ToHtml(series.BorderColor), series.BorderWidth);
                writer.Write(labels.ToString());
            }
            writer.Write("</svg>");
        }

        private static string Coordinate(double value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
