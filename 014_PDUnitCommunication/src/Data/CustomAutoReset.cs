/*
 * Lets one async caller wait for Set or a timeout. Each wait creates a new event; Set signals it
 * and then forgets it, so one Set wakes at most the current wait.
 */
namespace PDUnit.Communication.Data;

using System.Threading;

internal class CustomAutoReset {
	public object     Lock { get; } = new();
	public AutoResetEvent Are  { get; private set; }

	public async Task WaitOneAsync(TimeSpan span) {
		AutoResetEvent are = null;

		try {
			lock (Lock) {
				Are = are = new AutoResetEvent(false);
			}

			await Task.Run(() => are.WaitOne(span));
		}
		finally {
			are?.Dispose();
		}
	}

	public void Set() {
		lock (Lock) {
			try {
				Are?.Set();
			}
			catch {
				//ignored
			}
			finally {
				Are = null;
			}
		}
	}
}
