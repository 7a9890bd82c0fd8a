/*
 * Drives the first-time-use flow as a sequence of stages, giving each one the shared step and
 * action collections and advancing when the current stage raises StageComplete. Initialise builds
 * the five-stage list, wires up the first stage and then restores saved progress; Update runs the
 * current stage and then saves. When the last stage completes, the registered completion callback
 * runs, or HomeNavigateAction when no callback is set. The Resume methods replace the list with a
 * single stage and turn off IsFirstTimeUse, which also stops saving and restoring. Stages ask for
 * input through RequestInput, which raises InputRequested and returns a task that ProvideInput or
 * CancelInput later finishes.
 */
using Teltetec.Core.Domain.Account.Model.FederatedLogin;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Raldalia.Core.Domain.Ftu.Model.FtuStages;
using MvvmCross.Core.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Raldalia.Core.Domain.Ftu.Model
{
    public class FtuState : IFtuState
    {
        private readonly IFtuStageFactory _stageFactory;
        private readonly IFtuStateRepository _ftuRepo;
        private readonly IFtuExternalActions _externalActions;

        private Func<Task> _ftuComplete;
        private IFtuStage _currentStage;
        private int _stageIndex;
        private IFtuStage[] _stages;
        /// <summary>
        /// The pending input request; each RequestInput call replaces it, and ProvideInput or
        /// CancelInput finish whichever one is current.
        /// </summary>
        private TaskCompletionSource<string> _inputTcs;

        /// <summary>
        /// Kind of the pending request, checked for the Secure flag so secret input is masked in
        /// the log.
        /// </summary>
        private FtuInputType _inputType;

        public FtuStepCollection CompletedSteps { get; private set; } = new FtuStepCollection();

        public MvxObservableCollection<FtuAction> AvailableActions { get; private set; } = new MvxObservableCollection<FtuAction>();

        public bool IsFirstTimeUse { get; set; } = true;

        public event EventHandler<FtuInputRequestArgs> InputRequested;

        public FtuState(IFtuStateRepository ftuRepo, IFtuStageFactory stageFactory, IFtuExternalActions externalActions)
        {
            _ftuRepo = ftuRepo;
            _stageFactory = stageFactory;
            _externalActions = externalActions;
        }

        /// <summary>
        /// Example: with five stages, index 3 gives 4 &lt; 5, which is true, and index 4 gives
        /// false. Initialise or a Resume call must run first, because they set _stages.
        /// </summary>
        public bool HasRemainingSteps => _stageIndex + 1 < _stages.Length;

        public ILoginUI ActiveLoginUI { get; set; }

        public Type LastStageCompleted { get; private set; }

        public Action HomeNavigateAction { get; set; }

        public async Task Initialise()
        {
            Logger.Debug("FTUSTATE:Initialise");

            _stages = new IFtuStage[]
            {
                _stageFactory.Create<FtuMarketingConsentStage>(),
                _stageFactory.Create<FtuServiceSignInStage>(),
                _stageFactory.Create<FtuProfileSetupStage>(),
                _stageFactory.Create<FtuSpeakerSetupStage>(),
                _stageFactory.Create<FtuCompletedStage>()
            };

            _stageIndex = 0;

            // Must run before RestoreState, which unhooks this stage's handler and may then move
            // to the saved index.
            SetCurrentStage();

            await RestoreState();
        }

        public void UpdateFtuCompleteAction(Func<Task> onComplete)
        {
            _ftuComplete = onComplete;
        }

        public void ClearCompleteAction()
        {
            _ftuComplete = null;

            CompletedSteps.Clear();
        }

        public Task ResumeSpeakerSetup()
        {
            return Resume<FtuSpeakerSetupStage>();
        }

        public Task ResumeServiceSignIn()
        {
            return Resume<FtuServiceSignInStage>();
        }
        
        public Task ChangeSpeakerWifi(AudioDevice device)
        {
            // The device reaches the new stage through the setup delegate passed to the stage
            // factory, before the stage is wired up and updated.
            return Resume<ChangeSpeakerWifiStage>(s => s.Device = device);
        }

        public async Task Update()
        {
            Logger.Debug($"FTUSTATE:Update: Index:{_stageIndex}");

            await _currentStage.Update();

            // Saves after the stage update; SaveState does nothing once IsFirstTimeUse is false.
            await SaveState();
        }

        public void PassMessageToCurrentStage(object message)
        {
            _currentStage?.ReceiveMessage(message);
        }

        public Task<string> RequestInput(FtuInputType inputType = FtuInputType.None, object initialValue = null)
        {
            Logger.Debug($"Input requested: {inputType}");
            _inputTcs = new TaskCompletionSource<string>();
            _inputType = inputType;

            InputRequested?.Invoke(this, new FtuInputRequestArgs(inputType, initialValue));
            return _inputTcs.Task;
        }

        public void ProvideInput(string input)
        {
            if (_inputType.HasFlag(FtuInputType.Secure))
            {
                // Only the length is logged, so a 6-character secret shows as ******.
                Logger.Debug($"Input provided: {new string('*', input.Length)}");
            }
            else
            {
                Logger.Debug($"Input provided: {input}");
            }
            // Completing on a pool thread keeps continuations awaiting the input from running
            // inside this caller. TrySetResult ignores a request that is already finished.
            // RequestInput must have run first.
            Task.Run(() => _inputTcs.TrySetResult(input));
        }

        public void CancelInput()
        {
            Logger.Debug("Input cancelled");
            Task.Run(() => _inputTcs.TrySetCanceled());
        }

        public async Task SetFtuComplete()
        {
            // 5 equals the length of the five-stage list built in Initialise, and RestoreState
            // treats that index as finished and sets up no stage.
            _stageIndex = 5;
            await SaveState();
        }
        
        private async Task Resume<T>(Action<T> setup = null) where T: IFtuStage
        {
            // Set false first so SaveState and RestoreState do nothing for this resumed flow.
            IsFirstTimeUse = false;
            CompletedSteps.Clear();
            _stages = new IFtuStage[] { _stageFactory.Create(setup) };
            _stageIndex = 0;
            
            SetCurrentStage();
            await Update();
        }

        private void OnStageComplete(object sender, Boolean finished)
        {
            // Ignore stages that didn't complete (failed to login)
            if (finished)
                LastStageCompleted = _currentStage.GetType();

            // Unhooks this stage before advancing, so a second StageComplete from it cannot
            // advance the index again.
            _currentStage.StageComplete -= OnStageComplete;
            _stageIndex++;

            // An index equal to the list length means the last stage has finished. Both branches
            // go to the thread pool, so the raising stage is not held up, and failures go to
            // AndLogExceptions.
            if (_stageIndex == _stages.Length)
                Task.Run(() => OnFtuComplete()).AndLogExceptions();
            else
                Task.Run(() => UpdateCurrentStage()).AndLogExceptions();
        }

        private async Task OnFtuComplete()
        {
            Logger.Debug($"FTUSTATE:OnFtuComplete: Index:{_stageIndex}");
            await SaveState();

            // A registered callback takes precedence; HomeNavigateAction must be set for the case
            // where no callback is registered.
            if (_ftuComplete != null)
            {
                await _ftuComplete.Invoke();
            }
            else
            {
                HomeNavigateAction.Invoke();
            }
        }

        private async Task UpdateCurrentStage(int startPosition = 0, bool startNext = true)
        {
            // Reset whenever a new stage starts, so it reports only a stage that finished since
            // then.
            LastStageCompleted = null;
            SetCurrentStage(startPosition);
            await SaveState();

            // RestoreState passes false, so a restored stage waits for the next Update call
            // instead of running at once.
            if (startNext)
                await _currentStage.Update();
        }

        private void SetCurrentStage(int startPosition = 0)
        {
            // Ensure only one stage is wired to the step completion event
            if (_currentStage != null)
                _currentStage.StageComplete -= OnStageComplete;

            // An index past the end means the flow has finished; the previous stage stays current
            // but is no longer hooked.
            if (_stageIndex < _stages.Length)
            {
                _currentStage = _stages[_stageIndex];
                // The stage gets the shared collections, so the steps and actions it adds show up
                // directly in CompletedSteps and AvailableActions.
                _currentStage.Init(CompletedSteps, AvailableActions, startPosition);
                _currentStage.StageComplete += OnStageComplete;

                Logger.Debug($"Current stage is now {_currentStage.GetType().Name}");
            }
        }

        private async Task SaveState()
        {
            if (!IsFirstTimeUse)
                return;

            Logger.Debug($"FTUSTATE:Saving {CompletedSteps.Count} steps, index {_stageIndex}");
            
            // Keeps only the steps marked ShouldBeRestored and always writes 0 as the position in
            // the stage; the logged count above includes every step.
            await _ftuRepo.Save(new FtuProgress(CompletedSteps.Where(s => s.ShouldBeRestored).ToList(), _stageIndex, 0));
        }

        private async Task RestoreState()
        {
            if (!IsFirstTimeUse)
                return;

            Logger.Debug("FTUSTATE:Restoring old state");

            // Cleared before loading so that restored steps do not mix with steps already shown.
            CompletedSteps.Clear();

            var savedState = await _ftuRepo.Load();

            Logger.Debug($"FTUSTATE:Restored old state : {savedState?.CurrentStage}");

            if ((savedState != null) && (savedState.CompletedSteps != null))
            {
                Logger.Debug($"FTUSTATE:Found {savedState.CompletedSteps.Count} steps to restore to ftu flow");

                CompletedSteps.ReplaceWith(savedState.CompletedSteps);

                Logger.Debug($"FTUSTATE:Restoring FTU flow to position {savedState.CurrentStage}");
                _stageIndex = savedState.CurrentStage;
                // Relies on the stage set by SetCurrentStage in Initialise; its handler is removed
                // before the stage is switched.
                _currentStage.StageComplete -= OnStageComplete;
                // Math.Min keeps the index in range: a saved index of 5 picks the last stage,
                // index 4.
                _currentStage = _stages[Math.Min(_stageIndex, _stages.Length - 1)];
                
                // A saved index beyond the last stage means FTU is finished, so no stage is
                // set up again.
                if (_stageIndex < _stages.Length)
                {
                    await UpdateCurrentStage(savedState.PositionInStage, false);
                }
            }
        }
    }
}
