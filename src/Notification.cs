/*
 * A notification row with its type, time, title and message.
 */
using System;
using UnityEngine;

[Serializable]
public class Notification : BaseDAO {
    public string id;
    public string type;
    public int time;
    public string title;
    public string message;
}
