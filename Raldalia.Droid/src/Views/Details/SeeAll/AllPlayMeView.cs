/*
 * An activity with two lists: a horizontal top list of personas, where each click runs the view
 * model's persona selection command, and a vertical main list whose row layouts are picked per
 * item. In both lists the item view type is itself a layout resource id, so choosing a type
 * chooses the layout and the selectors map it back unchanged. SingleTop launch mode reuses the
 * instance when it is already at the top of the task.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Teltetec.DroidHelpers.Extensions;
using Raldalia.Application.ViewModels.Details.SeeAll;
using Raldalia.Application.ViewModels.Personas;
using Raldalia.Droid.Adapters;
using Raldalia.Droid.Views.Base;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;

namespace Raldalia.Droid.Views.Details.SeeAll
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class AllPlayMeView : RaldaliaView<AllPlayMeViewModel>
    {
        private MvxRecyclerView _recycler;

        protected MvxRecyclerView Recycler => _recycler ?? (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.recycler));
        public AllPlayMeView()
            : base(Resource.Layout.view_all_personas)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var topLayoutManager = new LinearLayoutManager(Application.ApplicationContext, LinearLayoutManager.Horizontal, false);
            var topRecycler = FindViewById<MvxRecyclerView>(Resource.Id.topRecycler);
            topRecycler.SetLayoutManager(topLayoutManager);
            // The adapter shares the activity's binding context and later casts that context's
            // data context to AllPlayMeViewModel.
            topRecycler.Adapter = new PersonasRecyclerAdapter(BindingContext);

            var manager = new LinearLayoutManager(Application.ApplicationContext, LinearLayoutManager.Vertical, false);
            Recycler.SetLayoutManager(manager);
            // No adapter is assigned here; the main list's row layouts come from this selector,
            // which consults the view model.
            Recycler.ItemTemplateSelector = new AllPlayMeTemplateSelector(ViewModel);
        }

        public class PersonasRecyclerAdapter : MvxRecyclerAdapter
        {
            public PersonasRecyclerAdapter(IMvxAndroidBindingContext bindingContext)
                : base(bindingContext)
            {
            }

            public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // Each holder gets its own binding context over the parent's context, and viewType
                // is inflated directly as the layout id.
                var context = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
                var holder = new MvxRecyclerViewHolder(context.BindingInflate(viewType, parent, false), context);

                var viewModel = BindingContext.DataContext as AllPlayMeViewModel;
                // This requires the data context to be an AllPlayMeViewModel, since its selection
                // command becomes every holder's click.
                holder.Click = viewModel.PersonaSelectedCommand;
                return holder;
            }

            public override int GetItemViewType(int position)
            {
                // The create-new placeholder gets the add layout; every other item gets the
                // persona layout.
                if (GetItem(position) is CreateNewPersonaPlaceholder)
                {
                    return Resource.Layout.listitem_add_persona;
                }

                return Resource.Layout.listitem_persona;
            }

            public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
            {
                base.OnBindViewHolder(holder, position);

                // Width is the screen width minus DpToPixels(58), halved with integer truncation.
                // With 1080 pixels and a margin of 174, each item is 453 pixels wide, so two fit
                // on screen. The layout params are replaced on every bind.
                var lp = new LinearLayout.LayoutParams((Android.App.Application.Context.Resources.DisplayMetrics.WidthPixels - MiscExtensions.DpToPixels(58)) / 2, LinearLayout.LayoutParams.WrapContent);
                holder.ItemView.LayoutParameters = lp;
            }
        }

        public class PersonasTemplateSelector : IMvxTemplateSelector
        {
            public int GetItemLayoutId(int fromViewType)
            {
                // View types are already layout ids, so no mapping is needed.
                return fromViewType;
            }

            /// <summary>
            /// Uses the same mapping as PersonasRecyclerAdapter.GetItemViewType, here through the
            /// template selector interface.
            /// </summary>
            public int GetItemViewType(object forItemObject)
            {
                if (forItemObject is CreateNewPersonaPlaceholder)
                {
                    return Resource.Layout.listitem_add_persona;
                }

                return Resource.Layout.listitem_persona;
            }
        }

        public class AllPlayMeTemplateSelector : IMvxTemplateSelector
        {
            /// <summary>
            /// Read whenever a view type is requested, so the chosen layout follows the current
            /// persona selection.
            /// </summary>
            private AllPlayMeViewModel _vm;

            public AllPlayMeTemplateSelector(AllPlayMeViewModel viewModel)
            {
                _vm = viewModel;
            }

            public int GetItemLayoutId(int fromViewType)
            {
                return fromViewType;
            }

            public int GetItemViewType(object forItemObject)
            {
                if (forItemObject is DeletePersonaPlaceholder)
                    return Resource.Layout.listitem_playme_buttons_delete;

                if (forItemObject is UpdateProfilePlaceholder)
                {
                    // Update-profile rows get persona buttons when a persona is selected and
                    // generic buttons otherwise, decided each time the recycler asks for the row's
                    // type.
                    return _vm.IsPersonaSelected ? Resource.Layout.listitem_playme_buttons_persona : Resource.Layout.listitem_playme_buttons_generic;
                }

                // Any other item is shown as a track row.
                return Resource.Layout.listitem_playme_track;
            }
        }
    }
}
