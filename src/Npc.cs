/*
 * An NPC's name, description and UI asset, by id.
 */
using System;

[Serializable]
public class Npc : BaseDAO {

    public string id;
    public string name;
    public string description;
    public string uiAsset;
}
