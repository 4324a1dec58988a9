using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CalteLio.Style
{
    public class DoubleValueRoutedEventArgs : RoutedEventArgs
    {
        public DoubleValueRoutedEventArgs(double value)
        {
            Value = value;
        }

        public double Value { get; private set; }
    }

    /// <summary>
    /// The progress bar with a playhead (Value) and the begin and end markers of the span, each a
    /// fraction 0..1 of the video. Its events are raised by the user's mouse only, never by code
    /// setting a value. In mode 2 the markers move together, keeping the span's length.
    /// </summary>
    public class CustomProgressBar : Canvas
    {
        /// <summary>
        /// Fractions map into ActualWidth less one marker width, starting half a marker in. With
        /// ActualWidth 208, X(0) is 4 and X(1) is 204.
        /// </summary>
        private const double MarkerWidth = 8;
        private const double TrackTop = 22;
        private enum Drag { None, Value, Begin, End, Both }

        private Rectangle track = new Rectangle { Height = 6, Fill = new SolidColorBrush(Color.FromRgb(204, 204, 204)) };
        private Rectangle span = new Rectangle { Height = 6, Fill = new SolidColorBrush(Color.FromRgb(143, 188, 230)) };
        private Rectangle played = new Rectangle { Height = 6, Fill = new SolidColorBrush(Color.FromRgb(45, 137, 239)) };
        private Rectangle beginMarker = new Rectangle { Width = MarkerWidth, Height = 18, Fill = new SolidColorBrush(Color.FromRgb(51, 51, 51)) };
        private Rectangle endMarker = new Rectangle { Width = MarkerWidth, Height = 18, Fill = new SolidColorBrush(Color.FromRgb(51, 51, 51)) };
        private Ellipse head = new Ellipse { Width = 12, Height = 12, Fill = Brushes.White, Stroke = new SolidColorBrush(Color.FromRgb(45, 137, 239)), StrokeThickness = 2 };
        private TextBlock leftText = new TextBlock { FontSize = 10 };
        private TextBlock rightText = new TextBlock { FontSize = 10 };
        private Image toolTipImage = new Image();

        /// <summary>
        /// endValue starts at 1, so the whole video is the span at first.
        /// </summary>
        private double value, beginValue, endValue = 1;
        /// <summary>
        /// Any mode but 2 lets each marker move on its own.
        /// </summary>
        private int mode = 1;
        private bool isOpenVideo;
        private Drag drag = Drag.None;
        private double dragOffset;

        public event RoutedEventHandler DragOverRouted;
        public event RoutedEventHandler ValueChangedRouted;
        public event RoutedEventHandler BeginValueChangedEvent;
        public event RoutedEventHandler EndValueChangedEvent;
        public event RoutedEventHandler AllValueChangedEvent;
        public event RoutedEventHandler ProgressMouseOverEvent;

        public CustomProgressBar()
        {
            Height = 40;
            Background = Brushes.Transparent;
            foreach (UIElement child in new UIElement[] { track, span, played, beginMarker, endMarker, head, leftText, rightText })
                Children.Add(child);
            ToolTip = new ToolTip { Content = toolTipImage, Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse };
            ToolTipService.SetInitialShowDelay(this, 0);
            // Enabled only once IsOpenVideo is set true.
            ToolTipService.SetIsEnabled(this, false);
            SizeChanged += (sender, e) => Place();
        }

        public double Value
        {
            get { return value; }
            set { this.value = Clamp(value); Place(); }
        }

        public double BeginValue
        {
            get { return beginValue; }
            set { beginValue = Clamp(value); Place(); }
        }

        public double EndValue
        {
            get { return endValue; }
            set { endValue = Clamp(value); Place(); }
        }

        public string LeftText
        {
            get { return leftText.Text; }
            set { leftText.Text = value; Place(); }
        }

        public string RightText
        {
            get { return rightText.Text; }
            set { rightText.Text = value; Place(); }
        }

        public ImageSource ToolTipImageSource
        {
            get { return toolTipImage.Source; }
            set { toolTipImage.Source = value; }
        }

        //未打开视频时鼠标不起作用
        public bool IsOpenVideo
        {
            get { return isOpenVideo; }
            set { isOpenVideo = value; ToolTipService.SetIsEnabled(this, value); }
        }

        public void SetMode(int mode)
        {
            this.mode = mode;
        }

        private static double Clamp(double fraction)
        {
            return Math.Max(0, Math.Min(1, fraction));
        }

        private double Usable
        {
            // The floor of 1 keeps Fraction from dividing by zero or a negative width before
            // layout.
            get { return Math.Max(1, ActualWidth - MarkerWidth); }
        }

        private double X(double fraction)
        {
            return MarkerWidth / 2 + fraction * Usable;
        }

        private double Fraction(MouseEventArgs e)
        {
            // The inverse of X, clamped, so dragging past either end gives 0 or 1.
            return Clamp((e.GetPosition(this).X - MarkerWidth / 2) / Usable);
        }

        private void Place()
        {
            track.Width = Usable;
            SetLeft(track, X(0));
            // Callers setting BeginValue and EndValue must keep begin no greater than end, because
            // the setters clamp each value to 0..1 only.
            span.Width = (endValue - beginValue) * Usable;
            SetLeft(span, X(beginValue));
            played.Width = value * Usable;
            SetLeft(played, X(0));
            foreach (Shape bar in new Shape[] { track, span, played })
                SetTop(bar, TrackTop - 3);
            // The begin marker is drawn left of its point and the end marker right of its own, so
            // they never cover each other, even when begin equals end.
            SetLeft(beginMarker, X(beginValue) - MarkerWidth);
            SetLeft(endMarker, X(endValue));
            SetTop(beginMarker, TrackTop - 9);
            SetTop(endMarker, TrackTop - 9);
            // Shapes are centred on the track: the 12-wide head uses 6, the 6-high bars use 3 and
            // the 18-high markers use 9.
            SetLeft(head, X(value) - 6);
            SetTop(head, TrackTop - 6);
            // The begin time stands left of its marker, the end time right of its own.
            leftText.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // DesiredSize is only valid after Measure. Max(0, ...) keeps the begin text from
            // leaving the left edge.
            SetLeft(leftText, Math.Max(0, X(beginValue) - leftText.DesiredSize.Width));
            SetLeft(rightText, X(endValue));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Until a video is open, presses, moves and releases do nothing.
            if (!isOpenVideo) return;
            double f = Fraction(e);
            double x = e.GetPosition(this).X;
            // The hit zones are exactly the drawn marker rectangles. Begin wins when both match,
            // which happens only where begin equals end.
            bool onBegin = x >= X(beginValue) - MarkerWidth && x <= X(beginValue);
            bool onEnd = x >= X(endValue) && x <= X(endValue) + MarkerWidth;
            if (onBegin || onEnd)
            {
                // In mode 2, either marker moves the whole span.
                drag = mode == 2 ? Drag.Both : (onBegin ? Drag.Begin : Drag.End);
                // The offset from begin lets the span follow the pointer without jumping.
                dragOffset = f - beginValue;
            }
            else
            {
                drag = Drag.Value;
                Value = f;
                // A click off the markers raises ValueChangedRouted at once and DragOverRouted
                // again at release.
                ValueChangedRouted?.Invoke(this, new RoutedEventArgs());
            }
            // Capture keeps moves and the release arriving when the pointer leaves the bar.
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!isOpenVideo) return;
            double f = Fraction(e);
            switch (drag)
            {
                case Drag.Value:
                    Value = f;
                    break;
                case Drag.Begin:
                    // Begin cannot pass end, and end cannot pass begin.
                    BeginValue = Math.Min(f, endValue);
                    break;
                case Drag.End:
                    EndValue = Math.Max(f, beginValue);
                    break;
                case Drag.Both:
                    double length = endValue - beginValue;
                    // Clamping begin to 0..1-length keeps the length at the edges. With length
                    // 0.3, offset 0.1 and pointer 0.9, begin is 0.7 and end is 1.0.
                    double begin = Math.Max(0, Math.Min(1 - length, f - dragOffset));
                    BeginValue = begin;
                    EndValue = begin + length;
                    break;
                default:
                    // Without a drag, moving the pointer only reports the fraction under it.
                    ProgressMouseOverEvent?.Invoke(this, new DoubleValueRoutedEventArgs(f));
                    break;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // A release with no drag started here, for example before a video is open, raises
            // nothing.
            if (drag == Drag.None) return;
            Drag done = drag;
            drag = Drag.None;
            ReleaseMouseCapture();
            // Which event is raised depends on the drag kind, and a mode 2 drag raises
            // AllValueChangedEvent.
            RoutedEventHandler handler = done == Drag.Value ? DragOverRouted
                : done == Drag.Begin ? BeginValueChangedEvent
                : done == Drag.End ? EndValueChangedEvent
                : AllValueChangedEvent;
            handler?.Invoke(this, new RoutedEventArgs());
        }
    }
}
