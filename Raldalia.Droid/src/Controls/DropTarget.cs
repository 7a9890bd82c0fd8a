/*
 * Draws a circular drop zone whose look follows one of four states: a translucent filled circle
 * with a dashed outline, an extra outer ring while an item is over it, and an optional cross for a
 * remove target. The XML attributes set the remove flag, the starting state and the dash length.
 * The paints are built after those are read, because the dash effect and the cross paint depend on
 * them. Setting CurrentState triggers a redraw.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using static Teltetec.DroidHelpers.Extensions.MiscExtensions;

namespace Raldalia.Droid.Controls
{
    public class DropTarget : View
    {
        public enum State
        {
            Default,
            Available,
            Unavailable,
            Over
        }

        private Paint _stroke;
        private Paint _fill;
        private Paint _ring;
        private Paint _cross;
        /// <summary>
        /// -1 marks the radius as not yet computed. OnDraw fills it in once from the first canvas
        /// size, and a later resize does not recompute it.
        /// </summary>
        private int _circleRadius = -1;
        private bool _isRemove;
        private int _dashLength;
        private State _currentState;

        public State CurrentState
        {
            get
            {
                return _currentState;
            }
            set
            {
                _currentState = value;
                Invalidate();
            }
        }

        public DropTarget(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Attributes must be read before the paints are created, because CreatePaints uses
            // _dashLength and _isRemove.
            ReadAttributes(context, attrs);
            CreatePaints();
        }

        public DropTarget(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            ReadAttributes(context, attrs);
            CreatePaints();
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (_circleRadius == -1)
            {
                // Half the shorter canvas side, minus a 10 dp margin. For a 200×300 canvas with
                // DpToPixels(10) returning 20, the radius is 100 − 20 = 80.
                _circleRadius = Math.Min(canvas.Width, canvas.Height) / 2 - DpToPixels(10);
            }

            switch (_currentState)
            {
                // Available and Over share the same colours. Over differs only by the outer ring
                // drawn below.
                case State.Available:
                case State.Over:
                    _stroke.Color = new Color(255, 255, 255);
                    _fill.Color = new Color(0, 0, 0, 76);
                    break;
                case State.Unavailable:
                    _stroke.Color = new Color(255, 255, 255, 25);
                    _fill.Color = new Color(0, 0, 0, 25);
                    break;
                default:
                    _stroke.Color = new Color(255, 255, 255, 127);
                    _fill.Color = new Color(0, 0, 0, 48);
                    break;
            }

            var centerX = canvas.Width / 2;
            var centerY = canvas.Height / 2;

            canvas.DrawCircle(centerX, centerY, _circleRadius, _fill);
            canvas.DrawCircle(centerX, centerY, _circleRadius, _stroke);

            if (CurrentState == State.Over)
            {
                // The ring sits 5 dp outside the circle and uses a 10 dp stroke.
                canvas.DrawCircle(centerX, centerY, _circleRadius + DpToPixels(5), _ring);
            }

            if (_isRemove)
            {
                // Each cross arm reaches 7.5% of the width from the centre. For a width of 200, r
                // is 15, so each diagonal spans 30 pixels.
                var r = (canvas.Width * 0.15f) / 2;
                canvas.DrawLine(centerX - r, centerY - r, centerX + r, centerY + r, _cross);
                canvas.DrawLine(centerX + r, centerY - r, centerX - r, centerY + r, _cross);
            }
        }

        private void ReadAttributes(Context ctx, IAttributeSet attrs)
        {
            var arr = ctx.ObtainStyledAttributes(attrs, Resource.Styleable.DropTarget, 0, 0);

            _isRemove = arr.GetBoolean(Resource.Styleable.DropTarget_isRemove, false);

            var defaultState = arr.GetString(Resource.Styleable.DropTarget_defaultState);
            if (defaultState != null)
            {
                // The match ignores case. An unrecognised name leaves the state at Default,
                // because TryParse writes the enum's default value when it fails.
                Enum.TryParse(defaultState, true, out _currentState);
            }

            _dashLength = arr.GetDimensionPixelSize(Resource.Styleable.DropTarget_dashLength, DpToPixels(5));

            arr.Recycle();
        }

        private void CreatePaints()
        {
            _stroke = new Paint();

            _fill = new Paint();
            _ring = new Paint() { Color = new Color(255, 255, 255, 12) };

            // Dashes and gaps are both _dashLength long, with a phase of 1.
            var dashPathEffect = new DashPathEffect(new float[] { _dashLength, _dashLength }, 1);
            _stroke.SetPathEffect(dashPathEffect);
            _stroke.SetStyle(Paint.Style.Stroke);
            _stroke.StrokeWidth = DpToPixels(1);

            _ring.SetStyle(Paint.Style.Stroke);
            _ring.StrokeWidth = DpToPixels(10);
            
            // The cross paint exists only for remove targets. OnDraw uses it only under the same
            // flag.
            if (_isRemove)
            {
                _cross = new Paint() { Color = Color.White };
                _cross.SetStyle(Paint.Style.Stroke);
                _cross.StrokeWidth = DpToPixels(1);
            }
        }

    }
}
