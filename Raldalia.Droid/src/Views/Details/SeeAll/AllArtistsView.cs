/*
 * A fragment that lists all artists in a two-column grid inside the content frame and adds itself
 * to the back stack.
 */
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Raldalia.Application.ViewModels.Details.SeeAll;
using Raldalia.Droid.Views.Base;
using Android.Views;

namespace Raldalia.Droid.Views.Details.SeeAll
{
    public class AllArtistsView : RaldaliaRecyclerFragment<AllArtistsViewModel>
    {
        public AllArtistsView() : base(Resource.Layout.fragment_recycler, Resource.Id.recycler)
        {
        }

        public override int ContainerId { get; } = Resource.Id.contentFrame;

        public override bool AddToBackStack { get; } = true;

        protected override void OnContentSet(View view)
        {
            base.OnContentSet(view);
            // This is set after base.OnContentSet. With no span lookup, every item takes one
            // column.
            Recycler.SetLayoutManager(new ExtraSpaceGridLayoutManager(Context, 2));
        }
    }
}
