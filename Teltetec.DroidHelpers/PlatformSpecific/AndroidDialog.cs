// Replaces the maker's missing Teltetec.DroidHelpers.PlatformSpecific.AndroidDialog.
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using Teltetec.Core.Infrastructure.Utilities;

namespace Teltetec.DroidHelpers.PlatformSpecific
{
    /// <summary>
    /// <see cref="IDialog"/> as Android alert dialogs, shown on the UI thread over the screen in front.
    /// Dismissing a question without a button (Back) counts as its cancel answer.
    /// </summary>
    public class AndroidDialog : IDialog
    {
        /// <inheritdoc/>
        public void Show(string title, string message, string button, Action onDismiss = null)
        {
            // The dialog is built and shown inside UiThread.Run, so Show returns without waiting
            // for the dialog to appear or for any button press.
            UiThread.Run(() =>
            {
                var dialog = new AlertDialog.Builder(UiThread.CurrentContext)
                    .SetTitle(title)
                    .SetMessage(message)
                    .SetPositiveButton(button, (s, e) => { })
                    .Create();
                if (onDismiss != null)
                {
                    // An AlertDialog button closes the dialog, so onDismiss runs after the button
                    // press as well as after Back or an outside tap.
                    dialog.DismissEvent += (s, e) => onDismiss();
                }

                dialog.Show();
            });
        }

        /// <inheritdoc/>
        public Task<bool> Confirm(string title, string message, string okText, string cancelText)
        {
            // RunContinuationsAsynchronously keeps the caller's await continuation from running
            // inline inside the button or dismiss handler on the UI thread.
            var answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            UiThread.Run(() =>
            {
                var dialog = new AlertDialog.Builder(UiThread.CurrentContext)
                    .SetTitle(title)
                    .SetMessage(message)
                    .SetPositiveButton(okText, (s, e) => answer.TrySetResult(true))
                    .SetNegativeButton(cancelText, (s, e) => answer.TrySetResult(false))
                    .Create();
                // A button's click handler runs before the dismiss that follows it, so its answer
                // completes the task first and this TrySetResult(false) is ignored; only a
                // dismissal without a button (Back) makes the answer false here.
                dialog.DismissEvent += (s, e) => answer.TrySetResult(false);
                dialog.Show();
            });
            return answer.Task;
        }

        /// <inheritdoc/>
        public Task<string> GetInput(string title, string message, string okText, string cancelText, string initialText = null)
        {
            var answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            UiThread.Run(() =>
            {
                var input = new EditText(UiThread.CurrentContext) { Id = Android.Resource.Id.Input, Text = initialText ?? string.Empty };
                var dialog = new AlertDialog.Builder(UiThread.CurrentContext)
                    .SetTitle(title)
                    .SetMessage(message)
                    .SetView(input)
                    .SetPositiveButton(okText, (s, e) => answer.TrySetResult(input.Text))
                    .SetNegativeButton(cancelText, (s, e) => answer.TrySetCanceled())
                    .Create();
                // Cancel and Back both cancel the task, so an awaiting caller gets a
                // TaskCanceledException; only OK yields a string.
                dialog.DismissEvent += (s, e) => answer.TrySetCanceled();
                dialog.Show();
            });
            return answer.Task;
        }
    }
}
