/*
 * Static helpers for Unity code, grouped as: file reading, writing and hashing; showing, hiding or
 * destroying a transform's children; weighted and percentage random draws; a blocking connectivity
 * probe; raw UTF-16 byte conversion; time and number formatting; vector tolerance tests; and
 * popups toggled by name through PopupManager. Two separate System.Random fields back the random
 * helpers, and MyWebClient gives the probe its request timeout. The FormatTime overloads all end
 * in the four-integer version.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.IO;
using System.Net;
using System.Linq;
using Jalvinix.Common;
using UnityEngine.UI;
using System.Security.Cryptography;

namespace Jalvinix.Common {
	public static class Utils {
		
		/// <summary>
		/// Lines are joined with no separator, since ReadLine drops line endings, so lines "ab" and
		/// "cd" yield "abcd".
		/// </summary>
		public static string ReadFileAsString(string pathToFile) {
			StringBuilder fileContent = new StringBuilder();
			// The reader is created outside the try, so a path that cannot be opened throws, while
			// errors during reading return an empty string.
			StreamReader r = new StreamReader(pathToFile, System.Text.Encoding.Default);

			try {
				using (r) {
					string line;
					do {
						line = r.ReadLine();
						if (line != null) {
							fileContent.Append(line);
						}
					}
					while (line != null);
					r.Close();

					return fileContent.ToString();
				}
			}
			catch (Exception e) {
				Console.WriteLine(e.ToString());
				return string.Empty;
			}
		}

		/// <summary>
		/// Shows the amount of child GameObjects inside a gameobject.
		/// </summary>
		/// <param name="parent">Parent.</param>
		/// <param name="amount">Amount.</param>
		public static void ShowAmountOfGameobjects(Transform parent, int amount) {
			// Hides every child, then re-enables the first amount children in sibling order; 0 or
			// less leaves all hidden, and more than the child count shows all.
			foreach (Transform g in parent) {
				g.gameObject.SetActive (false);
			}

			int count = 1;
			foreach (Transform g in parent) {
				if (count <= amount) {
					g.gameObject.SetActive (true);
				}
				count++;
			}
		}

		/// <summary>
		/// Destroy is deferred to the end of the frame, so the enumeration is not disturbed and the
		/// children still exist until then.
		/// </summary>
		public static void RemoveAllChildren(this Transform parent) {
			foreach (Transform c in parent) {
				UnityEngine.Object.Destroy (c.gameObject);
			}
		}

		public static void HideAllChildren(Transform parent) {
			foreach (Transform c in parent) {
				c.gameObject.SetActive (false);
			}
		}

		/// <summary>
		/// Activates every child with that exact name, not only the first.
		/// </summary>
		public static void ShowAChildren(Transform parent, string childName) {
			foreach (Transform c in parent) {
				if (c.gameObject.name == childName) {
					c.gameObject.SetActive (true);
				}
			}
		}

		public static void HideShowAListOfTransforms(List<Transform> transforms, bool show) {
			foreach (Transform t in transforms) {
				t.gameObject.SetActive (show);
			}
		}
		
		/// <summary>
		/// Draws a number below weight and walks the list, subtracting each entry until one exceeds
		/// the remainder, then returns that position. Example: data [5, 3, 2], weight 10, draw 6: 5
		/// is not above 6, leaving 1; 3 is above 1, so the result is 1.
		/// </summary>
		public static int ReturnRandomElementWithWeight(List<int> data, int weight) {
			int num = rnd.Next(0, weight);
			int count = 0;
			
			foreach (int i in data) {
				if(i > num) {
					return count;
				} else {
					num = num - i;
					count++;
				}
			}
			
			return data[0];
		}
		
		public static void WriteFile(string path, byte[] data) {
			File.WriteAllBytes(path, data);
		}

		/// <summary>
		/// Blocks the caller while downloading the page and succeeds only if the body holds one of
		/// two marker strings. Any exception, such as MyWebClient's timeout, retries once with the
		/// fallback address, and the address comparison stops further retries.
		/// </summary>
		public static bool CheckForInternetConnection(string url = "http://www.google.com") {
			try {
				using (MyWebClient client = new MyWebClient()) {
					using (Stream stream = client.OpenRead(url)) {

						var reader = new StreamReader(stream);
						var text = reader.ReadToEnd();

						if( text.IndexOf("Google") != -1 || text.IndexOf("speedtest") != -1 )
							return true;
						else
							return false;
					}
				}
			} catch {
				if( url != "http://www.speedtest.cn/" )
					return CheckForInternetConnection("http://www.speedtest.cn/");
				return false;
			}
		}

		/// <summary>
		/// Copies raw UTF-16 code units, two bytes per char, with no encoding; GetString reverses
		/// it, so "Hi" becomes four bytes and back.
		/// </summary>
		public static byte[] GetBytes(string str) {
			byte[] bytes = new byte[str.Length * sizeof(char)];
			System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}
		
		public static string GetString(byte[] bytes) {
			char[] chars = new char[bytes.Length / sizeof(char)];
			System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
			return new string(chars);
		}
		
		/// <summary>
		/// Returns a TimeSpan of current time + time passed (parameter)
		/// </summary>
		public static TimeSpan GetTimeSpan(int time, string type = "h") {
			// Lower-casing lets "M" act like "m", and an unknown type falls back to hours.
			// DateTime.Now is read twice, so the span can fall a few ticks short.
			type = type.ToLower();
			
			switch(type) {
			case "h":
				DateTime h = DateTime.Now;
				return h.AddHours(time) - DateTime.Now;

			case "m":
				DateTime m = DateTime.Now;
				return (m.AddMinutes(time) - DateTime.Now);

			case "s":
				DateTime s = DateTime.Now;
				return (s.AddSeconds(time) - DateTime.Now);

			default:
				return (DateTime.Now.AddHours(time) - DateTime.Now);
			}

		}

		public static string GetRuntimePlatform() {
			return "android";
		}
		
		/// <summary>
		/// Returns the 16-byte digest as 24 Base64 characters, not hex.
		/// </summary>
		public static string CheckMD5(string filename){
			using (var md5 = MD5.Create()) {
				using (var stream = File.OpenRead(filename)) {
					return System.Convert.ToBase64String( md5.ComputeHash(stream));
				}
			}
		}

		/// <summary>
		/// Calculates a 0.0f-1.0f RGB value based off given 0-255 RGB values.
		/// Useful in Unity C# scripting vs hex value web color format
		/// </summary>
		public static Color GetColor(int r, int g, int b) {
			return new Color((r / 255.0f), (g / 255.0f), (b / 255.0f));
		}
		
		/// <summary>
		/// Example: 93784 seconds is 1 day, 2 h, 3 m, 4 s, which renders as "26h:03m".
		/// </summary>
		public static string FormatTime(int secondsLeft) {
			TimeSpan time = new TimeSpan(0, 0, secondsLeft);
			return FormatTime(time.Days, time.Hours, time.Minutes, time.Seconds);
		}

		public static string FormatTime(TimeSpan timeSpan)
		{
			return FormatTime(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		}

		public static string FormatTime(int days, int hours, int minutes, int seconds) {

			// The separator follows the parity of seconds, so per-second refreshes blink the
			// colon; minute-and-second output always uses a colon. Above one day only days and
			// hours show, as "3d:5h", and exactly one day is folded into hours.
			string separator = seconds % 2 == 0 ? ":" : " ";
			if (days > 1) {
				return string.Format ("{0}d{2}{1}h", days, hours, separator);
			} else if (days == 1) {
				return string.Format ("{0}h{2}{1:00}m", 24 * days + hours, minutes, separator);
			} else if (hours > 1) {
				return string.Format ("{0}h{2}{1:00}m", hours, minutes, separator);
			} else if (hours == 1) {
				return string.Format ("{0}h{2}{1:00}m", hours, minutes, separator);
			} else if (minutes >= 1) {
				return string.Format ("{0:00}:{1:00}", minutes, seconds);
			} else {
				return string.Format ("{0:00}:{1:00}", minutes, seconds);
			}
		}

		/// <summary>
		/// Makes the first letter uppercase.
		/// </summary>
		public static string UppercaseFirst(string s) {
			// Check for empty string.
			if (string.IsNullOrEmpty(s)) {
				return string.Empty;
			}
			// Return char and concat substring.
			return char.ToUpper(s[0]) + s.Substring(1).ToLower();
		}

		public static void SetAlpha(Image image, float alpha) {
			Color c = image.color;
			c.a = alpha;
			image.color = c;
		}

		private static System.Random rnd = new System.Random();

		public static string FormatNumber(long num)
		{
			// Examples: 123456789 gives "123.5M", 2500000 gives "2.5M", 150000 gives "150K", 12340
			// gives "12.34K", 1500 gives "1.5K" and 999 gives "999". Negative values reach the
			// last branch, and separators follow the current culture.
			if (num >= 100000000) {
				return (num / 1000000D).ToString ("0.#M");
			} else if (num >= 1000000) {
				return (num / 1000000D).ToString ("0.##M");
			} else if (num >= 100000) {
				return (num / 1000D).ToString ("0.#K");
			} else if (num >= 10000) {
				return (num / 1000D).ToString ("0.##K");
			} else if (num >= 1000) {
				return (num / 1000D).ToString ("0.#K");
			} else {
				return num.ToString ("#,0");
			}
		}

		public static void OpenStore(){
			Singleton<PopupManager>.Instance.GetPopup("PopupStore").GetComponent<StoreController>().ShowPopup();
		}

		public static void OpenStoreIfNotVisible(){
		}

		public static void ToggleQuitGamePopup(){

			GameObject quitPopUpObject = Singleton<PopupManager>.Instance.GetPopup ("QuitPopup");


			// A missing popup or controller makes this a silent no-op.
			if (quitPopUpObject != null) {
				var quitPopUpObjectB = quitPopUpObject.GetComponent<PopupBaseController>();

				if (quitPopUpObjectB != null)
					quitPopUpObjectB.ToggleVisibility ();

			}

		}

		/// <summary>
		/// Same as RemoveAllChildren, but a null parent returns instead of throwing.
		/// </summary>
		public static void ClearChildElements(Transform parentTransform){
			if(parentTransform == null)
				return;

			foreach(Transform t in parentTransform){
				UnityEngine.Object.Destroy (t.gameObject);
			}
		}

		private static System.Random rand = new System.Random();
		public static bool IsChanceSuccess(int successValue){
			// The clamped value is compared with a draw from 0 to 99, so 100 always succeeds and
			// 50 succeeds on 51 of 100 draws.
			successValue = (int) Mathf.Clamp ((float) successValue, 0, 100);

			int randomNumber = rand.Next(0, 100);
			return randomNumber <= successValue;
		}

		public static bool IsAnimatorPlaying(Animator animator, int layerIndex = 0){
			// A state counts as playing until 95 percent of its normalized time and while the
			// layer has no transition; normalizedTime keeps growing on looping states, so they
			// read as finished after one cycle.
			return animator.GetCurrentAnimatorStateInfo(layerIndex).normalizedTime < 0.95f && !animator.IsInTransition(layerIndex);
		}

		public static bool IsAnimatorPlaying(string stateName, Animator animator, int layerIndex = 0){
			return IsAnimatorPlaying (animator, layerIndex) && animator.GetCurrentAnimatorStateInfo (layerIndex).IsName (stateName);
		}

		/// <summary>
		/// Gets a random float value between a minimum and maximum value, using a given seed
		/// </summary>
		/// <returns>The random from seed.</returns>
		/// <param name="rng">Seeded random number generator</param>
		/// <param name="minValue">Minimum value.</param>
		/// <param name="maxValue">Max value.</param>
		public static float GetRandomFloat(System.Random rng, float minValue, float maxValue)
		{
			// NextDouble lies in [0, 1), so the result lies in [min, max); sample 0.25 with min 2
			// and max 6 gives 3.
			double range = maxValue - minValue;
			double sample = rng.NextDouble();
			double scaled = (sample * range) + minValue;
			return (float) scaled;
		}

		public static T ToEnum<T>(this string value)
		{
			// Ignores case and throws for names that are not members of T.
			return (T) Enum.Parse(typeof(T), value, true);
		}

		public static T AddUniqueComponent<T>(this GameObject go) where T : Component
		{
			if(go == null)
				return default(T);

			T component = go.GetComponent<T>();
			if (component == null) {
				return go.AddComponent<T> ();
			} else {
				return component;
			}
		}

		public static bool EpsilonVector3(Vector3 lhs, Vector3 rhs, Vector3 epsilon) {
			// Axes with epsilon 0 or less are ignored. Example: (1,2,3) against (1.05,2,9) with
			// epsilon (0.1,0.1,0) is true because z is not checked.
			bool equals = true;
			Vector3 dif = lhs - rhs;

			if (epsilon.x > 0 && Mathf.Abs(dif.x) >= epsilon.x)
				equals = false;

			if (epsilon.y > 0 && Mathf.Abs(dif.y) >= epsilon.y)
				equals = false;

			if (epsilon.z > 0 && Mathf.Abs(dif.z) >= epsilon.z)
				equals = false;

			return equals;
		}

		/// <summary>
		/// Gives the opposite sense of EpsilonVector3: true when any checked axis differs by at
		/// least its epsilon. In the example above with epsilon z 1, the z gap of 6 makes it true.
		/// </summary>
		public static bool EpsilonVector3Any(Vector3 lhs, Vector3 rhs, Vector3 epsilon) {
			bool equals = true;
			bool dirty = false;
			Vector3 dif = lhs - rhs;

			if (epsilon.x > 0){
				if (Mathf.Abs(dif.x) < epsilon.x)
					dirty |= false;
				else
					dirty |= true;
			}

			if (epsilon.y > 0){
				if (Mathf.Abs(dif.y) < epsilon.y)
					dirty |= false;
				else
					dirty |= true;
			}

			if (epsilon.z > 0){
				if (Mathf.Abs(dif.z) < epsilon.z)
					dirty |= false;
				else
					dirty |= equals;
			}

			return dirty;
		}

		public static void ToggleBlockUI(){
			GameObject blockUIObject = Singleton<PopupManager>.Instance.GetPopup("PopupBlockingOverlay");
			if (blockUIObject != null) {
				var blockUIScript = blockUIObject.GetComponent<PopupBlockingOverlay>();
				if (blockUIScript != null)
					blockUIScript.ToggleVisibility ();
			}
		}

		/// <summary>
		/// provides a datetime for tomorrow midnight (00:00)
		/// </summary>
		/// <returns>The time tomorrow at00.</returns>
		public static System.DateTime GiveTimeTomorrowAt00(){
			int secondsToAdd = 1 * 60 * 60 * 24; // days * hours * minutes * seconds
			// Uses local time, and the constructed value has DateTimeKind.Unspecified.
			System.DateTime time = System.DateTime.Now.AddSeconds (secondsToAdd);

			return new System.DateTime (time.Year, time.Month, time.Day, 0, 0, 0);
		}

		/// <summary>
		/// Determines whether the cursor is hovering an UI object on the canvas, touched an UI object
		/// </summary>
		/// <returns><c>true</c> if this instance is pointer over UI object; otherwise, <c>false</c>.</returns>
		public static bool IsPointerOverUIObject() {
			// Any raycast hit at the mouse position counts as over the UI; an EventSystem must
			// exist in the scene.
			UnityEngine.EventSystems.PointerEventData eventDataCurrentPosition = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
			eventDataCurrentPosition.position = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
			List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
			UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
			return results.Count > 0;
		}

		/// <summary>
		/// A FormatException returns the template with false, as "{0} of {1}" with one argument
		/// does, while a null format still throws.
		/// </summary>
		public static bool TryFormat(string format, out string result, params object[] args){
			try{
				result = string.Format (format, args);
				return true;
			}catch(FormatException){
				result = format;
				return false;
			}
		}

		public static void OpenUrl(string url){
			Application.OpenURL (url);
		}

		public static void GoToFacebookPage(){
			OpenUrl (GetFacebookUrl ());
		}

		public static void RateUs(){
			OpenUrl (GetStoreUrl ());
		}

		/// <summary>
		/// Both addresses come from Config entries, and the store entry is the Android one,
		/// matching GetRuntimePlatform.
		/// </summary>
		private static string GetFacebookUrl(){
			return Config.GetConfig ("facebook_url").value;
		}

		private static string GetStoreUrl(){
			return Config.GetConfig ("share_url_android").value;
		}



	}
}

/// <summary>
/// WebClient whose requests time out after 6000 ms.
/// </summary>
class MyWebClient : WebClient
{
	protected override WebRequest GetWebRequest(Uri address)
	{
		WebRequest w = base.GetWebRequest(address);
		w.Timeout = 6000;
		return w;
	}
}
