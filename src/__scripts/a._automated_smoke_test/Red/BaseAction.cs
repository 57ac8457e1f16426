/*
 * Base of every action in a Red sequence. Start marks the action started, logs it and runs the
 * subclass's StartOverride. End marks it finished. Interrupt marks it failed and finished, logs at
 * Severe and runs InterruptOverride. The sequence checks Finished to move on and Failed to stop.
 */
namespace Red
{
	// A step of a Sequence: it starts when CanStart allows and runs until End or Interrupt.
	public abstract class BaseAction
	{
		public string Name = string.Empty;
		public string Group = string.Empty;

		public bool Started { get; private set; }
		public bool Finished { get; private set; }
		public bool Failed { get; private set; }

		public abstract bool CanStart();

		public abstract void StartOverride();

		public abstract void InterruptOverride(ActionFailType type);

		public void Start()
		{
			// Started is set before StartOverride, so an override may call End right away and
			// finish within Start.
			Started = true;
			Logger.Log("[Red]: Start " + Name, 0, LogTag.AutoPlayer);
			StartOverride();
		}

		public void End()
		{
			Finished = true;
		}

		public void Interrupt(ActionFailType type, string msg)
		{
			// Interrupting an action that has already finished does nothing, so a finished action
			// is never marked failed.
			if (Finished)
			{
				return;
			}
			Logger.Log("[Red]: " + Name + " interrupted (" + type + "): " + msg, LogLevel.Severe, LogTag.AutoPlayer);
			Failed = true;
			Finished = true;
			InterruptOverride(type);
		}
	}
}
