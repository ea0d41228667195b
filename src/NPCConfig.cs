/*
 * Sets up an NPC per building and toy: title and message keys, reward ids, reward amount and time
 * ranges, message and required currency ids, and the currency it pays.
 */
using System;

[Serializable]
public class NPCConfig : BaseDAO {
    public string building_id;
    public string toy_id;
    public string title_key;
    public string message_key;
    public string reward_id;
    public string reward_op_id;
    public int amount_to_op;
    public int min_amount_reward;
    public int max_amount_reward;
    public int min_time_took;
    public int max_time_took;
    public string npc_message_id;
    public string npc_currency_required_id;
    public string currency_to_pay;
    public int currency_amount_to_pay;
}
