/*
 * Holds callbacks that are meant to run once the board settles. They are kept in hand-built singly
 * linked lists made of pooled GameEvent nodes. A node is taken from the free list, given a fresh
 * id and pushed onto the waiting list. A separate active list is kept sorted by descending
 * priority, and one event can sit in the blocking slot. Finishing the blocking event sends it back
 * to the waiting list if it repeats and to the free list if not, while destroying an event always
 * returns it to the free list. Pushes and unlinks happen inside a lock on a shared object that
 * Initialize creates, so Initialize must run before any of them.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate void GameEventDelegate(int eventId, int intArg);

public class GameEventManager{

    #region GameEvent Class

    /// <summary>
    /// Pooled node holding one callback with its id, priority and flags. Next links it into the
    /// manager's waiting, active or free list.
    /// </summary>
    public class GameEvent
    {
        // members
        #region Members

        //private
        private GameEventDelegate mDelegate;
        private GameEvent mNext;
        private int mPriority;
        private int mIntArg;
        private int mId;
        private bool mBlocking;
        private bool mRepeating;
        #endregion

        public GameEvent()
        {

        }

        #region Properties
        public bool Blocking{
            get{
                return mBlocking;
            }
        }

        public bool Repeating{
            get{
                return mRepeating;
            }
        }

        public int Id{
            get
            {
                return mId;
            }
        }

        public int Priority{
            get{
                return mPriority;
            }
        }

        public GameEvent Next{
            get{
                return mNext;
            }
            set{
                mNext = value;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Overwrites every field except Next, so a recycled node keeps only its link, which
        /// callers reset when they push it.
        /// </summary>
        public void Initialize(int id, int priority, bool blocking, bool repeating,
            GameEventDelegate eventDelegate, int intArg)
        {
            mId = id;
            mPriority = priority;
            mBlocking = blocking;
            mRepeating = repeating;
            mDelegate = eventDelegate;
            mIntArg = intArg;
        }

        public void CallDelegate(){
            // Passes the stored id and argument, so one delegate can serve several events and tell
            // them apart.
            mDelegate(mId,mIntArg);
        }
        #endregion

    }//end of class GameEvent


    #endregion

    #region Constants

    /// <summary>
    /// Priority values for the active list, which is ordered highest first, so a generator event
    /// (30) is placed ahead of a virus event (20).
    /// </summary>
    public const int EVENTPRIORITY_DEFAULT = 0;
    public const int EVENTPRIORITY_UPDATEACTORS = 10;
    public const int EVENTPRIORITY_VIRUS = 20;
    public const int EVENTPRIORITY_GENERATOR = 30;
    #endregion

    #region Static Members
    private static GameEventManager s_Instance;
    #endregion

    #region Members

    //Links list of waiting board settled events.
    private GameEvent mWaitingBoardSettledEvents;

    //Links list of board settled events.
    private GameEvent mBoardSettledEvents;

    //Blocking Event
    GameEvent mBlockingEvent;

    //List of free events available
    GameEvent mUnusedEvents;

    //Object used to lock                                                                  
    private object mLockObject;

    //Id tracker
    private int mNextId;

    #endregion


    #region Constructors
    public GameEventManager(){       }
    #endregion

    #region Properties
    /// <summary>
    /// Created on first access. The constructor does nothing, so Initialize still has to be called
    /// to set up the lock object and the id counter.
    /// </summary>
    public static GameEventManager Instance{
        get{
            if (s_Instance == null)
            {
                s_Instance = new GameEventManager();
            }
            return s_Instance;
        }
    }
    #endregion

    public void Initialize(){
        // lock throws on a null object, so every list operation depends on this running first.
        mLockObject = new object();
        // Ids restart at zero here and grow by one for each created event.
        mNextId = 0;
    }

    public void Update()
    {
            
    }


    /// <summary>
    /// Acts only when the id matches the current blocking event. A repeating event is pushed back
    /// onto the head of the waiting list to run again, any other is recycled, and in both cases the
    /// blocking slot is cleared.
    /// </summary>
    public void GameEventFinished(int eventId)
    {
        //Tests if equals to Blocking Event
        if ((mBlockingEvent != null)&&(eventId == mBlockingEvent.Id))
        {
            if (mBlockingEvent.Repeating)
            {
                lock (mLockObject)
                {
                    mBlockingEvent.Next = mWaitingBoardSettledEvents;
                    mWaitingBoardSettledEvents = mBlockingEvent;
                }
            }
            else
            {
                ReturnUnusedEvent(mBlockingEvent);
            }
            mBlockingEvent = null;
        }
    }//end of GameEventFinished


    /// <summary>
    /// The id comes from mNextId rather than from the node, so a recycled node gets a new id and an
    /// old id held elsewhere no longer matches it.
    /// </summary>
    public void CreateBoardSettledGameEvent(int priority, bool blocking, bool repeating, GameEventDelegate eventDelegate, int intArg)
    {
        //Obtains a new event
        GameEvent newEvent = GetNewGameEvent();

        //Initializes Event
        newEvent.Initialize(mNextId,priority,blocking,repeating,eventDelegate,intArg);
        mNextId++;

        //Add it to the list.
        lock (mLockObject)
        {
            // Pushed onto the head, so the waiting list holds the newest event first.
            newEvent.Next = mWaitingBoardSettledEvents;
            mWaitingBoardSettledEvents = newEvent;
        }
    }


    /// <summary>
    /// Searches the blocking slot, then the active list, then the waiting list. It unlinks the
    /// first node with the id and pushes it onto the free list, and an id found nowhere changes
    /// nothing.
    /// </summary>
    public void DestroyGameEvent(int eventId)
    {
        //trying found an event with the same id, and eliminate it
        lock (mLockObject)
        {

            if ((mBlockingEvent != null) && (mBlockingEvent.Id == eventId))
            {
                mBlockingEvent.Next = mUnusedEvents;
                mUnusedEvents = mBlockingEvent;
                mBlockingEvent = null;
            }
            else
            {
                GameEvent prevEvent = mBoardSettledEvents;
                // prev and curr both start at the head, so prev == curr marks a match at the head.
                // E.g. for list A(id 1) -> B(id 2), destroying id 2: A fails, prev becomes A and
                // curr becomes B, B matches, and A.Next is set to B.Next.
                GameEvent currEvent = mBoardSettledEvents;

                //tests for board settled events.
                while (currEvent != null)
                {
                    if (currEvent.Id == eventId)
                    {
                        //the first event in the list.
                        if (prevEvent == currEvent)
                        {
                            mBoardSettledEvents = currEvent.Next;
                        }
                        else
                        {
                            prevEvent.Next = currEvent.Next;
                        }

                        //Puts the returned event in unused events list
                        currEvent.Next = mUnusedEvents;
                        mUnusedEvents = currEvent;

                        return;
                    }
                    else
                    {
                        prevEvent = currEvent;
                        currEvent = currEvent.Next;
                    }
                }

                prevEvent = mWaitingBoardSettledEvents;
                currEvent = mWaitingBoardSettledEvents;

                //tests for waiting board settled events.
                while (currEvent != null)
                {
                    if (currEvent.Id == eventId)
                    {
                        //the first event in the list.
                        if (prevEvent == currEvent)
                        {
                            mWaitingBoardSettledEvents = currEvent.Next;
                        }
                        else
                        {
                            prevEvent.Next = currEvent.Next;
                        }

                        //Puts the returned event in unused events list
                        currEvent.Next = mUnusedEvents;
                        mUnusedEvents = currEvent;

                        return;
                    }
                    else
                    {
                        prevEvent = currEvent;
                        currEvent = currEvent.Next;
                    }
                }
            }
        }

    }//end of Destroy GameEvent

    private void ReturnUnusedEvent(GameEvent gameEvent){
        lock (mLockObject)
        {
            gameEvent.Next = mUnusedEvents;
            mUnusedEvents = gameEvent;
        }
    }

    /// <summary>
    /// Pops the head of the free list, creating a node first when that list is empty, so new
    /// objects are made only when no recycled node is available.
    /// </summary>
    private GameEvent GetNewGameEvent(){
        GameEvent newEvent = null;
        lock (mLockObject)
        {
            //tests if their is a previous event returned to esue
            if (mUnusedEvents == null)
            {
                //creates a new one
                mUnusedEvents = new GameEvent();
                mUnusedEvents.Next = null;
            }
            //obtains an available event
            newEvent = mUnusedEvents;
            // The popped node still points at its old free-list neighbour;
            // CreateBoardSettledGameEvent overwrites Next when it pushes the node.
            mUnusedEvents = mUnusedEvents.Next;
        }//end of lock

        return newEvent;
    }

    //Places the new Event in Descending Order of Its Priority
    private void AddBoardSettledEventToActiveList(GameEvent newEvent)
    {
        // Equal priorities stay in arrival order, because the scan moves on until it finds a node
        // with a strictly lower priority. E.g. with priorities 30, 20, 10 and a new 20: the head
        // 30 is not lower, the scan passes the existing 20, stops at 10 and inserts before it,
        // giving 30, 20, 20, 10.
        lock (mLockObject)
        {
            //checks for the correct position
            if (mBoardSettledEvents == null)
            {
                //unique element
                newEvent.Next = mBoardSettledEvents;
                // The list is empty, so newEvent.Next becomes null here.
                mBoardSettledEvents = newEvent;
            }
            else if (mBoardSettledEvents.Priority < newEvent.Priority)
            {
                //It is a first element
                newEvent.Next = mBoardSettledEvents;
                mBoardSettledEvents = newEvent;
            }
            else
            {
                    GameEvent prevEvent = mBoardSettledEvents; 
                    GameEvent currEvent = mBoardSettledEvents.Next;
                    while (currEvent != null)
                    {
                        if (currEvent.Priority < newEvent.Priority)
                        {
                            break;
                        }
                        prevEvent = currEvent;
                        currEvent = currEvent.Next;
                    }

                    //inserts it into the list.
                    newEvent.Next = prevEvent.Next;
                    prevEvent.Next = newEvent;
            }
        }//end lock
    }//end AddBoardSettledEventTo ActiveList

}//end of GameEventManager  
