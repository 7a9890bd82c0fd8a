/*
 * An observable list of conversation steps that paces additions with delays, so the flow reads
 * like a chat. DelayedAdd shows a waiting placeholder and waits, then swaps the placeholder for
 * the real step, with short animation pauses between changes. AddWaiting adds a placeholder at
 * once. Static defaults seed each new instance's delays, and SafeAdd retries an Add that throws
 * InvalidOperationException.
 */
using MvvmCross.Core.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Logging;

namespace Raldalia.Core.Domain.Ftu.Model
{
    public class FtuStepCollection : MvxObservableCollection<FtuProgressStep>
    {
        /// <summary>
        /// Copied from DefaultDelayMs at construction, so later changes to the static value do not
        /// affect existing instances.
        /// </summary>
        private int _defaultDelayMs;

        public static int DefaultDelayMs { get; set; } = 1000;

        public static int DefaultAnimationDelayMs { get; set; } = 300;
        private int _animationDelay = DefaultAnimationDelayMs;

        public FtuStepCollection() : this(DefaultDelayMs) { }

        public FtuStepCollection(int defaultDelayMs)
        {
            _defaultDelayMs = defaultDelayMs;
        }
        
        public async Task DoLongDelay(int delayMs)
        {
            // Checks the static DefaultDelayMs rather than this instance's delay, so setting the
            // static value to 0 turns off long delays for every instance.
            if (DefaultDelayMs > 0)
            {
                await Delay(delayMs);
            }
        }

        public async Task DelayedAdd(FtuProgressStep step, int? delayMs = null)
        {
            await Delay(_animationDelay);

            var lastItemIsWaiting = Items.LastOrDefault()?.IsWaiting ?? false;

            // A waiting step is added only when the last item is not already one, so this method
            // never stacks two placeholders.
            if (step.IsWaiting)
            {
                if (!lastItemIsWaiting)
                    await SafeAdd(step);
                return;
            }
            else if (!lastItemIsWaiting)
            {
                await SafeAdd(FtuProgressStep.CreateWaitingAppStep());
            }
            
            // Example: with the defaults, a null delay waits 1000 + 300 ms before the swap, after
            // the opening 300 ms pause.
            var delayTime = delayMs ?? _defaultDelayMs;
            
            if (delayTime > 0)
                await Delay(delayTime + _animationDelay);

            var lastItem = Items.LastOrDefault();

            // Other additions during the delay may have moved or removed the placeholder, so only
            // a trailing waiting item is removed.
            if (lastItem?.IsWaiting == true)
                Remove(lastItem);

            await Delay(_animationDelay);

            await SafeAdd(step);

            await Delay(_animationDelay);
        }

        public void AddWaiting()
        {
            var isWaiting = Items.LastOrDefault()?.IsWaiting ?? false;

            if (!isWaiting)
                Add(FtuProgressStep.CreateWaitingAppStep());
        }

        private async Task SafeAdd(FtuProgressStep step, int retryCount = 0)
        {
            // After five retries the step is logged and dropped.
            if (retryCount >= 5)
            {
                Logger.Error($"Giving up adding step '{step.ProgressText}' after {retryCount} retries");
                return;
            }

            try
            {
                // There is a strange interface in FTU that sometimes causes a re-entrancy. This gets around it.
                Add(step);
            }
            catch (InvalidOperationException)
            {
                Logger.Warning($"Re-entrancy failure adding {(step.IsUser ? 'U' : 'A')}{(step.IsWaiting ? " W" : "")} '{step.ProgressText}' to step collection");

                await Task.Delay(10);
                // ++retryCount passes the incremented value; for example, the first failure
                // retries with 1 after a 10 ms wait.
                await SafeAdd(step, ++retryCount);
            }
        }

        private Task Delay(int ms)
        {
            // Zero or negative values complete at once: Task.Delay rejects negatives other than
            // -1, and -1 would wait forever.
            if (ms > 0)
            {
                return Task.Delay(ms);
            }
            else
            {
                return Task.FromResult(0);
            }
        }
    }
}
