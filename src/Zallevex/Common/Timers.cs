/*
 * Runs one-shot countdown timers. SetTimer registers a GameTimer. Each Update with a positive dt
 * adds dt to every timer's elapsed time, then removes the expired timers before calling their
 * delegates with their stored argument. StopTimer cancels a pending timer, and GetTick counts
 * Update calls.
 */
using System;
using System.Collections.Generic;

namespace Zallevex.Common {
	public class GameTimer {
		public GameTimer(long duration, TimerDelegate del, object arg) {
			// Duration arrives in milliseconds and is stored in seconds, so 1500 becomes 1.5 and
			// Update's dt must be in seconds.
			Duration = duration / 1000d;
			ElapsedTime = 0;

			TimerDelegate = del;
			Argument = arg;
		}

		public double Duration { get; set; }

		public double ElapsedTime { get; set; }

		public TimerDelegate TimerDelegate { get; set; }

		public object Argument { get; set; }

		public double GetTimeLeft() {
			return Duration - ElapsedTime;
		}
	}

	public class Timers {
		private Dictionary<GameTimer, GameTimer> gameTimers;
		private uint tick;

		public Timers() {
			gameTimers = new Dictionary<GameTimer, GameTimer>();
			mDeleteList = new List<GameTimer>();
		}

		public void Update(double dt) {
			// Counted on every call, even when dt is zero or negative.
			tick++;
			if (dt > 0) {
				foreach (KeyValuePair<GameTimer, GameTimer> kvp in gameTimers) {
					GameTimer timer = kvp.Value;
					timer.ElapsedTime += dt;

					if (timer.ElapsedTime >= timer.Duration) {
						mDeleteList.Add(timer);
					}
				}

				//Remove from gameTimers then invoke the delegate function
				//to avoid error if adding new timer in the delegate function.
				for (int loop = 0; loop < mDeleteList.Count; loop++) {
					GameTimer timer = mDeleteList[loop];
					gameTimers.Remove(timer);
					// A throwing delegate is caught so the remaining expired timers still fire.
					try {
						timer.TimerDelegate(timer.Argument);
					}
					catch (Exception) {
					}
				}

				mDeleteList.Clear();
			}
		}

		public GameTimer SetTimer(long duration, TimerDelegate del, object arg) {
			GameTimer newTimer = new GameTimer(duration, del, arg);
			gameTimers.Add(newTimer, newTimer);

			return newTimer;
		}

		public void StopTimer(GameTimer timer) {
			if (gameTimers.ContainsKey(timer)) {
				gameTimers.Remove(timer);
			}
		}

		public uint GetTick() {
			return tick;
		}

		List<GameTimer> mDeleteList;
	}
}
