/*
 * Sends GET or form-encoded POST requests through WWW on coroutines run by this singleton, and
 * hands each finished request to a callback. It also checks JSON response bodies for a success
 * flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class Bow3WebClient : Singleton<Bow3WebClient>
{
	private string uri;
		
	public void GetResource(string resource, Action<WWW> callback)
	{
		StartCoroutine(MakeAction(new WWW(resource), callback));
	}

	public void PostResource(string resource, Dictionary<string, string> parameters, Action<WWW> callback)
	{
		WWWForm form = new WWWForm();
		foreach(KeyValuePair<string, string> kvp in parameters)
		{
			form.AddField(kvp.Key, kvp.Value);
		}

		StartCoroutine(MakeAction(new WWW(resource, form), callback));
	}

	private IEnumerator MakeAction(WWW webClientObject, Action<WWW> callback)
	{
		yield return webClientObject;

		// The request is disposed right after the callback returns, so the callback must read its
		// text or bytes synchronously rather than keep the object.
		callback(webClientObject);
		webClientObject.Dispose();
	}

    public static bool IsResponseValid(string res)
    {
		if(string.IsNullOrEmpty(res)){
			return false;
		}
		else{
			try{
				var response = JsonConvert.DeserializeObject<WebBaseResponse>(res);
				// A body that is JSON null deserializes to null and counts as invalid.
				return response != null && response.success;
			}
			catch(JsonException){
				// A body that is not JSON, such as an error page, is no valid response.
				return false;
			}
		}
    }
}
