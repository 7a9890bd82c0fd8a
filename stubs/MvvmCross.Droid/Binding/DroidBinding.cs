// Replacement of MvvmCross's Android layer (not served by any registry): Android binding contexts
// (BindingInflate: inflating a layout and binding its "local:MvxBind" attributes), the Android target
// bindings (Text, Click, Visibility, DrawableId ...) and MvxFrameControl.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.UI;
using MvvmCross.Platform.WeakSubscription;

namespace MvvmCross.Binding.Droid.BindingContext
{
    /// <summary>Something that gives a layout inflater (activities, fragments).</summary>
    public interface IMvxLayoutInflaterHolder
    {
        /// <summary>The inflater layouts are inflated with.</summary>
        LayoutInflater LayoutInflater { get; }
    }

    /// <summary>An Android binding context: a data context plus inflation of bound layouts.</summary>
    public interface IMvxAndroidBindingContext : IMvxBindingContext, IMvxLayoutInflaterHolder
    {
        /// <summary>Where the inflater comes from.</summary>
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        /// <summary>Inflates and binds a layout, attaching it to <paramref name="viewGroup"/> when one is given.</summary>
        View BindingInflate(int resourceId, ViewGroup viewGroup);

        /// <summary>Inflates a layout and binds every "MvxBind" attribute in it to this context's data context.</summary>
        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    /// <summary>
    /// Binding context of a screen, fragment or list item. <see cref="BindingInflate(int, ViewGroup, bool)"/>
    /// inflates through the holder's inflater with a factory that reads the "MvxBind" attribute (any
    /// namespace, usually local:) of each view and adds its bindings here; they follow <see cref="MvxBindingContext.DataContext"/>.
    /// </summary>
    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        [ThreadStatic]
        private static Stack<MvxAndroidBindingContext> _inflating;
        private readonly Context _droidContext;

        /// <summary>Creates the context (the Android context may be null: the holder's inflater's is used).</summary>
        public MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null)
            : base(source)
        {
            _droidContext = droidContext;
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        /// <summary>The context whose BindingInflate is running on this thread (controls created by it, such as MvxRecyclerView, take it up), or null.</summary>
        public static MvxAndroidBindingContext Current => _inflating != null && _inflating.Count > 0 ? _inflating.Peek() : null;

        /// <inheritdoc/>
        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        /// <summary>The holder's inflater, or one for the Android context.</summary>
        public LayoutInflater LayoutInflater => LayoutInflaterHolder?.LayoutInflater ?? LayoutInflater.From(_droidContext ?? Android.App.Application.Context);

        /// <inheritdoc/>
        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup)
        {
            return BindingInflate(resourceId, viewGroup, viewGroup != null);
        }

        /// <inheritdoc/>
        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            var source = LayoutInflater;
            var inflater = source.CloneInContext(_droidContext ?? source.Context);
            inflater.Factory = new BindingFactory(this, inflater, source.Factory ?? LayoutInflater.DefaultFactory);
            (_inflating ?? (_inflating = new Stack<MvxAndroidBindingContext>())).Push(this);
            try
            {
                return inflater.Inflate(resourceId, viewGroup, attachToRoot);
            }
            finally
            {
                _inflating.Pop();
            }
        }

        private sealed class BindingFactory : LayoutInflater.IFactory
        {
            private readonly MvxAndroidBindingContext _context;
            private readonly LayoutInflater _inflater;
            private readonly LayoutInflater.IFactory _inner;

            public BindingFactory(MvxAndroidBindingContext context, LayoutInflater inflater, LayoutInflater.IFactory inner)
            {
                _context = context;
                _inflater = inflater;
                _inner = inner is BindingFactory ? null : inner;
            }

            public View OnCreateView(View parent, string name, Context context, IAttributeSet attrs)
            {
                var view = _inner?.OnCreateView(parent, name, context, attrs) ?? _inflater.CreateView(parent, name, context, attrs);
                var bindingText = attrs?.GetAttributeValue(null, "MvxBind");
                if (view != null && !string.IsNullOrWhiteSpace(bindingText))
                {
                    _context.AddBindings(view, bindingText);
                }

                return view;
            }
        }
    }
}

namespace MvvmCross.Binding.Droid.Target
{
    /// <summary>Base of Android target bindings (values are written on the UI thread by the binding engine).</summary>
    public abstract class MvxAndroidTargetBinding : MvxConvertingTargetBinding
    {
        /// <summary>Creates the binding for a view.</summary>
        protected MvxAndroidTargetBinding(object target) : base(target)
        {
        }
    }

    /// <summary>"Text" of a TextView; two-way (following AfterTextChanged) for editable text.</summary>
    public class MvxTextViewTextTargetBinding : MvxAndroidTargetBinding
    {
        private bool _subscribed;

        /// <summary>Creates the binding.</summary>
        public MvxTextViewTextTargetBinding(TextView target) : base(target)
        {
        }

        /// <inheritdoc/>
        public override Type TargetType => typeof(string);

        /// <inheritdoc/>
        public override MvxBindingMode DefaultMode => Target is EditText ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        /// <inheritdoc/>
        public override void SubscribeToEvents()
        {
            if (Target is TextView textView && !_subscribed)
            {
                textView.AfterTextChanged += OnAfterTextChanged;
                _subscribed = true;
            }
        }

