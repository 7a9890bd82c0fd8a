/*
 * Defines the saved snapshot of the first-time-use flow and the chat-like steps shown in it.
 * FtuProgress holds the restorable steps, the stage index and a position within that stage;
 * FtuState saves one after updates and reads it back on start. FtuProgressStep is a bindable entry
 * from either the user or the app, optionally with an icon, image, genre data or a waiting marker,
 * built through small factory methods.
 */
using System;
using System.Collections.Generic;
using Raldalia.Core.Domain.Personalisation.Model;
using MvvmCross.Core.ViewModels;

namespace Raldalia.Core.Domain.Ftu.Model
{
    public class FtuProgress
    {
        public FtuProgress()
        {
        }

        public FtuProgress(List<FtuProgressStep> completedSteps, int currentStage, int positionInStage)
        {
            CompletedSteps = completedSteps;
            CurrentStage = currentStage;
            PositionInStage = positionInStage;
        }

        public List<FtuProgressStep> CompletedSteps { get; set; }

        public int CurrentStage { get; set; }

        public int PositionInStage { get; set; }
    }

    public class FtuProgressStep : MvxNotifyPropertyChanged
    {
        private bool _isWaiting;
        private string _progressText;
        private string _imageUri;

        public virtual string ProgressText { get { return _progressText; } set { SetProperty(ref _progressText, value); } }

        public virtual string ImageUri { get { return _imageUri; } set { SetProperty(ref _imageUri, value); } }

        public FtuActionIconType IconType { get; set; }

        public bool IsUser { get; set; }

        /// <summary>
        /// True only when ImageUri is neither null nor empty.
        /// </summary>
        public bool HasImage => !string.IsNullOrEmpty(ImageUri);

        public int GenreProfileHeight { get; set; } = -1;

        public List<UserTasteGenreAffinity> Genres { get; set; }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set { SetProperty(ref _isWaiting, value); }
        }

        /// <summary>
        /// FtuState saves only the steps that have this set, so steps left false are missing after
        /// a restore.
        /// </summary>
        public bool ShouldBeRestored { get; set; }

        // Factory methods

        public static FtuProgressStep CreateUserStep(FtuActionIconType icon)
        {
            return new FtuProgressStep { IsUser = true, IconType = icon };
        }

        public static FtuProgressStep CreateUserStep(string text)
        {
            return new FtuProgressStep { IsUser = true, ProgressText = text };
        }

        public static FtuProgressStep CreateAppStep(string text)
        {
            return new FtuProgressStep { ProgressText = text };
        }

        public static FtuProgressStep CreateAppStep(string text, System.Uri imageUri)
        {
            // imageUri must be non-null and absolute, because AbsoluteUri is read here.
            return new FtuProgressStep { ProgressText = text, ImageUri = imageUri.AbsoluteUri };
        }

        public static FtuProgressStep CreateWaitingAppStep()
        {
            // Waiting placeholder with no text; FtuStepCollection adds and removes these around
            // real steps.
            return new FtuProgressStep { IsWaiting = true };
        }
    }
}
