/*
 * Menu fragment shown in the menu container with slide animations, a back-stack entry and a single
 * instance. Once its content is set, it installs the menu template selector on the recycler and
 * records in the view model which home URL position matches the device language.
 */
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Raldalia.Application.ViewModels;
using Raldalia.Droid.Adapters;
using Raldalia.Droid.Views.Base;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform.WeakSubscription;
using System.Reactive.Linq;
using Android.Content.PM;
using Android.OS;
using Teltetec.DroidHelpers.Listeners;
using Teltetec.Droid.Extensions;
using System;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Text.Method;
using Android.Graphics;

namespace Raldalia.Droid.Views
{
    public class MainMenuView : BaseRecyclerFragment<MainMenuViewModel>, IFragment
    {
        public MainMenuView() : base(Resource.Layout.delta_mainmenu, Resource.Id.recyclerview)
        {
		}

        public override int ContainerId
        {
            get { return Resource.Id.menuContainer; }
        }

        public override int? EntryAnimation
        {
            get { return Resource.Animation.slide_in_right; }
        }

        public override int? ExitAnimation
        {
            get { return Resource.Animation.slide_out_left; }
        }

        public override bool AddToBackStack
        {
            get { return true; }
        }

        public override bool IsSingleInstance 
        {
            get { return true; }
        }

        protected override void OnContentSet(View view)
        {
            base.OnContentSet(view);

            // initialise the recyclerview
            Recycler.ItemTemplateSelector = new MainMenuTemplateSelector();
			// Only the language code is compared, so every region variant of a language maps to
			// the same position.
			string language = Java.Util.Locale.Default.Language;
			// Languages other than the five listed keep position 0. For example, a device set to
			// French stores 0, while German "de" stores DYN_HOME_URL_DEUTSCH_POS.
			int pos = 0;
			if (language.Equals("en"))
			{
				pos = ViewModel.DYN_HOME_URL_ENGLISH_POS;
			}
			else if (language.Equals("zh"))
			{
				pos = ViewModel.DYN_HOME_URL_CHINA_POS;
			}
			else if (language.Equals("ru"))
			{
				pos = ViewModel.DYN_HOME_URL_RUSSIA_POS;
			}
            else if (language.Equals("de"))
			{
				pos = ViewModel.DYN_HOME_URL_DEUTSCH_POS;
			}
			else if (language.Equals("pl"))
			{
				pos = ViewModel.DYN_HOME_URL_POLSKA_POS;
			}
			// Assigned on every OnContentSet, so a changed device language is picked up the next
			// time content is set.
			ViewModel.curLanguagePos = pos;
        }
    }
}
