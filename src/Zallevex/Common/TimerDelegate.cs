namespace Zallevex.Common {
	/// <summary>
	/// Called by Timers when a GameTimer runs out, with the argument it was set with.
	/// </summary>
	public delegate void TimerDelegate(object arg);
}
