/*
 * Runs the first-time-use screen as a chat-like flow: a recycler of progress steps, a wrapping row
 * of action buttons, and a text box that slides up when the first-time-use state asks for input.
 * All listeners and collection subscriptions are attached in OnResume and removed in OnPause, so
 * the screen only reacts while it is in the foreground. New progress steps and keyboard changes
 * trigger short delayed scrolls, all through ScrollToRow, which ignores out-of-range rows. Views
 * are looked up lazily and cached on first access.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Google.Android.Flexbox;
using Raldalia.Droid.Adapters;
using Raldalia.Droid.Controls;
using Raldalia.Droid.PlatformSpecific;
using Raldalia.Droid.Views.Base;
using Raldalia.Application.ViewModels.FTU;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using System.Collections.Specialized;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using Teltetec.Droid.Extensions;
using MvvmCross.Platform.WeakSubscription;
using System.Reactive.Linq;
using Raldalia.Core.Domain.Ftu.Model;
using Teltetec.DroidHelpers.Extensions;
using RecyclerViewAnimators.Animators;

namespace Raldalia.Droid.Views.FTU
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateUnspecified)]
    public class FtuHomeView : RaldaliaView<FtuHomeViewModel>
    {
        /// <summary>
        /// Android content root; on API 21 and later its bottom padding is set to the keyboard
        /// height so the layout moves above it.
        /// </summary>
        View _contentView;
        /// <summary>
        /// Both subscriptions are created in OnResume only when null and are disposed and nulled in
        /// OnPause, so each resume subscribes exactly once.
        /// </summary>
        MvxNotifyCollectionChangedEventSubscription _ftuProgressChanged;
        MvxNotifyCollectionChangedEventSubscription _actionsChanged;

        MvxRecyclerView _recycler;
        ViewGroup _inputContainer;
        EditText _input;
        TextView _cancel;
        FlexboxLayout _flexLayout;

        public FtuHomeView() : base (Resource.Layout.FtuHomeView)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            if (ViewModel.FtuState.IsFirstTimeUse)
            {
                // Suppresses the entry transition on first-time use.
                OverridePendingTransition(0, 0);
            }

            // Overrides the manifest's StateUnspecified mode with resize behaviour for this
            // window.
            Window.SetSoftInputMode(SoftInput.AdjustResize);

            _contentView = FindViewById<View>(Android.Resource.Id.Content);
            Recycler.Adapter = new FtuProgressRecyclerAdapter(BindingContext);
            // Items animate over 350 ms.
            Recycler.SetItemAnimator(new FtuItemAnimator(350));
        }

        protected override void OnResume()
        {
            base.OnResume();

            Window.DecorView.ViewTreeObserver.GlobalLayout += OnKeyboardVisibilityChanged;
            ViewModel.FtuState.InputRequested += FtuStateInputRequested;
            Input.EditorAction += InputEditorAction;
            Cancel.Click += OnCancelClick;

            // With no progress collection, no subscription is made and no initial scroll happens.
            if (ViewModel.FtuProgress != null)
            {
                _ftuProgressChanged = _ftuProgressChanged ?? ViewModel.FtuProgress.WeakSubscribe(OnFtuProgressCollectionChanged);

                if (ViewModel.FtuProgress.Count > 0)
                {
                    // Jumps straight to the newest step without animation when returning to the
                    // screen.
                    Recycler.ScrollToPosition(ViewModel.FtuProgress.Count - 1);
                }
            }

            _actionsChanged = _actionsChanged ?? ViewModel.AvailableActions.WeakSubscribe(OnActionsCollectionChanged);
            // The handler only acts on Reset, so a synthetic Reset forces the buttons to be
            // rebuilt from the current actions on every resume.
            OnActionsCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnPause()
        {
            base.OnPause();

            Window.DecorView.ViewTreeObserver.GlobalLayout -= OnKeyboardVisibilityChanged;
            ViewModel.FtuState.InputRequested -= FtuStateInputRequested;
            Input.EditorAction -= InputEditorAction;
            Cancel.Click -= OnCancelClick;

            _ftuProgressChanged?.Dispose();
            _ftuProgressChanged = null;
            _actionsChanged?.Dispose();
            _actionsChanged = null;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // The `as` cast means only the Android Facebook login receives activity results; any
            // other active login UI ignores them.
            base.OnActivityResult(requestCode, resultCode, data);

            (ViewModel.FtuState.ActiveLoginUI as AndroidFacebookLogin)?.ProcessActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Only Add and Reset scroll, and only once there are more than two steps. If the first new
        /// step is waiting, the second-last row is shown instead, e.g. with 5 steps row 3 rather
        /// than row 4. A Reset has no NewItems, so it always scrolls to the last row. The 25 ms
        /// delay runs the scroll on the UI thread after the change has been handled.
        /// </summary>
        void OnFtuProgressCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Reset)
            {
                if (ViewModel.FtuProgress.Count > 2)
                {
                    if((e.NewItems?[0] as FtuProgressStep)?.IsWaiting == true)
                    {
                        Recycler.PostDelayed(() => ScrollToRow(ViewModel.FtuProgress.Count - 2), 25);
                    }
                    else
                    {
                        Recycler.PostDelayed(() => ScrollToRow(ViewModel.FtuProgress.Count - 1), 25);
                    }
                }
            }
        }

        /// <summary>
        /// Add and Remove notifications are ignored; the whole button set is rebuilt only on Reset.
        /// </summary>
        void OnActionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // First remove any existing buttons otherwise our count will be wrong
                FlexLayout.RemoveAllViews();

                // Actions are added in reverse order.
                foreach (var action in ViewModel.AvailableActions.Reverse())
                {
                    // Primary actions get the dark button layout and all others the light one.
                    int resourceId = (action.ActionType == FtuActionType.Primary) ? Resource.Layout.FtuActionButtonDark : Resource.Layout.FtuActionButtonLight;
                    var buttonView = new MvxFrameControl(resourceId, this, null)
                    {
                        LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent),
                        DataContext = action
                    };

                    FlexLayout.AddView(buttonView);
                }

                if (ViewModel.AvailableActions.Count > 0)
                {
                    // Posted so FlexLines reflects the new buttons after layout. With 2 lines the
                    // panel starts 2 × 50 + 50 = 150 dp below its place, then springs up to 0 over
                    // 300 ms with an overshoot.
                    new Android.OS.Handler().Post(() =>
                    {
                        FlexLayout.TranslationY = (FlexLayout.FlexLines.Count * 50.DpToPixels()) + 50.DpToPixels();
                        FlexLayout.Animate().TranslationY(0).SetDuration(300).SetInterpolator(new Android.Views.Animations.OvershootInterpolator()).Start();
                    });
                }
                else
                {
                    // With no actions the panel is pushed 600 dp down instead of animating.
                    FlexLayout.TranslationY = 600.DpToPixels();
                }
            }
        }

        void OnKeyboardVisibilityChanged(object sender, EventArgs e)
        {
            // Before API 21 this handler only scrolls to the newest row on every global layout.
            if ((int)Android.OS.Build.VERSION.SdkInt < 21)
            {
                Recycler.PostDelayed(() => ScrollToRow(ViewModel.FtuProgress.Count - 1), 25);
                return;
            }

            // Pre-Lollipop the content view is already resized so this check isn't needed
            // Checks the gap between the bottom of the screen and the visible window - if anything, this is approx keyboard height (+~100px for some reason)
            var rect = new Android.Graphics.Rect();
            Window.DecorView.GetWindowVisibleDisplayFrame(rect);

            var deviceSize = new Android.Graphics.Point();
            WindowManager.DefaultDisplay.GetRealSize(deviceSize);

            // For example, a 1920 px real height and a visible bottom at 1100 give 820 px of
            // padding.
            int bottomPadding = deviceSize.Y - rect.Bottom;

            if (bottomPadding > 0)
            {
                // GlobalLayout also fires for the layout pass that SetPadding causes, so comparing
                // with the current padding stops the scroll from repeating on each pass.
                if (_contentView.PaddingBottom != bottomPadding)
                {
                    // Keyboard appeared
                    _contentView.SetPadding(0, 0, 0, bottomPadding);
                    // Shows the second-last row 200 ms after the keyboard appears.
                    Recycler.PostDelayed(() => ScrollToRow(ViewModel.FtuProgress.Count - 2), 200);
                }
            }
            else if (_contentView.PaddingBottom != 0)
            {
                // Keyboard disappeared
                _contentView.SetPadding(0, 0, 0, 0);
            }
        }

        void FtuStateInputRequested(object sender, FtuInputRequestArgs requestArgs)
        {
            // All view changes are marshalled onto the UI thread, so the event may be raised from
            // any thread.
            RunOnUiThread(() =>
            {
                // Cancel button control
                Cancel.Visibility = requestArgs.InputType.HasFlag(FtuInputType.Cancellable) ? ViewStates.Visible : ViewStates.Gone;

                // Show input box
                InputContainer.TranslationY = InputContainer.MeasuredHeight;
                // The box starts one measured height below its place and slides up after 250 ms
                // over 200 ms.
                InputContainer.Visibility = ViewStates.Visible;
                InputContainer.Animate().SetStartDelay(250).TranslationY(0).SetDuration(200).SetInterpolator(new Android.Views.Animations.DecelerateInterpolator()).Start();

                // An initial value that is not a string leaves the box empty.
                Input.Text = requestArgs.InitialValue as string;

                // Decide on password or standard text box
                if (requestArgs.InputType.HasFlag(FtuInputType.Secure))
                {
                    // Standard password input
                    Input.TransformationMethod = Android.Text.Method.PasswordTransformationMethod.Instance;
                    // No-suggestions plus the password variation keep typed secrets out of
                    // keyboard suggestions; the transformation masks the characters.
                    Input.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagNoSuggestions | Android.Text.InputTypes.TextVariationPassword;
                }
                else
                {
                    // Standard Text Input
                    Input.TransformationMethod = null;
                    Input.InputType = Android.Text.InputTypes.ClassText;
                }

                // Handle Email input
                if (requestArgs.InputType.HasFlag(FtuInputType.EmailAddress))
                {
                    // Email address input
                    Input.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationEmailAddress;
                }

                // An EmailAddress flag has already replaced the input type chosen above, so secure
                // plus email keeps the masking but uses the email keyboard type.
                Input.ShowSoftInputOnFocus = true;
                Input.RequestFocus(FocusSearchDirection.Down);
                Input.ShowKeyboard();

                if (!string.IsNullOrEmpty(Input.Text))
                {
                    // Selecting the whole prefilled value lets typing replace it in one go.
                    Input.SetSelection(0, Input.Text.Length);
                }
            });
        }

        /// <summary>
        /// Empty text makes every action a no-op and leaves it unhandled. A Tab key with no IME
        /// action is swallowed, and only Done or a hardware Enter submits.
        /// </summary>
        void InputEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (string.IsNullOrEmpty(Input.Text))
            {
                return;
            }

            if (e.ActionId == Android.Views.InputMethods.ImeAction.None && e.Event?.KeyCode == Keycode.Tab)
            {
                e.Handled = true;
                return;
            }

            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done
                 || (e.ActionId == Android.Views.InputMethods.ImeAction.Unspecified && e.Event?.KeyCode == Keycode.Enter))
            {
                // Captured before the box is cleared below, so the background task sends what the
                // user typed.
                var text = Input.Text;

                Task.Run(async () =>
                {
                    // Delay so the populate actions happen after the keyboard is fully dismissed
                    await Task.Delay(250);
                    // Runs on a thread-pool thread 250 ms later, after the keyboard has been
                    // dismissed.
                    ViewModel.FtuState.ProvideInput(text);
                }).AndLogExceptions();

                // Hide Input
                InputContainer.Visibility = ViewStates.Invisible;
                // Hiding the box, dropping focus, closing the keyboard and clearing the text match
                // what OnCancelClick does.
                Input.ClearFocus();
                Input.HideKeyboard();
                Input.Text = null;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Tells the state first, then hides the box at once, with no delay.
        /// </summary>
        void OnCancelClick(object sender, EventArgs e)
        {
            ViewModel.FtuState.CancelInput();

            InputContainer.Visibility = ViewStates.Invisible;
            Input.ClearFocus();
            Input.HideKeyboard();
            Input.Text = null;
        }

        void ScrollToRow(int row)
        {
            // Rows at or beyond the current count are skipped, since the collection may have
            // changed during the posting delay.
            if (ViewModel.FtuProgress.Count > row)
            {
                try
                {
                    Recycler.SmoothScrollToPosition(row);
                }
                catch (Exception ex)
                {
                    // Scroll failures are logged as warnings and not rethrown.
                    Teltetec.Core.Infrastructure.Logging.Logger.Warning($"Exception when attempting to scroll to row {row}: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Each view is looked up once, on first access after the layout is set, and then reused.
        /// </summary>
        MvxRecyclerView Recycler => _recycler ?? (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.recycler));
        ViewGroup InputContainer => _inputContainer ?? (_inputContainer = FindViewById<ViewGroup>(Resource.Id.ftu_input_container));
        EditText Input => _input ?? (_input = FindViewById<EditText>(Resource.Id.ftu_input));
        TextView Cancel => _cancel ?? (_cancel = FindViewById<TextView>(Resource.Id.cancel_input_button));
        FlexboxLayout FlexLayout => _flexLayout ?? (_flexLayout = FindViewById<FlexboxLayout>(Resource.Id.flex_layout));

        /// <summary>
        /// User-message rows enter from the right, starting at 80% of their width; other rows enter
        /// from the full width on the left. Removals slide out toward the same side. Holders that
        /// are not FtuViewHolder get no custom add or remove movement.
        /// </summary>
        class FtuItemAnimator : BaseItemAnimator
        {
            readonly int _animationDuration;

            public FtuItemAnimator(int animationDuration)
            {
                _animationDuration = animationDuration;
                SetInterpolator(new Android.Views.Animations.DecelerateInterpolator());
            }

            protected override void PreAnimateAddImpl(RecyclerView.ViewHolder holder)
            {
                if (holder is FtuViewHolder ftuHolder)
                {
                    if (ftuHolder.IsUserMessage)
                    {
                        Android.Support.V4.View.ViewCompat.SetTranslationX(ftuHolder.ItemView, ftuHolder.ItemView.Width * 0.8f);
                    }
                    else
                    {
                        Android.Support.V4.View.ViewCompat.SetTranslationX(ftuHolder.ItemView, -ftuHolder.ItemView.Width);
                    }
                }
            }

            protected override void AnimateAddImpl(RecyclerView.ViewHolder holder)
            {
                if (holder is FtuViewHolder ftuHolder)
                {
                    if (ftuHolder.IsUserMessage)
                    {
                        Android.Support.V4.View.ViewCompat.Animate(ftuHolder.ItemView).TranslationX(0).SetDuration(_animationDuration).SetInterpolator(MInterpolator).SetListener(new DefaultAddVpaListener(this, holder)).Start();
                    }
                    else
                    {
                        Android.Support.V4.View.ViewCompat.Animate(ftuHolder.ItemView).TranslationX(0).SetDuration(_animationDuration).SetInterpolator(MInterpolator).SetListener(new DefaultAddVpaListener(this, holder)).Start();
                    }
                }
            }

            protected override void AnimateRemoveImpl(RecyclerView.ViewHolder holder)
            {
                if (holder is FtuViewHolder ftuHolder)
                {
                    if (ftuHolder.IsUserMessage)
                    {
                        Android.Support.V4.View.ViewCompat.Animate(ftuHolder.ItemView).TranslationX(ftuHolder.ItemView.Width).SetDuration(_animationDuration).SetInterpolator(MInterpolator).SetListener(new DefaultRemoveVpaListener(this, holder)).Start();
                    }
                    else
                    {
                        Android.Support.V4.View.ViewCompat.Animate(ftuHolder.ItemView).TranslationX(-ftuHolder.ItemView.Width).SetDuration(_animationDuration).SetInterpolator(MInterpolator).SetListener(new DefaultRemoveVpaListener(this, holder)).Start();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the layout resource ID as the view type, so GetItemLayoutId returns it unchanged;
        /// Primary actions map to the dark button as in OnActionsCollectionChanged.
        /// </summary>
        class FtuActionTemplateSelector : IMvxTemplateSelector
        {
            public int GetItemLayoutId(int fromViewType) => fromViewType;

            public int GetItemViewType(object forItemObject)
            {
                return (forItemObject as FtuAction).ActionType == FtuActionType.Primary ? Resource.Layout.FtuActionButtonDark : Resource.Layout.FtuActionButtonLight;
            }
        }
    }
}
