/*
 * Loads a JSON text asset from Resources at the configured folder and name, and deserializes it
 * with Newtonsoft.Json into the Datamodel. The work is synchronous, so ready is true as soon as
 * Init returns.
 */
using Newtonsoft.Json;
using System.IO;
using UnityEngine;

public class DAO : Singleton<DAO> {
    public bool ready;
    public Datamodel data { get; private set; }
    static string jsonString;

    public void Init() {
        var assetPath = Path.Combine(AppConfig.dataModelFolder, AppConfig.dataModelName);
        // If no text asset exists at that path, the cast yields null and reading text throws
        // NullReferenceException.
        jsonString = (Resources.Load(assetPath) as TextAsset).text;

        var serializer = new JsonSerializer();
        data = serializer.Deserialize<Datamodel>(new JsonTextReader(new StringReader(jsonString)));

        ready = true;
    }

    public bool IsReady() {
        return ready;
    }

    public Datamodel GetDatamodel() {
        return data;
    }
}
