/*
 * A repeating timer that is itself a CancellationTokenSource. After the due time, a loop calls the
 * callback with its state and then waits one period, until Cancel or Dispose requests
 * cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CrossPlatform.Timer
{
	public class Timer : CancellationTokenSource
	{
		public Timer(Action<object> callback, object state, int millisecondsDueTime, int millisecondsPeriod, bool waitForCallbackBeforeNextPeriod = false)
		{
			// With OnlyOnRanToCompletion, cancelling during the due-time delay means the loop
			// never starts.
			Task.Delay(millisecondsDueTime, Token).ContinueWith(async (t, s) =>
			{
				var tuple = (Tuple<Action<object>, object>)s;
				while (!IsCancellationRequested)
				{
					// When true, the callback runs inline, so the period delay begins only after it
					// returns. When false, it runs on a thread-pool task that is not awaited, so the
					// period delay begins at once.
					if (waitForCallbackBeforeNextPeriod)
					{
						tuple.Item1.Invoke(tuple.Item2);
					}
					else
					{
						_ = Task.Run(() => { tuple.Item1.Invoke(tuple.Item2); });
					}
					await Task.Delay(millisecondsPeriod, Token).ConfigureAwait(false);
				}
			}, Tuple.Create(callback, state), CancellationToken.None,
				TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) Cancel();
			base.Dispose(disposing);
		}
	}
}
