/*
 * Keeps a versioned array of challenge events. The array is built from JSON by ParseJson or grown
 * and shrunk with Add and Remove, and ToJson writes it back in the form ParseJson reads. Open
 * picks the event whose time window contains the current local time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChallengeEvent
{
    public class EventList
    {
        /// <summary>
        /// Stored in JSON as a quoted string, which is why ParseJson casts the value to string
        /// before int.Parse.
        /// </summary>
        public int Version;
        public EventInfo[] Events;

        public EventList()
        {
            Version = 0;
        }

        public static EventList ParseJson(string json)
        {
            EventList result = new EventList();

            Dictionary<string, object> dict = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(json);

            if (dict == null)
            {
                Debug.LogError("[ChallengeEventList]: Json failed, returned null");
                return result;
            }

            // Version and Events are both required; a non-string or non-numeric Version throws
            // here rather than being logged.
            result.Version = int.Parse((string)dict["Version"]);

            var events = dict["Events"] as object[];
            result.Events = new EventInfo[events.Length];
            for (int i = 0; i < events.Length; ++i)
            {
                // Each element is passed to EventInfo.ParseJsonObject as an already-deserialized
                // object.
                result.Events[i] = EventInfo.ParseJsonObject(events[i]);
            }

            return result;
        }

        /// <summary>
        /// Returns the first event in array order with Open &lt; now &lt; Close. Both ends are
        /// exclusive, so an event is not open at exactly its Open or Close time. Events must
        /// already have been filled by ParseJson or Add.
        /// </summary>
        public bool Open(out EventInfo eventInfo)
        {
            eventInfo = null;
            DateTime now = DateTime.Now;
            for (int i = 0; i < Events.Length; ++i)
            {
                if (now > Events[i].Open && now < Events[i].Close)
                {
                    eventInfo = Events[i];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies the events into an array one element longer on each call, so the array length
        /// always equals the number of events.
        /// </summary>
        public void Add(EventInfo eventInfo)
        {
            if (Events == null)
            {
                Events = new EventInfo[] { eventInfo };
            }
            else
            {
                EventInfo[] newEvents = new EventInfo[Events.Length + 1];
                Events.CopyTo(newEvents, 0);
                newEvents[Events.Length] = eventInfo;
                Events = newEvents;
            }
        }

        /// <summary>
        /// Drops the last event, not a chosen one: with 3 events, the first 2 are kept. A null or
        /// empty array is left unchanged.
        /// </summary>
        public void Remove()
        {
            if (Events == null || Events.Length == 0)
                return;

            EventInfo[] newEvents = new EventInfo[Events.Length - 1];
            for (int i = 0; i < Events.Length - 1; ++i)
            {
                newEvents[i] = Events[i];
            }

            Events = newEvents;
        }

        public string ToJson()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("{\n");
            // Version is written quoted so that ParseJson's string cast accepts it.
            sb.Append("\t\"Version\":\"" + Version.ToString() + "\",\n");
            if (Events != null)
            {
                sb.Append("\t\"Events\":[\n");
                for (int i = 0; i < Events.Length; ++i)
                {
                    if (i == 0)
                    {
                        sb.Append(Events[i].ToJson());
                    }
                    else
                    {
                        // The separator is written before every event except the first.
                        sb.Append("\n," + Events[i].ToJson());
                    }
                }
                sb.Append("\n\t]\n");
            }
            sb.Append("}");

            return sb.ToString();
        }
    }
}
