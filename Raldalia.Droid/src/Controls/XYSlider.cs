/*
 * A two-axis slider that shades part of the view and draws a marker whose position maps linearly
 * to X and Y values between configured limits. Mode restricts it to X, Y or both. A drag moves
 * _current by the finger's offset from where it went down; the values are then recalculated from
 * _current and both change events fire. Reset animates the marker back to the centre with an
 * OverScroller, which OnDraw polls while posting further frames. When _current is null, OnDraw
 * places the marker from the stored values, so the values set before the first draw decide where
 * it starts.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using static Teltetec.DroidHelpers.Extensions.MiscExtensions;
using Android.Text.Style;
using Android.Views.Animations;
using Android.Widget;
using Teltetec.DroidHelpers.Support;

namespace Raldalia.Droid.Controls
{
    public class XYSlider : View
    {
        public enum Mode { XY, X, Y }
        /// <summary>
        /// Flags so that one vertical and one horizontal placement can be combined for each label.
        /// </summary>
        [Flags]
        public enum TextPosition { Unknown = 0, Top = 1, Bottom = 2, Left = 4, Right = 8 }

        /// <summary>
        /// The marker position in view pixels. It stays null until OnDraw first derives it from the
        /// values.
        /// </summary>
        private PointF _current;
        private PointF _start;
        /// <summary>
        /// Together with _start, this lets a drag move the marker relative to its previous position
        /// instead of jumping it to the finger.
        /// </summary>
        private PointF _touchStart;

        private bool _moving;
        private Mode _mode;
        private bool _showLabels;
        private int _textSize;
        private bool _enabled;
        private Color _fillColour;
        private Paint _fillPaint;

        private float _xValue = float.NaN;

        private float _xMax;
        private float _xMin;
        private string _xLabel;
        private int _xStrokeWidth;
        private int _xStrokeLength;
        private Color _xColour;
        private Paint _xPaint;
        private TextPaint _xTextPaint;

        private float _yValue = float.NaN;
        private float _yMax;
        private float _yMin;
        private string _yLabel;
        private int _yStrokeWidth;
        private int _yStrokeLength;
        private Color _yColour;
        private Paint _yPaint;
        private TextPaint _yTextPaint;

        /// <summary>
        /// The delay in milliseconds between animation frames posted by OnDraw while the scroller
        /// runs.
        /// </summary>
        private int _scrollFrameTime;
        private OverScroller _scroller;

        /// <summary>
        /// The gap between the marker and its label text.
        /// </summary>
        private int _padding = DpToPixels(20);

        public XYSlider(Context context) : base(context)
        {
            CreatePaints();
        }

        public XYSlider(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            ReadCustomAttributes(context, attrs);
        }

        public XYSlider(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            ReadCustomAttributes(context, attrs);
        }

        public XYSlider(IntPtr javaRef, JniHandleOwnership jni)
            : base(javaRef, jni)
        {

        }

        public event EventHandler<float> XValueChanged;
        public event EventHandler<float> YValueChanged;

        /// <summary>
        /// The setter only redraws. Once _current exists, a new value changes the label text but
        /// not the marker position.
        /// </summary>
        public float XValue
        {
            get
            {
                return _xValue;
            }
            set
            {
                _xValue = value;
                Invalidate();
            }
        }

        public float YValue
        {
            get
            {
                return _yValue;
            }
            set
            {
                _yValue = value;
                Invalidate();
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            //Ignore touches in the label height
            if (e.GetY() < this.PaddingTop)
            {
                return false;
            }

            // This compares the full action rather than a masked one, so actions that carry
            // pointer-index bits fall through without matching any case.
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    {
                        _moving = true;
                        _start = new PointF(_current.X, _current.Y);
                        _touchStart = new PointF(e.GetX(), e.GetY());
                        Invalidate();
                        // Returning true here claims the gesture so later Move and Up events
                        // arrive. It also skips the value update and the events below.
                        return true;
                    }
                case MotionEventActions.Move:
                    {
                        if (_moving)
                        {
                            var moveX = e.GetX() - _touchStart.X;
                            var moveY = e.GetY() - _touchStart.Y;

                            switch (_mode)
                            {
                                case Mode.X:
                                    // The new position is clamped to the content area inside the
                                    // padding.
                                    _current = new PointF(Clamp(_start.X + moveX, this.PaddingLeft, this.MeasuredWidth - this.PaddingRight), _current.Y);
                                    break;
                                case Mode.Y:
                                    _current = new PointF(_current.X, Clamp(_start.Y + moveY, this.PaddingTop, this.MeasuredHeight - this.PaddingBottom));
                                    break;
                                case Mode.XY:
                                    _current = new PointF(
                                        Clamp(_start.X + moveX, this.PaddingLeft, this.MeasuredWidth - this.PaddingRight),
                                        Clamp(_start.Y + moveY, this.PaddingTop, this.MeasuredHeight - this.PaddingBottom));
                                    break;
                            }

                            Invalidate();
                        }

                        break;
                    }
                case MotionEventActions.Up:
                    {
                        _moving = false;
                        _start = null;
                        Invalidate();
                        break;
                    }
            }

            if(_mode == Mode.XY || _mode == Mode.Y)
            {
                // Y is inverted, so the top means _yMax. With a height of 400, top and bottom
                // padding of 50, and limits of −6 to 6: Y = 50 gives 6, Y = 200 gives 0, and Y =
                // 350 gives −6.
                YValue = _yMin + (_yMax - _yMin) * (1f - (_current.Y - this.PaddingTop) / (this.MeasuredHeight - this.PaddingTop - this.PaddingBottom));
            }

            if (_mode == Mode.XY || _mode == Mode.X)
            {
                // For a width of 300 with no padding, limits of −6 to 6 and X = 75, the fraction
                // is 0.25 and the value is −6 + 12 × 0.25 = −3.
                XValue = _xMin + (_xMax - _xMin) * ((_current.X - this.PaddingLeft) / (this.MeasuredWidth - this.PaddingLeft - this.PaddingRight));

            }

            // Both events fire for every action that reaches this point, including Up, whether or
            // not the value changed.
            this.XValueChanged?.Invoke(this, this.XValue);
            this.YValueChanged?.Invoke(this, this.YValue);

            return base.OnTouchEvent(e);
        }

        public void Reset()
        {
            var prevPos = new PointF(_current.X, _current.Y);

            // Reset puts the handle in the middle of the content area, which is the midpoint value.
            _current = new PointF(
                Clamp(((this.MeasuredWidth - this.PaddingLeft - this.PaddingRight) * (0.5f)) + this.PaddingLeft, this.PaddingLeft, this.MeasuredWidth - this.PaddingRight),
                Clamp(((this.MeasuredHeight - this.PaddingTop - this.PaddingBottom) * (0.5f)) + this.PaddingTop, this.PaddingTop, this.MeasuredHeight - this.PaddingBottom));

            _scroller = new OverScroller(this.Context, new DecelerateInterpolator());
            // The deltas are truncated to whole pixels. The scroller uses its default duration.
            _scroller.StartScroll((int)prevPos.X, (int)prevPos.Y, (int)(_current.X - prevPos.X), (int)(_current.Y - prevPos.Y));
            Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (_scroller != null)
            {
                // This advances the animation by elapsed time. _current then follows the
                // scroller's current position.
                _scroller.ComputeScrollOffset();
                _current = new PointF(_scroller.CurrX, _scroller.CurrY);
            }

            if (_current == null)
            {
                // This is the inverse of the touch mapping, with Y inverted. With limits of −6 to
                // 6, an X value of 3 gives 0.75 of the width, and a Y value of 3 gives 0.25 of the
                // height from the top.
                var startXPc = (_xValue - _xMin) / (_xMax - _xMin);
                var startYPc = 1f - (_yValue - _yMin) / (_yMax - _yMin);

                _current = new PointF(Clamp(((this.MeasuredWidth - this.PaddingLeft - this.PaddingRight) * (startXPc)) + this.PaddingLeft, this.PaddingLeft, this.MeasuredWidth - this.PaddingRight),
                    Clamp(((this.MeasuredHeight - this.PaddingTop - this.PaddingBottom) * (startYPc)) + this.PaddingTop, this.PaddingTop, this.MeasuredHeight - this.PaddingBottom));
            }

            if(_current != null)
            { 
                var drawX = (float)_current.X;
                var drawY = (float)_current.Y;

                switch (_mode)
                {
                    case Mode.X:
                        // X shades to the left of the marker, and Y shades below it. XY shades the
                        // top-right and bottom-left regions around the marker.
                        canvas.DrawRect(new Rect(0, 0, (int)drawX, canvas.Height), _fillPaint);
                        break;
                    case Mode.Y:
                        canvas.DrawRect(new Rect(0, (int)drawY, canvas.Width, canvas.Height), _fillPaint);
                        break;
                    case Mode.XY:
                        canvas.DrawRect(new Rect((int)drawX, 0, canvas.Width, (int)drawY), _fillPaint);
                        canvas.DrawRect(new Rect(0, (int)drawY, (int)drawX, canvas.Height), _fillPaint);
                        break;
                }

                if (_mode == Mode.XY || _mode == Mode.Y)
                {
                    // This pulls the line up by half its stroke so it stays inside the bottom
                    // edge.
                    drawY = Math.Min(drawY, (float)(canvas.Height - _yStrokeWidth / 2));

                    // The horizontal tick runs _xStrokeLength to the right of the marker, or is
                    // pinned to the right edge when it would overflow.
                    if (drawX + _xStrokeLength > canvas.Width)
                    {
                        canvas.DrawLine((float)canvas.Width - _xStrokeLength, drawY, canvas.Width, drawY, _yPaint);
                    }
                    else
                    {
                        canvas.DrawLine(drawX, drawY, drawX + _xStrokeLength, drawY, _yPaint);
                    }
                }

                if (_mode == Mode.XY || _mode == Mode.X)
                {
                    drawX = Math.Min(drawX, (float)(canvas.Width - _xStrokeWidth / 2));

                    // The vertical tick rises _yStrokeLength above the marker. Near the top, it is
                    // pinned to start at PaddingTop.
                    if (drawY < (_yStrokeLength + this.PaddingTop))
                    {
                        canvas.DrawLine(drawX, this.PaddingTop, drawX, this.PaddingTop + _yStrokeLength, _xPaint);
                    }
                    else
                    {
                        canvas.DrawLine(drawX, drawY - _yStrokeLength, drawX, drawY, _xPaint);
                    }
                }

                if (_showLabels)
                {
                    DrawLabels(canvas, drawX, drawY);
                }
            }

            base.OnDraw(canvas);


            // While the scroller exists, another frame is posted. After the scroller finishes, it
            // is cleared, but one last frame is still scheduled.
            if (_scroller != null)
            {
                if (_scroller.IsFinished)
                {
                    _scroller = null;
                }

                this.PostInvalidateDelayed(_scrollFrameTime);
            }
        }

        private void DrawLabels(Canvas canvas, float x, float y)
        {
            StaticLayout layoutY = null, layoutX = null;
            PointF pointY = null, pointX = null;

            var positionY = TextPosition.Unknown;
            var positionX = TextPosition.Unknown;

            if (_mode == Mode.XY || _mode == Mode.Y)
            {
                layoutY = new StaticLayout(GetLabelText(_yValue, _yLabel), _yTextPaint, canvas.Width, Android.Text.Layout.Alignment.AlignNormal, 1, 0, false);

                float textXStart = x + _padding;

                // The last line is the unit label line when a unit label is set. If it would overflow to the
                // right, the text is right-aligned and placed left of the handle. With
                // AlignOpposite, the negative translation moves the full-width layout so its right
                // edge sits _padding before x.
                if (x + layoutY.GetLineWidth(layoutY.LineCount - 1) > canvas.Width)
                {
                    positionY |= TextPosition.Left;
                    layoutY = new StaticLayout(GetLabelText(_yValue, _yLabel), _yTextPaint, canvas.Width, Android.Text.Layout.Alignment.AlignOpposite, 1, 0, false);
                    textXStart = -1 * (canvas.Width - x + _padding);
                }
                else
                {
                    positionY |= TextPosition.Right;
                }

                // By default the label goes below the marker. If it would pass the bottom, it
                // moves above: for y 300, padding 40 and a text height of 100, the start becomes
                // 340 − 100 − 80 = 160, so the text ends 40 pixels above the marker.
                float textYStart = y + _padding;

                if (textYStart + layoutY.GetLineBottom(layoutY.LineCount - 1) > canvas.Height)
                {
                    positionY |= TextPosition.Top;
                    textYStart -= (layoutY.GetLineBottom(layoutY.LineCount - 1) + 2 * _padding);
                }
                else
                {
                    positionY |= TextPosition.Bottom;
                }

                pointY = new PointF(textXStart, textYStart);
            }

            if (_mode == Mode.XY || _mode == Mode.X)
            {
                // The X label starts right-aligned across the full width. Translating by −(W − x +
                // padding) puts its right edge at x − padding: for W 1000, x 600 and padding 40,
                // the translation is −440 and the edge lands at 560.
                layoutX = new StaticLayout(GetLabelText(_xValue, _xLabel), _xTextPaint, canvas.Width, Android.Text.Layout.Alignment.AlignOpposite, 1, 0, false);

                float textXStart = -1 * (canvas.Width - x + _padding);

                // The label goes above the marker. It is moved below the marker if it would start
                // inside the top padding.
                float textYStart = y - layoutX.GetLineBottom(layoutX.LineCount - 1) - _padding;

                if (textYStart < this.PaddingTop)
                {
                    positionX |= TextPosition.Bottom;
                    textYStart = y + _padding;
                }
                else
                {
                    positionX |= TextPosition.Top;
                }

                // This checks whether the text is wider than the space to the left of the marker,
                // that is, whether x − padding is less than the line width. For x 100, padding 40
                // and a width of 80, the label moves to the right of the marker.
                if (textXStart < -1 * canvas.Width + layoutX.GetLineWidth(layoutX.LineCount - 1))
                {
                    positionX |= TextPosition.Right;
                    layoutX = new StaticLayout(GetLabelText(_xValue, _xLabel), _xTextPaint, canvas.Width, Android.Text.Layout.Alignment.AlignNormal, 1, 0, false);
                    textXStart = x + _padding;
                }
                else
                {
                    positionX |= TextPosition.Left;
                }

                pointX = new PointF(textXStart, textYStart);
            }

            // Only XY mode can reach this branch. In a single-axis mode one position stays Unknown
            // while the other gets two flags. When both labels land on the same side, the Y label
            // is pushed a further text height plus half the padding away.
            if (positionY == positionX)
            {
                if (positionY.HasFlag(TextPosition.Top))
                {
                    pointY.Y = pointY.Y - layoutY.GetLineBottom(layoutY.LineCount - 1) - (_padding / 2);
                }
                else if (positionY.HasFlag(TextPosition.Bottom))
                {
                    pointY.Y = pointY.Y + layoutY.GetLineBottom(layoutY.LineCount - 1) + (_padding / 2);
                }
            }

            if (layoutY != null)
            {
                // Saving and restoring the matrix confines the translation to this layout's
                // drawing.
                canvas.Save(SaveFlags.Matrix);
                canvas.Translate(pointY.X, pointY.Y);
                layoutY.Draw(canvas);
                canvas.Restore();
            }

            if (layoutX != null)
            {
                canvas.Save(SaveFlags.Matrix);
                canvas.Translate(pointX.X, pointX.Y);
                layoutX.Draw(canvas);
                canvas.Restore();
            }
        }

        private float Clamp(float val, float min, float max)
        {
            // The bounds are inclusive.
            return val <= min ? min : val >= max ? max : val;
        }

        private void ReadCustomAttributes(Context ctx, IAttributeSet attrs)
        {
            var arr = ctx.ObtainStyledAttributes(attrs, Resource.Styleable.XYSlider, 0, 0);
            try
            {
                // The mode name is matched with case sensitivity. A missing or unknown name leaves
                // XY, the enum's default.
                Enum.TryParse(arr.GetString(Resource.Styleable.XYSlider_mode), out _mode);
                _showLabels = arr.GetBoolean(Resource.Styleable.XYSlider_showLabels, false);
                _textSize = arr.GetDimensionPixelSize(Resource.Styleable.XYSlider_labelSize, 55);

                _xMin = arr.GetFloat(Resource.Styleable.XYSlider_xMin, -6f);
                _xMax = arr.GetFloat(Resource.Styleable.XYSlider_xMax, 6f);
                _xLabel = arr.GetString(Resource.Styleable.XYSlider_xLabel);
                _xStrokeWidth = arr.GetDimensionPixelSize(Resource.Styleable.XYSlider_xStrokeWidth, DpToPixels(2));
                _xStrokeLength = arr.GetDimensionPixelSize(Resource.Styleable.XYSlider_xStrokeLength, DpToPixels(20));
                _xColour = arr.GetColor(Resource.Styleable.XYSlider_xColour, Color.White.ToArgb());

                _yMin = arr.GetFloat(Resource.Styleable.XYSlider_yMin, -6f);
                _yMax = arr.GetFloat(Resource.Styleable.XYSlider_yMax, 6f);
                _yLabel = arr.GetString(Resource.Styleable.XYSlider_yLabel);
                _yStrokeWidth = arr.GetDimensionPixelSize(Resource.Styleable.XYSlider_yStrokeWidth, DpToPixels(2));
                _yStrokeLength = arr.GetDimensionPixelSize(Resource.Styleable.XYSlider_yStrokeLength, DpToPixels(20));
                _yColour = arr.GetColor(Resource.Styleable.XYSlider_yColour, new Color(255, 69, 79).ToArgb());

                _fillColour = new Color(0, 0, 0, 51);

                // Each value starts at the midpoint of its range, for example 0 for the default
                // range of −6 to 6.
                _xValue = _xMin + (_xMax - _xMin) / 2f;
                _yValue = _yMin + (_yMax - _yMin) / 2f;

                var framesPerSecond = Device.AnimationsEnabled ? 30 : 60;
                // Integer division gives 33 ms for 30 frames per second and 16 ms for 60.
                _scrollFrameTime = 1000 / framesPerSecond;

                // Paints are built here because their colours and widths come from the attributes
                // just read. The finally block recycles the attribute array even if reading fails.
                CreatePaints();
            }
            finally
            {
                arr.Recycle();
            }
        }

        private void CreatePaints()
        {
            _xPaint = new Paint();
            _xPaint.Color = _xColour;
            _xPaint.AntiAlias = true;
            _xPaint.StrokeWidth = _xStrokeWidth;

            _yPaint = new Paint();
            _yPaint.Color = _yColour;
            _yPaint.AntiAlias = true;
            _yPaint.StrokeWidth = _yStrokeWidth;

            var typeface = TypefaceCache.Get("Roboto-Thin.ttf");

            _xTextPaint = new TextPaint(PaintFlags.AntiAlias);
            // Each label takes the colour of its axis line.
            _xTextPaint.Color = _xPaint.Color;
            _xTextPaint.TextSize = _textSize;
            _xTextPaint.SetTypeface(typeface);

            _yTextPaint = new TextPaint(PaintFlags.AntiAlias);
            _yTextPaint.Color = _yPaint.Color;
            _yTextPaint.TextSize = _textSize;
            _yTextPaint.SetTypeface(typeface);

            _fillPaint = new Paint();
            _fillPaint.Color = _fillColour;
        }

        private string GetLabelText(float val, string label)
        {
            // Values below −0.5 use "#", which prints the rounded value with its minus sign, so
            // −3.2 becomes "-3". Other values use "+0", which forces a plus sign, so 2.6 becomes
            // "+3". A unit label, when present, goes on a second line.
            if(val < -0.5f)
            {
                return !string.IsNullOrEmpty(label) ? string.Format("{0:#}\n{1}", val, label) : string.Format("{0:#}", val);
            }
            else
            {
                return !string.IsNullOrEmpty(label) ? string.Format("{0:+0}\n{1}", val, label) : string.Format("{0:+0}", val);
            }
        }
    }
}
