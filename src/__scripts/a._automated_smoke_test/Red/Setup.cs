namespace Red
{
	// A step a Sequence runs once its queued actions are done (it decides what to queue next).
	public class Setup
	{
		private SequencerSetup mSetup;

		public Setup(SequencerSetup setup)
		{
			mSetup = setup;
		}

		public void Run()
		{
			if (mSetup != null)
			{
				mSetup();
			}
		}
	}
}
