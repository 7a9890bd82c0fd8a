/*
 * Shows the about screen as a recycler list in a portrait, fullscreen activity, with each item's
 * cell layout picked by the nested template selector. The recycler is found on first use and
 * cached, is handed to the base class as the view for mini player adjustment, and gets its
 * selector in OnCreate after base setup.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Raldalia.Application.ViewModels.About;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Droid.Views.Base;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;

namespace Raldalia.Droid.Views.SoundSettings
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AboutView : RaldaliaView<AboutViewModel>
    {
        private MvxRecyclerView _recycler;

        public AboutView() : base(Resource.Layout.About)
        {
        }

        protected override View MiniPlayerAdjustingView
            => Recycler;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Recycler.ItemTemplateSelector = new AboutItemTemplateSelector();
        }

        /// <summary>
        /// The first access runs FindViewById and stores the result, so later accesses reuse the
        /// same instance.
        /// </summary>
        protected MvxRecyclerView Recycler
            => _recycler ?? (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.recycler));

        /// <summary>
        /// Each view type is itself a layout id, so GetItemViewType alone decides which cell is
        /// inflated.
        /// </summary>
        public class AboutItemTemplateSelector : IMvxTemplateSelector
        {
            /// <summary>
            /// View types are layout ids, so the id is passed back unchanged.
            /// </summary>
            public int GetItemLayoutId(int fromViewType)
                => fromViewType;

            /// <summary>
            /// A null or non-settings item gives a null SettingType, which falls through to the
            /// default cell.
            /// </summary>
            public int GetItemViewType(object forItemObject)
            {
                // Items that are not settings items, or have other types, use the plain cell.
                switch ((forItemObject as SettingsItem)?.SettingType)
                {
                    case SettingsItemType.Icon:
                        return Resource.Layout.AboutFileImportCell;
                    case SettingsItemType.Switch:
                        return Resource.Layout.AboutSwitchCell;
                    case SettingsItemType.TextField:
                        return Resource.Layout.AboutVersionCell;
                    default:
                        return Resource.Layout.AboutCell;
                }
            }
        }
    }
}