        /// <summary>Shows the value's text (nothing for null); unchanged text is not set again.</summary>
        protected override void SetValueImpl(object target, object toSet)
        {
            var textView = (TextView)target;
            if (toSet is Java.Lang.ICharSequence sequence)
            {
                textView.SetText(sequence, TextView.BufferType.Normal);
                return;
            }

            var text = toSet?.ToString() ?? string.Empty;
            if (textView.Text != text)
            {
                textView.Text = text;
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _subscribed && Target is TextView textView)
            {
                textView.AfterTextChanged -= OnAfterTextChanged;
                _subscribed = false;
            }

            base.Dispose(isDisposing);
        }

        private void OnAfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs args)
        {
            FireValueChanged(((TextView)sender).Text);
        }
    }

    /// <summary>"Click": a tap runs the bound command (when it can run); the view is enabled while the command can run.</summary>
    public class MvxViewClickBinding : MvxAndroidTargetBinding
    {
        private ICommand _command;
        private IDisposable _canExecuteSubscription;

        /// <summary>Creates the binding and listens to the view's clicks.</summary>
        public MvxViewClickBinding(View view) : base(view)
        {
            view.Click += OnClick;
        }

        /// <inheritdoc/>
        public override Type TargetType => typeof(ICommand);

        /// <inheritdoc/>
        protected override void SetValueImpl(object target, object value)
        {
            _canExecuteSubscription?.Dispose();
            _canExecuteSubscription = null;
            _command = value as ICommand;
            if (_command != null)
            {
                _canExecuteSubscription = _command.WeakSubscribe("CanExecuteChanged", (sender, args) => RefreshEnabled());
            }

            RefreshEnabled();
        }

        /// <inheritdoc/>
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (Target is View view)
                {
                    view.Click -= OnClick;
                }

                _canExecuteSubscription?.Dispose();
                _canExecuteSubscription = null;
                _command = null;
            }

            base.Dispose(isDisposing);
        }

        private void RefreshEnabled()
        {
            if (Target is View view)
            {
                view.Enabled = _command != null && _command.CanExecute(null);
            }
        }

        private void OnClick(object sender, EventArgs args)
        {
            var command = _command;
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }

    /// <summary>"Visibility": takes a bool (false = Gone), MvxVisibility, ViewStates, or the strings Visible/Invisible/Gone/Collapsed/Hidden; null hides.</summary>
    public class MvxViewVisibilityBinding : MvxAndroidTargetBinding
    {
        /// <summary>Creates the binding.</summary>
        public MvxViewVisibilityBinding(View view) : base(view)
        {
        }

        /// <inheritdoc/>
        public override Type TargetType => typeof(object);

        /// <inheritdoc/>
        protected override void SetValueImpl(object target, object value)
        {
            var state = ToViewState(value);
            var view = (View)target;
            if (view.Visibility != state)
            {
                view.Visibility = state;
            }
        }

        private static ViewStates ToViewState(object value)
        {
            switch (value)
            {
                case bool visible:
                    return visible ? ViewStates.Visible : ViewStates.Gone;
                case MvxVisibility visibility:
                    return visibility == MvxVisibility.Visible ? ViewStates.Visible : visibility == MvxVisibility.Hidden ? ViewStates.Invisible : ViewStates.Gone;
                case ViewStates state:
                    return state;
                case string text:
                    switch (text.Trim().ToLowerInvariant())
                    {
                        case "visible":
                            return ViewStates.Visible;
                        case "invisible":
                        case "hidden":
                            return ViewStates.Invisible;
                        default:
                            return ViewStates.Gone;
                    }

                default:
                    return value == null ? ViewStates.Gone : ViewStates.Visible;
            }
        }
    }

    /// <summary>"DrawableId": shows a drawable resource id in an ImageView (0 clears it).</summary>
    public class MvxImageViewDrawableIdBinding : MvxAndroidTargetBinding
    {
        /// <summary>Creates the binding.</summary>
        public MvxImageViewDrawableIdBinding(ImageView imageView) : base(imageView)
        {
        }

        /// <inheritdoc/>
        public override Type TargetType => typeof(int);

        /// <inheritdoc/>
        protected override void SetValueImpl(object target, object value)
        {
            ((ImageView)target).SetImageResource((int)value);
        }
    }

    /// <summary>The Android target bindings every setup registers (before its own are looked up by type).</summary>
    public static class MvxAndroidTargetBindings
    {
        /// <summary>
        /// Registers Text (TextView), Click and Visibility (View) and DrawableId (ImageView). Other names
        /// (Enabled, Checked, ItemsSource, ItemClick, ImageUrl, Value ...) bind public properties by reflection.
        /// </summary>
        public static void FillDefaults(IMvxTargetBindingFactoryRegistry registry)
        {
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("Text", view => new MvxTextViewTextTargetBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("Click", view => new MvxViewClickBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("Visibility", view => new MvxViewVisibilityBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<ImageView>("DrawableId", view => new MvxImageViewDrawableIdBinding(view)));
        }
    }
}

namespace MvvmCross.Binding.Droid.Views
{
    using MvvmCross.Binding.Droid.BindingContext;

    /// <summary>A frame showing a bound template layout; its bindings read <see cref="DataContext"/>.</summary>
    public class MvxFrameControl : FrameLayout, IMvxDataConsumer, IMvxBindingContextOwner
    {
        /// <summary>Inflates the template into the frame (with the context's inflater when it is an <see cref="IMvxLayoutInflaterHolder"/>).</summary>
        public MvxFrameControl(int templateId, Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var bindingContext = new MvxAndroidBindingContext(context, context as IMvxLayoutInflaterHolder);
            BindingContext = bindingContext;
            bindingContext.BindingInflate(templateId, this, true);
        }

        /// <summary>The frame's binding context.</summary>
        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>The object the template's bindings read.</summary>
        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                BindingContext?.ClearAllBindings();
            }

            base.Dispose(disposing);
        }
    }
}
