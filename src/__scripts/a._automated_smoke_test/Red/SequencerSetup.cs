namespace Red
{
	// An evaluation step of a sequence; it may queue more actions.
	public delegate void SequencerSetup();
}
