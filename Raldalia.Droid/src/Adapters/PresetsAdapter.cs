/*
 * Lists audio sources, using the UserPreset layout for preset entries and ActiveSourcesRow for
 * everything else. Every row runs the adapter's ItemClick command through its own binding context.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Adapters
{
    public class PresetsAdapter : MvxRecyclerAdapter
    {
        public PresetsAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {

        }

        public override RecyclerView.ViewHolder
            OnCreateViewHolder(
                ViewGroup parent,
            int viewType)
        {
            MvxAndroidBindingContext
                bindingContext =
                    new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);

            return new MvxRecyclerViewHolder(bindingContext.BindingInflate(viewType, parent, false), bindingContext)
            {
                Click = ItemClick
            };
        }

        public override int GetItemViewType(int position)
        {
            var obj = GetItem(position);
            if (obj != null)
            {
                RaldaliaAudioSourceInfo preset = obj as RaldaliaAudioSourceInfo;
                if(preset!=null){
                    // A source counts as a preset when the string form of its Source value
                    // contains "Preset". Null items and items of other types fall through to
                    // ActiveSourcesRow.
                    if (preset.Source.ToString().Contains("Preset"))
                    {
                        return Resource.Layout.UserPreset;
                    }
                }
            }
            return Resource.Layout.ActiveSourcesRow;
        }
    }
}
