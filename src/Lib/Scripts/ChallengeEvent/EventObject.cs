namespace ChallengeEvent
{
    /// <summary>
    /// A level of a challenge event as the event map shows it.
    /// </summary>
    public class EventObject
    {
        // Order matters: local data stores the states by name and parses them back by index.
        public enum State
        {
            LOCKED,
            OPEN,
            TIMED,
            COMPLETE
        }
    }
}
