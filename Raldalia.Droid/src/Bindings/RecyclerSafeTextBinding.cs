/*
 * Text binding used under the name "RecyclerSafeText". It applies the standard TextView text
 * update, then requests a new layout so the view is measured again for its new text.
 */
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;

namespace Raldalia.Droid.Bindings
{
    public class RecyclerSafeTextBinding : MvxTextViewTextTargetBinding
    {
        public RecyclerSafeTextBinding(TextView target) : base(target)
        {
        }

        public static string BindingName => "RecyclerSafeText";

        protected override void SetValueImpl(object target, object toSet)
        {
            base.SetValueImpl(target, toSet);
            ((TextView)target).RequestLayout();
        }
    }
}
