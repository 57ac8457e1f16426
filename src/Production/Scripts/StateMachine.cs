/*
 * CreateState registers a state or returns the one already under that name, and its OnEnter and
 * OnExit are set on the returned object. Begin, SetState and ForceSetState all funnel into Change.
 */
using System.Collections.Generic;

// A string-keyed state machine: changing state runs the old state's OnExit, then the new state's OnEnter.
public class StateMachine
{
    public class State
    {
        public string Name;
        public StateFunc OnEnter;
        public StateFunc OnExit;

        public State(string name)
        {
            Name = name;
        }
    }

    private string mName;
    private Dictionary<string, State> mStates = new Dictionary<string, State>();
    private State mCurrent = null;
    private string mLastState = string.Empty;

    public StateMachine(string name)
    {
        mName = name;
    }

    public string CurrentState { get { return mCurrent != null ? mCurrent.Name : string.Empty; } }

    public string LastState { get { return mLastState; } }

    public State CreateState(string name)
    {
        State state;
        if (!mStates.TryGetValue(name, out state))
        {
            state = new State(name);
            mStates[name] = state;
        }
        return state;
    }

    public State GetState(string name)
    {
        State state;
        mStates.TryGetValue(name, out state);
        return state;
    }

    public bool Is(string name)
    {
        return mCurrent != null && mCurrent.Name == name;
    }

    // Enters the first state (no exit runs).
    public void Begin(string name)
    {
        // Clearing the current state first means no OnExit runs and LastState keeps its old value.
        mCurrent = null;
        Change(name);
    }

    // Changes state unless already in it.
    public void SetState(string name)
    {
        if (Is(name))
        {
            return;
        }
        Change(name);
    }

    // Changes state, leaving and re-entering it when already in it.
    public void ForceSetState(string name)
    {
        Change(name);
    }

    private void Change(string name)
    {
        // An unknown name is logged, the current state stays, and no callback runs.
        State next = GetState(name);
        if (next == null)
        {
            Logger.Log("[StateMachine " + mName + "]: no state named " + name, 3, LogTag.Default);
            return;
        }
        State previous = mCurrent;
        if (previous != null)
        {
            // LastState is only set when a state is left, so after Begin it stays empty until the
            // second change.
            mLastState = previous.Name;
            if (previous.OnExit != null)
            {
                previous.OnExit();
            }
        }
        // mCurrent is set before OnEnter, so code in OnEnter sees the new CurrentState, and a
        // state change made from inside OnEnter exits this new state normally.
        mCurrent = next;
        if (next.OnEnter != null)
        {
            next.OnEnter();
        }
    }
}
