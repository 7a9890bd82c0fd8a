/*
 * Activity base for a list with a highlight view that slides to the selected row. Subclasses
 * supply the recycler, its item template, the highlight view and the selected index. On resume it
 * installs a layout manager whose vertical scrolling can be switched off, checks once after layout
 * whether every row fits, and moves the highlight on scrolls and on SelectedIndex changes from the
 * view model. While scrolling is off, flings anywhere on screen step the selection instead.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Teltetec.DroidHelpers.Extensions;
using Raldalia.Application.ViewModels;
using Raldalia.Droid.Styles;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform.WeakSubscription;

namespace Raldalia.Droid.Views.Base
{
	public abstract class RecyclerViewWithHighlightBase<T> : RaldaliaView<T>
		where T : ViewModelBase
	{
		private ScrollControlLayoutManager _lm;
		private MvxNotifyPropertyChangedEventSubscription _propertyChangedToken;
		private GestureDetectorCompat _gestureDetector;

		public RecyclerViewWithHighlightBase(int layoutId) : base(layoutId)
		{
		}

		protected abstract MvxRecyclerView Recycler { get; }
		protected abstract int ItemTemplateId { get; }
		protected int SelectHighlightVerticalOffset { get; set; }
		protected abstract View SelectHighlight { get; }
		protected abstract int SelectedIndex { get; set; }

		public override bool DispatchTouchEvent(MotionEvent ev)
		{
			// Touches reach the fling detector only while list scrolling is off; the event is
			// passed on in every case.
			if (!_lm.ScrollEnabled)
			{
				_gestureDetector?.OnTouchEvent(ev);
			}

			return base.DispatchTouchEvent(ev);
		}

		protected override void OnContentSet()
		{
			base.OnContentSet();
			Recycler.ItemTemplateId = ItemTemplateId;

			// A positive vertical velocity decrements SelectedIndex; any other velocity increments
			// it.
			_gestureDetector = new GestureDetectorCompat(this, new FlingGestureListener(() =>
			{
				SelectedIndex--;
			}, () =>
			{
				SelectedIndex++;
			}));
		}

		protected override void OnResume()
		{
			// The handler matches the name "SelectedIndex", so the view model's property must
			// carry that name.
			_propertyChangedToken = ViewModel.WeakSubscribe(OnPropertyChanged);
			_lm = new ScrollControlLayoutManager(this, LinearLayoutManager.Vertical);
			Recycler.SetLayoutManager(_lm);
			// The handler removes itself on its first call, so the fit check runs once per resume.
			Recycler.ViewTreeObserver.GlobalLayout += OnRecyclerMeasured;

			base.OnResume();
			Recycler.AddOnScrollListener(new ScrollListener(OnRecyclerScrolled));
		}

		protected override void OnPause()
		{
			base.OnPause();
			_propertyChangedToken?.Dispose();
		}

		private void OnRecyclerMeasured(object sender, EventArgs e)
		{
			Recycler.ViewTreeObserver.GlobalLayout -= OnRecyclerMeasured;
			// The highlight is parked at the recycler's height, below the rows, until a selection
			// is placed.
			SelectHighlight.TranslationY = Recycler.Height;
			// Scrolling is turned off when the last fully visible position plus one equals the
			// item count, i.e. all rows are on screen.
			_lm.ScrollEnabled = !(_lm.FindLastCompletelyVisibleItemPosition() + 1 == _lm.ItemCount);
		}

		/// <summary>
		/// The first time the selected row is found, the highlight slides in after 350 ms; later
		/// moves are immediate.
		/// </summary>
		private bool _firstSelect = true;
		private void OnRecyclerScrolled(int x, int y)
		{
			if (_firstSelect)
			{
				SelectHighlight.TranslationY = Recycler.Height;
			}

			// -1 means no selection, and the highlight stays where it is.
			if (SelectedIndex == -1)
			{
				return;
			}

			var viewFound = _lm.FindViewByPosition(SelectedIndex);
			if (viewFound != null)
			{
				if (_firstSelect)
				{
					_firstSelect = false;
					SelectHighlight
						.Animate()
						.TranslationY(GetSelectHighlightTranslation(viewFound))
						.SetStartDelay(350)
						.SetInterpolator(new Android.Views.Animations.DecelerateInterpolator())
						.Start();
				}
				else
					SelectHighlight.TranslationY = GetSelectHighlightTranslation(viewFound);
			}
			else
			{
				// If the selected row has no laid-out view, the highlight parks just above the top
				// (-2 dp) or at the bottom edge.
				var firstItem = _lm.FindFirstVisibleItemPosition();
				var lastItem = _lm.FindLastVisibleItemPosition();
				if (SelectedIndex < firstItem)
				{
					SelectHighlight.TranslationY = -2.DpToPixels();
				}
				else if (SelectedIndex > lastItem)
				{
					SelectHighlight.TranslationY = Recycler.Height;
				}
			}
		}

		void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(SelectedIndex))
			{
				// If the row is not laid out, nothing moves here, and the next scroll places the
				// highlight.
				var viewFound = _lm.FindViewByPosition(SelectedIndex);
				if (viewFound != null)
				{
					SelectHighlight.ClearAnimation();
					SelectHighlight
						.Animate()
						.TranslationY(GetSelectHighlightTranslation(viewFound))
						.SetStartDelay(0)
						.SetInterpolator(new Android.Views.Animations.DecelerateInterpolator())
						.Start();
				}
			}
		}

		private float GetSelectHighlightTranslation(View v)
		{
			// Example: at density 2, with the row at y = -40 and offset 0, max(-4, -40) gives -4,
			// so the highlight never goes higher than -2 dp.
			return Math.Max(-2.DpToPixels(), v.GetY() + SelectHighlightVerticalOffset);
		}

		private class ScrollControlLayoutManager : LinearLayoutManager
		{
			public bool ScrollEnabled { get; set; } = true;

			public ScrollControlLayoutManager(Context context, int orientation) : base(context, orientation, false)
			{
			}

			/// <summary>
			/// The recycler asks this before it scrolls, so false freezes the list.
			/// </summary>
			public override bool CanScrollVertically()
			{
				return ScrollEnabled;
			}

			public override bool CanScrollHorizontally()
			{
				return false;
			}
		}

		private class ScrollListener : RecyclerView.OnScrollListener
		{
			private readonly Action<int, int> _onScroll;

			public ScrollListener(Action<int, int> onScroll)
			{
				_onScroll = onScroll;
			}

			public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
			{
				_onScroll.Invoke(dx, dy);
			}
		}

		private class FlingGestureListener : GestureDetector.SimpleOnGestureListener
		{
			private readonly Action _flingUpwards;
			private readonly Action _flingDownwards;

			public FlingGestureListener(Action flingUpwards, Action flingDownwards)
			{
				_flingDownwards = flingDownwards;
				_flingUpwards = flingUpwards;
			}

			/// <summary>
			/// Returning true from OnDown lets the detector keep tracking the gesture and report
			/// the fling.
			/// </summary>
			public override bool OnDown(MotionEvent e)
			{
				return true;
			}

			public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
			{
				if (velocityY > 0)
				{
					_flingUpwards?.Invoke();
				}
				else
				{
					_flingDownwards?.Invoke();
				}

				return base.OnFling(e1, e2, velocityX, velocityY);
			}
		}
	}
}
