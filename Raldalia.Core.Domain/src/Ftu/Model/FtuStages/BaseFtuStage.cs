/*
 * Base for first-time-use stages. Init hands a stage the shared step list and action list; the
 * stage appends steps and replaces actions as the user moves on. It reports its end through
 * StageComplete, with true for completion or false for cancellation, and every step is flagged for
 * restoring before either event fires.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;

namespace Raldalia.Core.Domain.Ftu.Model.FtuStages
{
    public class BaseFtuStage : MvxMainThreadDispatchingObject
    {
        private IFtuState _ftuState;

        public event EventHandler<bool> StageComplete;

        protected FtuStepCollection Steps { get; set; }
        protected MvxObservableCollection<FtuAction> Actions { get; set; }

        /// <summary>
        /// Resolved from the container on first access and then cached in the field.
        /// </summary>
        protected IFtuState FtuState => _ftuState ?? (_ftuState = Mvx.Resolve<IFtuState>());

        public virtual void Init(FtuStepCollection steps, MvxObservableCollection<FtuAction> actions, int currentPosition)
        {
            Steps = steps;
            Actions = actions;
            // Empties the actions left by the previous stage, so this stage starts with no
            // buttons.
            Actions.Clear();
        }

        public virtual void ReceiveMessage(object message)
        {
           
        }

        protected void OnStageComplete()
        {
            RestorePoint();
            StageComplete?.Invoke(this, true);
        }

        protected void OnStageCancelled()
        {
            RestorePoint();
            StageComplete?.Invoke(this, false);
        }

        protected virtual void RestorePoint()
        {
            foreach( var step  in Steps)
            {
                step.ShouldBeRestored = true;
            }
        }

        protected void SetActions(params FtuAction[] actions)
        {
            Actions.ReplaceWith(actions);
        }
    }
}
