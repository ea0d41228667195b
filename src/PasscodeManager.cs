/*
 * Checks a passcode for the current player and reports a PasscodeStatus to the callback. Blank
 * input is refused, and a code already in the local used list is rejected. Otherwise, if the
 * connectivity probe succeeds, the server route is queried; a valid reply records the code as
 * used.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using Jalvinix.Common;
using Newtonsoft.Json;

public class PasscodeManager : Singleton<PasscodeManager>
{
	public string codesUri;

	private IEnumerator Start() {
		while(!Singleton<InitializationManager>.Instance.IsReady()) {
			yield return null;
		}
	}
	
    public void CheckPasscode(string passcode, Action<PasscodeStatus> callback) {
		// check empty, null or whitespace only
		if(string.IsNullOrWhiteSpace(passcode)) {
			callback(PasscodeStatus.INVALID);
			return;
		}

		// Trimmed after the check, which has already refused whitespace-only input.
		passcode = passcode.Trim();


		// The PASSCODE route is a format template filled with game name, player id and passcode,
		// in that order.
		string codesUriEndPoint = string.Format(
			Singleton<DAO>.Instance.GetDatamodel().Parameters.Route.Find(x => {
				return x.id == "PASSCODE";
			}).route,
			AppConfig.GameName,
			Singleton<PlayerManager>.Instance.GetPlayerId(),
			passcode
		);

		codesUri = string.Format(
			"{0}/{1}",
			AppConfig.ServerUri,
			codesUriEndPoint
		);

		// if the code is local found
		if(Singleton<PlayerManager>.Instance.GetUsedPasscodes().IndexOf(passcode) != -1) {
			callback(PasscodeStatus.ALREADY_USED);
			return;
		}

		// The probe blocks this thread, for up to two timed-out attempts.
		if(Utils.CheckForInternetConnection()) {
			// get remote
			Singleton<Bow3WebClient>.Instance.GetResource(codesUri, delegate(UnityEngine.WWW res) {
				try {
					if(Bow3WebClient.IsResponseValid(res.text)) {
						if(Singleton<PlayerManager>.Instance.IsCodeUsed(passcode)) {
							callback(PasscodeStatus.DUPLICATED);
							return;
						}

						Singleton<PlayerManager>.Instance.AddUsedPasscode(passcode);
						
						callback(PasscodeStatus.VALID); 
					}
					else {
						ErrorCommonWebResponse js = JsonConvert.DeserializeObject<ErrorCommonWebResponse>(res.text);
						// The server's responseCode is cast straight to PasscodeStatus, and any
						// exception here yields UNKNOWN.
						callback((PasscodeStatus)js.responseCode); 
					}
				}
				catch{
					callback(PasscodeStatus.UNKNOWN);
				}
			});
		}
		else {
			callback(PasscodeStatus.NOTCONNECTED);
		}
	}
	
}
