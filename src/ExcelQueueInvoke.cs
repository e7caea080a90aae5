/*
 * Runs code on Excel's main thread, which Initialize must record first; until then the id is 0 and
 * every call is queued. Invoke blocks until the queued macro finishes and returns default(T) if it
 * throws. BeginInvoke queues the action without waiting.
 */
using System;
using System.Threading;
using ESharper.Base;
using ExcelDna.Integration;

namespace ESharper {
	internal class ExcelQueueInvoke {
		private static int mainManagedThreadId = 0;

		public static void Initialize() {
			mainManagedThreadId = Thread.CurrentThread.ManagedThreadId;
		}

		public static T Invoke<T>(Func<T> f) {
			// On the main thread the call runs directly, because a queued macro cannot run there
			// while this thread is waiting.
			if (IsMainThread())
				return f();

			T result = default(T);
			using (var syncEvent = new AutoResetEvent(false)) {
				ExcelAsyncUtil.QueueAsMacro(() => {
					try {
						result = f();
					} catch (Exception e) {
						ExceptionHandler.UnhandledException(e);
					} finally {
						syncEvent.Set();
					}
				});
				syncEvent.WaitOne();
			}
			return result;
		}

		public static void BeginInvoke(Action f) {
			if (IsMainThread()) {
				f();
				return;
			}

			ExcelAsyncUtil.QueueAsMacro(() => {
				try {
					f();
				} catch (Exception e) {
					ExceptionHandler.UnhandledException(e);
				}
			});
		}

		private static bool IsMainThread() {
			return Thread.CurrentThread.ManagedThreadId == mainManagedThreadId;
		}
	}
}
