/*
 * Serializable NPC state: a counter, timed messages, a total time, an opening time and a list of
 * prizes. Its collections start empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class NPCData
{
    public int counter;
    public string messageOnArrival;
    public int totalTime;
    public Dictionary<DateTime, string> messagesFromTime = new Dictionary<DateTime, string>();
    public KeyValuePair<DateTime, string> messageMiddle = new KeyValuePair<DateTime, string>();
    public DateTime whenToOpen;
    public List<Reward> prizes = new List<Reward>();

    public NPCData ()
    {
        // DateTime.MinValue is earlier than any real time, so comparing it with the current time
        // treats the opening time as already past.
        this.whenToOpen = DateTime.MinValue;
    }
}
