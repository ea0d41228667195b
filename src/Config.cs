/*
 * A key, value and type settings row, with a lookup that is cached per key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class Config : BaseDAO {
    public string key;
    public string value;
    public string type;
    static Dictionary<string, Config> configs = new Dictionary<string, Config>();

    /// <summary>
    /// The first call for a key searches the Config table and stores the result, null included, so
    /// later calls return that stored value without searching.
    /// </summary>
    public static Config GetConfig(string key) {

        if(configs.ContainsKey(key) == false) {
            var config = DAO.Instance.data.Parameters.Config.Where(x => x.key == key).FirstOrDefault();

            configs.Add(key, config);
        }

        return configs[key];
    }
}
