/*
 * Holds the middle and arrival message texts for one message id.
 */
using System;

[Serializable]
public class NPCMessage : BaseDAO {
    public string id;
    public string message_middle;
    public string message_arrival;
}
