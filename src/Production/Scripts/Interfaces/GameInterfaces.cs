/// <summary>
/// Contracts for a challenge-event host, which sets per-tier level state and gate time, and for an
/// HTML generator fed a string queue.
/// </summary>
public interface IChallengeEventInterface
{
	ChallengeEvent.EventData EventData();
	ChallengeEvent.EventInfo EventInfo();
	void EventComplete();
	void SetEventState(int tier, int level, ChallengeEvent.EventObject.State state);
	void UpdateGateTime(System.DateTime time);
}

public interface IHTMLGeneratorObject
{
	void RunCoroutine(System.Collections.Generic.Queue<string> queue);
	void SetOutput(string output);
}
