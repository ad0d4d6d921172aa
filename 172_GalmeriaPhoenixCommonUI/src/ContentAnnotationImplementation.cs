/*
 * Draws content at a position and size given as PlotLength values, converting each to screen
 * coordinates at render time. Render combines GetPoint, which yields the top-left corner, with
 * GetVector, which yields width and height. It then draws either clipped to the annotation's
 * clipping rectangle or unclipped. Both helpers read the plot model and the annotation's axes, so
 * they need the annotation to belong to a rendered PlotModel with XAxis and YAxis set.
 */
using System.Windows;
using OxyPlot;
using OxyPlot.Annotations;

namespace Galmeria.Phoenix.CommonUI
{
    public class ContentAnnotationImplementation : ShapeAnnotation
    {
        public PlotLength X { get; set; }

        public PlotLength Y { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public PlotLength Width { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public PlotLength Height { get; set; }
        public object Content { get; set; }
        public DataTemplate ContentTemplate { get; set; }

        /// <summary>
        /// Renders the specified render context.
        /// </summary>
        /// <param name="rc">
        /// The render context. 
        /// </param>
        /// <param name="model">
        /// The model. 
        /// </param>
        public override void Render(IRenderContext rc) // OxyPlot 2.0 form (the model is the annotation's PlotModel)
        {
            base.Render(rc);
            PlotModel model = this.PlotModel;

            ScreenPoint point = this.GetPoint(this.X, this.Y, model);
            ScreenVector vector = this.GetVector(this.Width, this.Height, model);
            double x = vector.X;
            double y = vector.Y;
            // Data-unit lengths can come out negative from GetVector, so both sizes are made
            // positive before drawing.
            x = System.Math.Abs(x);
            y = System.Math.Abs(y);

            var left = point.X;
            var top = point.Y;
            // Clipping applies only when a coordinate is in data units, so content tied to axis
            // values stays inside the clipping rectangle, while relative or absolute placement is
            // not clipped.
            if (X.Unit == PlotLengthUnit.Data || Y.Unit == PlotLengthUnit.Data)
            {
                rc.DrawClippedContent(this.GetClippingRect(), this.Content, this.ContentTemplate, new Rect(left, top, x, y));
            }
            else
            {
                rc.DrawContent(this.Content, ContentTemplate, left, top, x, y);
            }
        }

        /// <summary>
        /// Gets the point.
        /// </summary>
        /// <param name="x">
        /// The x. 
        /// </param>
        /// <param name="y">
        /// The y. 
        /// </param>
        /// <param name="model">
        /// The model. 
        /// </param>
        /// <returns>
        /// The point. 
        /// </returns>
        private ScreenPoint GetPoint(PlotLength x, PlotLength y, PlotModel model)
        {
            // If either coordinate uses Data, both values are transformed through the axes as data
            // values, whatever the other one's unit is.
            if (x.Unit == PlotLengthUnit.Data || y.Unit == PlotLengthUnit.Data)
            {
                return this.XAxis.Transform(x.Value, y.Value, this.YAxis);
            }

            double xp;
            switch (x.Unit)
            {
                case PlotLengthUnit.RelativeToViewport:
                    xp = model.Width * x.Value;
                    break;
                // Example: PlotArea.Left 40, a plot area width of 400 and x.Value 0.25 give 40 +
                // 100 = 140.
                case PlotLengthUnit.RelativeToPlotArea:
                    xp = model.PlotArea.Left + (model.PlotArea.Width * x.Value);
                    break;
                // Any other unit, such as ScreenUnits, is taken unchanged as a pixel position.
                default:
                    xp = x.Value;
                    break;
            }

            double yp;
            switch (y.Unit)
            {
                case PlotLengthUnit.RelativeToViewport:
                    yp = model.Height * y.Value;
                    break;
                case PlotLengthUnit.RelativeToPlotArea:
                    yp = model.PlotArea.Top + (model.PlotArea.Height * y.Value);
                    break;
                default:
                    yp = y.Value;
                    break;
            }

            return new ScreenPoint(xp, yp);
        }

        /// <summary>
        /// Gets the vector.
        /// </summary>
        /// <param name="x">
        /// The x. 
        /// </param>
        /// <param name="y">
        /// The y. 
        /// </param>
        /// <param name="model">
        /// The model. 
        /// </param>
        private ScreenVector GetVector(PlotLength x, PlotLength y, PlotModel model)
        {
            // Unlike GetPoint, each dimension here is converted by its own unit, so a Data width
            // can sit beside a relative height.
            double xv;
            switch (x.Unit)
            {
                case PlotLengthUnit.Data:
                    // The length is the pixel distance between the value and zero on the axis,
                    // which keeps the sign; e.g. if 0 maps to 100 and 5 maps to 150, xv is 50.
                    xv = this.XAxis.Transform(x.Value) - this.XAxis.Transform(0);
                    break;
                case PlotLengthUnit.RelativeToPlotArea:
                    xv = model.PlotArea.Width * x.Value;
                    break;
                case PlotLengthUnit.RelativeToViewport:
                    xv = model.Width * x.Value;
                    break;
                default:
                    xv = x.Value;
                    break;
            }

            double yv;
            switch (y.Unit)
            {
                case PlotLengthUnit.Data:
                    // Negated because screen y grows downward, so a positive data height on an
                    // upward axis gives a positive pixel height; e.g. 0 at 300 and 10 at 200 give
                    // 100.
                    yv = -this.YAxis.Transform(y.Value) + this.YAxis.Transform(0);
                    break;
                case PlotLengthUnit.RelativeToPlotArea:
                    yv = model.PlotArea.Height * y.Value;
                    break;
                case PlotLengthUnit.RelativeToViewport:

                    yv = model.Height * y.Value;
                    break;
                default:
                    yv = y.Value;
                    break;
            }

            return new ScreenVector(xv, yv);
        }
    }

}
