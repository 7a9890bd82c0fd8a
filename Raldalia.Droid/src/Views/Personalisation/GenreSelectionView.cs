/*
 * Shows genre categories as round buttons placed by the shared LayoutTemplate inside a frame
 * layout, with the screen drawn edge to edge. While resumed, the activity listens to the view
 * model's Categories collection and rebuilds every button on each change. The template's positions
 * repeat, and each repeat is shifted right by the template offset. Tapping a button runs
 * GenreSelectedCommand for its category and plays a bouncing pop animation.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Teltetec.ApplicationHelpers.ViewModels;
using Raldalia.Application.ViewModels.Personalisation;
using Android.Views;
using System.Collections.Specialized;
using Android.Views.Animations;
using Raldalia.Droid.Views.Base;
using Raldalia.Droid.Controls;
using System.Collections.Generic;

namespace Raldalia.Droid.Views.Personalisation
{
    [Activity(Theme = "@style/Themes.Fullscreen")]
    public class GenreSelectionView : RaldaliaView<GenreSelectionViewModel>
    {
        public GenreSelectionView() : base(Resource.Layout.layout_personalisation_genre)
        {
        }

        private FrameLayout _genresContainer;

        FrameLayout GenresContainer => _genresContainer ?? (_genresContainer = FindViewById<FrameLayout>(Resource.Id.layout_personalisation_genre_container));

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Attached only while resumed, and nothing rebuilds on resume, so a change made while
            // paused shows only after the next change.
            ViewModel.Categories.CollectionChanged += OnCategoriesChanged;
        }

        protected override void OnPause()
        {
            base.OnPause();
            ViewModel.Categories.CollectionChanged -= OnCategoriesChanged;
        }

        /// <summary>
        /// Builds one button for every category each time the collection changes. Views that are
        /// already in the container are removed first. The template height comes from
        /// MeasuredHeight, so the container must already be measured.
        /// </summary>
        private void OnCategoriesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            GenresContainer.RemoveAllViews();

            LayoutTemplate.Instance.SetLayoutHeight(GenresContainer.MeasuredHeight);

            List<LayoutPosition> positions = LayoutTemplate.Instance.GetTemplateForLayout();

            for (int i = 0; i < ViewModel.Categories.Count; i++)
            {
                // Position index and repeat count use integer division. With 6 template positions,
                // i = 8 gives pos 2 and repeat 1, so the button lands at position 2 shifted by one
                // template offset.
                int pos = i % positions.Count;

                float offset = (i / positions.Count) * LayoutTemplate.Instance.GetNextTemplateOffset();

                LayoutPosition layoutPosition = positions[pos];

                PersonalisationGenreButton btn = new PersonalisationGenreButton(this, layoutPosition.IsLarge, ViewModel.Categories[i].IsSelected)
                {
                    Text = ViewModel.Categories[i].Name
                };

                // The cast to int truncates the template size, and the button is square.
                int size = (int)(layoutPosition.IsLarge ? LayoutTemplate.Instance.GetLargeSize() : LayoutTemplate.Instance.GetSmallSize());

                // FrameLayout places each button by its left and top margins, so these margins act
                // as absolute coordinates inside the container.
                FrameLayout.LayoutParams btnParams = new FrameLayout.LayoutParams(size, size)
                {
                    LeftMargin = (int)(layoutPosition.Left + offset),
                    TopMargin = (int)layoutPosition.Top
                };

                btn.LayoutParameters = btnParams;
                // Copied to a local so each click handler captures its own category; capturing i
                // would read the final loop value by the time of the click.
                var category = ViewModel.Categories[i];

                btn.Click += (s, args) => 
                { 
                    ViewModel.GenreSelectedCommand.Execute(category);
                    // The animation is loaded from this activity and played on the tapped button
                    // after the command has run.
                    Animation anim = AnimationUtils.LoadAnimation(this,Resource.Animation.Pop);
                    anim.Interpolator = new BounceInterpolator();
                    btn.StartAnimation(anim);
                }; 

                GenresContainer.AddView(btn);
            }
        }
    }
}
