/*
 * A weighted entry that links an id to an entity type and an entity id.
 */
using System;

[Serializable]
public class ContentData : BaseDAO {
    public string id;
    public string entityType;
    public string entityId;
    public int weight;
}
