/*
 * Represents one choice offered during the first-time-use flow: its label, icon, kind and optional
 * image, plus a command that logs the choice and runs the stored delegate. The static factories
 * send synchronous and task-returning handlers through two private builders. The async builder
 * wraps the task in a plain Action, so the command can invoke both kinds the same way. Text raises
 * change notifications, while the other properties have private setters and are set only at
 * creation.
 */
using System;
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using MvvmCross.Core.ViewModels;

namespace Raldalia.Core.Domain.Ftu.Model
{
    public class FtuAction : MvxNotifyPropertyChanged
    {
        private string _text;
        private Action _action;
        private MvxCommand _command;
        
        public string Text { get { return _text; } set { SetProperty(ref _text, value); } }

        public FtuActionIconType IconType { get; private set; }

        public FtuActionType ActionType { get; private set; }

        public Uri ImageUri { get; private set; }

        /// <summary>
        /// Built on first access and then cached; it runs the private Action method, so every
        /// execution logs the current text before calling the stored delegate.
        /// </summary>
        public MvxCommand Command => _command ?? (_command = new MvxCommand(Action));

        // Factory methods

        public static FtuAction Primary(string text, Action action)
        {
            return Create(FtuActionType.Primary, action, FtuActionIconType.None, text);
        }

        public static FtuAction PrimaryAsync(string text, Func<Task> task)
        {
            return CreateAsync(FtuActionType.Primary, task, FtuActionIconType.None, text);
        }

        public static FtuAction PrimaryAsync(FtuActionIconType iconType, Func<Task> task)
        {
            // Icon-only variant: the text is empty, so the logged choice text is empty too.
            return CreateAsync(FtuActionType.Primary, task, iconType, "");
        }

        public static FtuAction Secondary(string text, Action action)
        {
            return Create(FtuActionType.Secondary, action, FtuActionIconType.None, text);
        }

        public static FtuAction SecondaryAsync(string text, Func<Task> task)
        {
            return CreateAsync(FtuActionType.Secondary, task, FtuActionIconType.None, text);
        }

        public static FtuAction Service(string name, Uri image, Action action)
        {
            return Create(FtuActionType.Service, action, FtuActionIconType.None, name, image);
        }

        private static FtuAction Create(FtuActionType actionType, Action action, FtuActionIconType iconType = FtuActionIconType.None, string text = "", Uri image = null)
        {
            return new FtuAction
                {
                    _text = text,
                    IconType = iconType,
                    _action = action,
                    ActionType = actionType,
                    ImageUri = image
                };
        }

        private static FtuAction CreateAsync(FtuActionType actionType, Func<Task> task, FtuActionIconType iconType = FtuActionIconType.None, string text = "", Uri image = null)
        {
            return new FtuAction
            {
                _text = text,
                IconType = iconType,
                _action = () => task().AndLogExceptions(),
                ActionType = actionType,
                ImageUri = image
            };
        }

        // Instance methods

        private void Action()
        {
            Logger.Debug($"FTU choice made: {_text}");
            _action();
        }
    }
}
