/*
 * Shows radio content as a grid inside a fragment placed in the home container, and adds the
 * fragment to the back stack unless the view model is the home view. Whenever the RadioContent
 * collection changes, the grid's layout manager is rebuilt from the first content entry. A first
 * entry of type Stations gives three equal columns; anything else gives two columns in which only
 * the recommended entry and the one after it are half width. A single item decoration is added
 * once and handed each new layout manager so it can pad the half-width tiles. The collection
 * subscription is weak and lasts from OnResume to OnPause.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Android.Animation;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Teltetec.DroidHelpers.Extensions;
using Raldalia.Application.ViewModels.Radio;
using Raldalia.Droid.Adapters;
using Raldalia.Droid.Messages;
using Raldalia.Droid.Views.Base;
using MvvmCross.Platform.WeakSubscription;

namespace Raldalia.Droid.Views.Radio
{
    public class RadioView : RaldaliaRecyclerFragment<RadioViewModel>
    {
        RadioItemDecoration _decorator;
        public RadioView() : base(Resource.Layout.RadioView, Resource.Id.recycler)
        {
        }

        public override int ContainerId => Resource.Id.homeContainer;

        public override bool AddToBackStack => !ViewModel.IsHome;

        private MvxNotifyCollectionChangedEventSubscription _contentChanged;
        
        public override void OnResume()
        {
            base.OnResume();
            // The stored subscription is disposed in OnPause, so collection changes while the
            // fragment is paused do not rebuild the layout.
            _contentChanged = ViewModel?.RadioContent.WeakSubscribe(OnRadioContentCollectionChanged);
        }
        public override void OnPause()
        {
            _contentChanged?.Dispose();
            base.OnPause();
        }

        GridLayoutManager _lm;
        protected override void OnContentSet(View view)
        {
            base.OnContentSet(view);
            // The decorator starts with no layout manager and gets one when the layout manager is
            // first built below. GetItemOffsets reads LayoutManager.SpanCount, so it needs that
            // assignment before items are laid out.
            _decorator = new RadioItemDecoration(null);
            Recycler.AddItemDecoration(_decorator);
            Recycler.Adapter = new RadioContentRecyclerAdapter(BindingContext);
            // Builds the first layout manager straight away, because the collection subscription
            // only starts in OnResume.
            OnRadioContentCollectionChanged(null, null);
        }

        /// <summary>
        /// A new GridLayoutManager is created on every change, and the decorator receives it before
        /// the recycler does. An empty or null collection takes the two-column branch.
        /// </summary>
        void OnRadioContentCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var content = ViewModel?.RadioContent?.FirstOrDefault();
            if (content?.Type == RadioContent.ContentType.Stations)
            {
                _lm = new GridLayoutManager(Recycler.Context, 3);
                _decorator.LayoutManager = _lm;
                Recycler.SetLayoutManager(_lm);
            }
            else
            {
                _lm = new GridLayoutManager(Recycler.Context, 2);
                _lm.SetSpanSizeLookup(RadioSpanSizeLookup.FromContent(ViewModel?.RadioContent));
                _decorator.LayoutManager = _lm;
                Recycler.SetLayoutManager(_lm);
            }
        }

        /// <summary>
        /// Looked up on the fragment's root view, so it can only be used once that view exists.
        /// </summary>
        public EditText SearchBox => _searchBox ?? (_searchBox = View.FindViewById<EditText>(Resource.Id.search_box));

        private EditText _searchBox;

        class RadioSpanSizeLookup : GridLayoutManager.SpanSizeLookup
        {
            public static RadioSpanSizeLookup FromContent(IList<RadioContent> content)
            {
                var lookup = new RadioSpanSizeLookup();
                var recommended = content?.FirstOrDefault(r => r.Type == RadioContent.ContentType.RecommendedRadio);
                if (recommended != null)
                {
                    lookup._recommendedLowerBound = content.IndexOf(recommended);
                    lookup._recommendedUpperBound = lookup._recommendedLowerBound + 1;
                }
                return lookup;
            }
            int _recommendedUpperBound = -1;
            int _recommendedLowerBound = -1;

            public override int GetSpanSize(int position)
            {
                if (position >= _recommendedLowerBound && position <= _recommendedUpperBound) return 1;
                return 2;
            }
        }

        class RadioItemDecoration : RecyclerView.ItemDecoration
        {
            public RadioItemDecoration(GridLayoutManager lm)
            {
                LayoutManager = lm;
            }

            public GridLayoutManager LayoutManager { get; set; }

            public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
            {
                // Three-column grids get no padding. In the two-column grid only half-width tiles
                // are padded, with 24 dp on the outer edge and 6 dp toward the neighbour, leaving
                // a 12 dp gap between the pair.
                if (LayoutManager.SpanCount == 3) return;
                var lp = (GridLayoutManager.LayoutParams)view.LayoutParameters;
                if (lp.SpanSize != 1) return;
                if (lp.SpanIndex == 0)
                {
                    outRect.Left = 24.DpToPixels();
                    outRect.Right = 6.DpToPixels();
                }
                else
                { 
                    outRect.Left = 6.DpToPixels();
                    outRect.Right = 24.DpToPixels();
                }
            }
        }
    }
}
