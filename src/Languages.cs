/*
 * A language option row with its localization key, flag image path and availability.
 */
using System;

[Serializable]
public class Languages : BaseDAO {
    public string localization;
    public string localization_key;
    public string flagPath;
    public string available;
}
