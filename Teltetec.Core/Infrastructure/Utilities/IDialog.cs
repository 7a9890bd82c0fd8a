// Replaces the maker's missing Teltetec.Core.Infrastructure.Utilities.IDialog (implemented by the platform layer).
using System;
using System.Threading.Tasks;

namespace Teltetec.Core.Infrastructure.Utilities
{
    /// <summary>
    /// Modal dialogs.
    /// </summary>
    public interface IDialog
    {
        /// <summary>Shows a message with one button; <paramref name="onDismiss"/> runs when it closes.</summary>
        void Show(string title, string message, string button, Action onDismiss = null);

        /// <summary>Asks a yes/no question; true for <paramref name="okText"/>.</summary>
        Task<bool> Confirm(string title, string message, string okText, string cancelText);

        /// <summary>Asks for text; the task is cancelled when the user cancels.</summary>
        Task<string> GetInput(string title, string message, string okText, string cancelText, string initialText = null);
    }
}
