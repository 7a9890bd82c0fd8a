/*
 * A vertical volume slider. Dragging the handle moves the slider view, the handle and the
 * percentage text together along Y, and converts that position into a value from 0 to
 * NumberOfSteps. Setting Value works the other way: it clamps the value, raises ValueChanged,
 * updates the text and moves the views. _posY holds the shared position. Its range runs from
 * TopOffset at the top to the container height minus BottomOffset at the bottom, and the top means
 * the highest value.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Raldalia.Droid;

namespace Raldalia.Droid.Controls
{
    public class VolumeSlider : RelativeLayout
    {
        private static readonly int InvalidPointerId = -1;

        public int NumberOfSteps { get; set; } = 100;
        /// <summary>
        /// The offset defaults are in dp. The constructor converts them to pixels, so any value
        /// assigned later is taken as pixels.
        /// </summary>
        public int BottomOffset { get; set; } = 230;
        public int TopOffset { get; set; } = 125;

        private int _activePointerId = InvalidPointerId;
        private float _lastTouchY;
        private float _posY;
        private float _value;

        public VolumeSlider(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.SliderView, this, true);
            // The offsets are scaled by screen density. At a density of 2.0, 230 becomes 460
            // pixels and 125 becomes 250.
            BottomOffset = (int)(BottomOffset * Resources.DisplayMetrics.Density);
            TopOffset = (int)(TopOffset * Resources.DisplayMetrics.Density);

            LayoutChange += OnLayoutChanged;
            VolumeHandle.Touch += VolumeHandleTouched;
        }

        public event System.EventHandler ValueChanged;
        public event System.EventHandler TouchStarted;
        public event System.EventHandler TouchEnded;

        public TextView VolumeTextView => FindViewById<TextView>(Resource.Id.volume_text);
        public View VolumeSliderContainerView => FindViewById<View>(Resource.Id.volume_slider_base_container_view);
        public View VolumeSliderView => FindViewById<View>(Resource.Id.slider_view);
        public View VolumeHandle => FindViewById<View>(Resource.Id.volume_handle);
        /// <summary>
        /// This is the distance the slider travels. For a measured container of 1000 pixels with
        /// offsets of 460 and 250, it is 290.
        /// </summary>
        public int ContainerHeightMinusOffset => VolumeSliderContainerView.MeasuredHeight - BottomOffset - TopOffset;
        public int ContainerHeightMinusBottomOffset => VolumeSliderContainerView.MeasuredHeight - BottomOffset;
        public float Value
        {
            get
            {
                return this._value;
            }
            set
            {
                // The value is clamped to between 0 and NumberOfSteps. ValueChanged is raised on
                // every set, even when the value does not change.
                if (value > NumberOfSteps)
                {
                    this._value = NumberOfSteps;
                }
                else if (value < 0)
                {
                    this._value = 0;
                }
                else
                {
                    this._value = value;
                }

                ValueChanged?.Invoke(this, new System.EventArgs());

                SetVolumeText(_value);

                UpdateViewHeightFromVolume(_value);
            }
        }

        private bool HandleTouch(MotionEvent e)
        {
            // The mask strips the pointer-index bits, so a second finger's down and up arrive as
            // PointerDown and PointerUp.
            var action = e.Action & MotionEventActions.Mask;
            switch (action)
            {
                case MotionEventActions.Down:
                    {
                        // Screen coordinates are used so the delta is not affected by the view
                        // moving under the finger.
                        _lastTouchY = e.RawY;
                        _activePointerId = e.GetPointerId(0);

                        TouchStarted?.Invoke(this, new System.EventArgs());
                        break;
                    }
                case MotionEventActions.Move:
                    {
                        var pointerIndex = e.FindPointerIndex(_activePointerId);
                        var y = e.RawY;
                        var dy = y - _lastTouchY;

                        // This keeps _posY within the travel range: no higher than TopOffset and
                        // no lower than the container height minus BottomOffset.
                        if ((_posY + dy) <= TopOffset)
                        {
                            _posY = TopOffset;
                        }
                        else if ((_posY + dy) > ContainerHeightMinusBottomOffset)
                        {
                            _posY = ContainerHeightMinusBottomOffset;
                        }
                        else
                        {
                            _posY += dy;
                        }

                        VolumeSliderView.TranslationY = _posY;
                        // The handle is centred on _posY, and the text sits just above it.
                        VolumeHandle.TranslationY = _posY - (VolumeHandle.Height/2);
                        VolumeTextView.TranslationY = _posY - VolumeTextView.Height;
                        _lastTouchY = y;

                        var volume = VolumeFromViewHeight();
                        // The field is set directly rather than through Value. This avoids
                        // repositioning the views a second time and clamping again, since
                        // VolumeFromViewHeight already clamps.
                        _value = volume;

                        SetVolumeText(volume);

                        ValueChanged?.Invoke(this, new System.EventArgs());
                        break;
                    }
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    {
                        _activePointerId = InvalidPointerId;

                        TouchEnded?.Invoke(this, new System.EventArgs());
                        break;
                    }
                case MotionEventActions.PointerUp:
                    {
                        var pointerIndex = ((int)e.Action & (int)MotionEventActions.PointerIndexMask) >> (int)MotionEventActions.PointerIndexShift;
                        var pointerId = e.GetPointerId(pointerIndex);
                        if (pointerId == _activePointerId)
                        {
                            // When the tracked finger lifts, tracking moves to the other pointer.
                            // TouchEnded is still raised.
                            var newPointerIndex = pointerIndex == 0 ? 1 : 0;
                            _lastTouchY = e.GetY(newPointerIndex);
                            _activePointerId = e.GetPointerId(newPointerIndex);
                        }

                        TouchEnded?.Invoke(this, new System.EventArgs());
                        break;
                    }
            }
            return true;
        }

        private void VolumeHandleTouched(object sender, TouchEventArgs e)
        {
            HandleTouch(e.Event);
        }

        private void SetVolumeText(float volume)
        {
            // The value is divided by 100 and formatted as a whole percent in the current culture.
            // The percent symbol is then found and given its own text appearance; for example, 37
            // shows as 37 with a styled percent sign.
            var percentageValue = volume / 100f;
            var percentageText = percentageValue.ToString("P0", CultureInfo.CurrentCulture);
            var format = CultureInfo.CurrentCulture.NumberFormat;
            var idx = percentageText.IndexOf(format.PercentSymbol, System.StringComparison.Ordinal);
            var percentageString = new SpannableString(percentageText);
            percentageString.SetSpan(new TextAppearanceSpan(Context, Resource.Style.TextAppearanceVolumePercentSymbol), idx,
                idx + format.PercentSymbol.Length, 0);

            VolumeTextView.SetText(percentageString, TextView.BufferType.Spannable);
        }

        private int VolumeFromViewHeight()
        {
            // The value measures distance from the bottom, because the top means the highest
            // value. With TopOffset 250, a travel of 290 and 100 steps, a _posY of 250 gives 100,
            // and a _posY of 395 gives 100 − 0.5 × 100 = 50.
            var percentageValue = Math.Round((NumberOfSteps - ((_posY - TopOffset) / ContainerHeightMinusOffset) *
                                              NumberOfSteps), 0, MidpointRounding.AwayFromZero);
            return Clamp((int)percentageValue,0 , NumberOfSteps);
        }

        private void UpdateViewHeightFromVolume(float volume)
        {
            // This is the inverse of VolumeFromViewHeight. A volume of 50 over a travel of 290
            // gives a height of 145, so _posY = 290 − 145 + 250 = 395. A zero duration moves the
            // views immediately.
            var viewHeight = ((float)ContainerHeightMinusOffset / (float)NumberOfSteps) * (volume);
            _posY = ContainerHeightMinusOffset - viewHeight + TopOffset;
            VolumeSliderView.Animate().SetDuration(0).TranslationY(_posY);
            VolumeHandle.Animate().SetDuration(0).TranslationY(_posY - VolumeHandle.Height/2);
            VolumeTextView.Animate().SetDuration(0).TranslationY(_posY - VolumeTextView.Height);
        }

        private int Clamp(int val, int min, int max)
        {
            return val < min ? min : val > max ? max : val;
        }

        private void OnLayoutChanged(object sender, View.LayoutChangeEventArgs e)
        {
            // An OldBottom of 0 marks the first layout. Before that, the measured height is 0 and
            // no position can be computed.
            if (e.OldBottom == 0)
            {
                UpdateViewHeightFromVolume(Value);
            }
        }
    }
}
