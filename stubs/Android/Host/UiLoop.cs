// Part of the stand-in of the Android host: the one UI thread with its message queue (Looper/MessageQueue),
// and the SynchronizationContext that posts to it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.Host
{
	/// <summary>Thrown by JavaSystem.Exit so that the app's code does not go on; the UI loop drops it.</summary>
	internal sealed class ProcessExitException : Exception { }

	/// <summary>The UI thread. Messages run in order of due time (then of posting).</summary>
	public static class UiLoop
	{
		sealed class Message { public long Due; public long Seq; public Action Action; }

		static readonly object gate = new object();
		static readonly List<Message> queue = new List<Message>();
		static long seq;
		static Thread thread;
		static bool running; // a message is being run
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static SynchronizationContext context;

		/// <summary>Milliseconds since the loop's clock started (SystemClock.UptimeMillis).</summary>
		public static long Now => clock.ElapsedMilliseconds;
		public static bool IsUiThread => Thread.CurrentThread == thread;
		public static SynchronizationContext Context => context;

		/// <summary>Called with each exception a UI message throws (an app crash).</summary>
		public static Action<Exception> Crash;

		internal static void EnsureStarted()
		{
			lock (gate) {
				if (thread != null) return;
				context = new UiSynchronizationContext();
				thread = new Thread(Run) { IsBackground = true, Name = "main (UI)" };
				thread.Start();
			}
		}

		/// <summary>Drops every queued message (a new run of the app).</summary>
		internal static void Clear() { lock (gate) queue.Clear(); }

		public static void Post(Action action, long delayMillis = 0)
		{
			EnsureStarted();
			lock (gate) {
				queue.Add(new Message { Due = Now + Math.Max(0, delayMillis), Seq = ++seq, Action = action });
				Monitor.PulseAll(gate);
			}
		}

		/// <summary>Runs the action on the UI thread and waits for it; exceptions come back to the caller. A UI thread
		/// that does not get to it within 30 s is hung (Android's "not responding").</summary>
		public static T Invoke<T>(Func<T> func)
		{
			if (IsUiThread) return func();
			T result = default;
			Exception error = null;
			using (var done = new ManualResetEventSlim()) {
				Post(() => {
					try { result = func(); }
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				});
				if (!done.Wait(TimeSpan.FromSeconds(30))) throw new HostCommandException("the app is not responding: its UI thread has been busy for 30 s");
			}
			if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			return result;
		}

		public static void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

		/// <summary>True when nothing runs now and no message is due within the given time.</summary>
		internal static bool IsQuiet(long withinMillis)
		{
			lock (gate) {
				if (running) return false;
				long limit = Now + withinMillis;
				foreach (var m in queue) if (m.Due <= limit) return false;
				return true;
			}
		}

		static void Run()
		{
			SynchronizationContext.SetSynchronizationContext(context);
			while (true) {
				Message next = null;
				lock (gate) {
					while (next == null) {
						long now = Now;
						Message best = null;
						foreach (var m in queue)
							if (best == null || m.Due < best.Due || (m.Due == best.Due && m.Seq < best.Seq)) best = m;
						if (best != null && best.Due <= now) { queue.Remove(best); next = best; running = true; }
						else Monitor.Wait(gate, best == null ? 1000 : (int)Math.Min(1000, best.Due - now));
					}
				}
				try { next.Action(); }
				catch (ProcessExitException) { }
				catch (Exception e) { Crash?.Invoke(e); }
				finally { lock (gate) running = false; }
			}
		}

		sealed class UiSynchronizationContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => UiLoop.Post(() => d(state));
			public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
			public override SynchronizationContext CreateCopy() => this;
		}
	}
}
