// Stand-in for the Unity engine (not rebuilt here): only the members that playtest.cs calls,
// and the few that the host needs to build the scene and drive frames. It prints what a player would see.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public enum KeyCode { Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended }
	public enum TextAnchor { LowerCenter }
	public enum TouchScreenKeyboardType { Default }

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 up { get { return new Vector2 (0, 1); } }
		public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2 (a.x - b.x, a.y - b.y); }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }
	}

	public struct Quaternion { public static Quaternion identity; }

	public static class Mathf { public static float Abs (float f) { return Math.Abs (f); } }

	public static class Debug { public static void Log (object message) { Console.WriteLine (message); } }

	public static class Time {
		/// <summary>
		/// Fixed here; in Unity deltaTime is measured each frame.
		/// </summary>
		public static float deltaTime = 0.02f;
		public static float realtimeSinceStartup;
	}

	public struct Touch {
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input {
		public static Touch[] touches = new Touch[0];
		public static KeyCode? key;
		public static int touchCount { get { return touches.Length; } }
		public static bool GetKeyDown (KeyCode k) { return key == k; }
	}

	public class Camera {
		public static Camera main = new Camera ();
		/// <summary>
		/// Returns the point unchanged, where Unity maps screen to world through the camera.
		/// </summary>
		public Vector3 ScreenToWorldPoint (Vector3 position) { return position; }
	}

	public class Collider2D {
		public string name;
		public Vector2 min, max;
	}

	public struct RaycastHit2D { public Collider2D collider; }

	public static class Physics2D {
		public static List<Collider2D> colliders = new List<Collider2D> ();
		// Casts upward only, as the script does: a box holding the origin first, then the nearest above it.
		public static RaycastHit2D Raycast (Vector2 origin, Vector2 direction) {
			var hit = new RaycastHit2D ();
			float nearest = float.MaxValue;
			foreach (var c in colliders) {
				float distance = Math.Max (0, c.min.y - origin.y);
				if (origin.x >= c.min.x && origin.x <= c.max.x && origin.y <= c.max.y && distance < nearest) {
					nearest = distance;
					hit.collider = c;
				}
			}
			return hit;
		}
	}

	public static class Application {
		public static string persistentDataPath = System.IO.Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "playtest");
		public static int loadedLevel;
		public static bool quitting, loading;
		public static void Quit () { Console.WriteLine ("quit"); quitting = true; }
		/// <summary>
		/// Only sets a flag the host acts on; Unity loads the level itself.
		/// </summary>
		public static void LoadLevel (int level) { loading = true; }
	}

	public static class PlayerPrefs {
		static Dictionary<string, object> prefs = new Dictionary<string, object> ();
		public static int GetInt (string key) { object v; return prefs.TryGetValue (key, out v) ? (int)v : 0; }
		public static void SetInt (string key, int value) { prefs [key] = value; }
		public static string GetString (string key) { object v; return prefs.TryGetValue (key, out v) ? (string)v : ""; }
		public static void SetString (string key, string value) { prefs [key] = value; }
		/// <summary>
		/// Does nothing: values live in memory for this run only, while Unity writes them to disk.
		/// </summary>
		public static void Save () { }
	}

	public class TouchScreenKeyboard {
		public string text;
		public bool done, wasCanceled;
		public static TouchScreenKeyboard Open (string text, TouchScreenKeyboardType type) {
			Console.WriteLine ("keyboard: " + text);
			return new TouchScreenKeyboard { text = text };
		}
	}

	public class WaitForSeconds {
		public float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class AudioClip { public string name; }

	public class Component {
		public GameObject gameObject;
		public string name { get { return gameObject.name; } }
		public Component CopyTo (GameObject copy) {
			var c = (Component)MemberwiseClone ();
			c.gameObject = copy;
			return c;
		}
	}

	public class Transform : Component {
		public Transform parent;
		public List<Transform> children = new List<Transform> ();
		public Vector3 position, localScale;
		public void SetParent (Transform p) {
			if (parent != null) parent.children.Remove (this);
			parent = p;
			if (p != null) p.children.Add (this);
		}
	}

	public class RectTransform : Component { public Vector2 offsetMin, offsetMax; }

	/// <summary>
	/// Empty: no animation state changes, unlike Unity's Animator.
	/// </summary>
	public class Animator : Component { public void SetTrigger (string name) { } }

	public class AudioSource : Component {
		public AudioClip clip;
		public bool isPlaying;
		public void Play () { isPlaying = true; Console.WriteLine (name + " plays " + clip.name); }
		public void Stop () { isPlaying = false; Console.WriteLine (name + " stops"); }
	}

	public class GameObject {
		public string name;
		public bool activeSelf = true;
		public Transform transform;
		public List<Component> components = new List<Component> ();
		public GameObject (string name) {
			this.name = name;
			transform = (Transform)AddComponent (typeof (Transform));
		}
		public Component AddComponent (Type type) {
			var c = (Component)Activator.CreateInstance (type);
			c.gameObject = this;
			components.Add (c);
			return c;
		}
		public T GetComponent<T> () { return components.OfType<T> ().FirstOrDefault (); }
		public T[] GetComponentsInChildren<T> () {
			var found = components.OfType<T> ().ToList ();
			foreach (var child in transform.children) found.AddRange (child.gameObject.GetComponentsInChildren<T> ());
			return found.ToArray ();
		}
		public void SetActive (bool value) {
			if (value != activeSelf) Console.WriteLine (name + (value ? " shown" : " hidden"));
			activeSelf = value;
		}
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
	}

	public class MonoBehaviour {
		List<KeyValuePair<float, IEnumerator>> routines = new List<KeyValuePair<float, IEnumerator>> ();
		List<KeyValuePair<float, string>> invokes = new List<KeyValuePair<float, string>> ();

		public void StartCoroutine (IEnumerator routine) {
			if (routine.MoveNext ()) {
				var wait = routine.Current as WaitForSeconds;
				routines.Add (new KeyValuePair<float, IEnumerator> (Time.realtimeSinceStartup + (wait == null ? 0 : wait.seconds), routine));
			}
		}
		public void Invoke (string method, float time) {
			invokes.Add (new KeyValuePair<float, string> (Time.realtimeSinceStartup + time, method));
		}
		// The host's step each frame: resumes the coroutines and calls the Invokes that are due.
		public void Step () {
			foreach (var r in routines.ToArray ()) {
				if (Time.realtimeSinceStartup > r.Key) {
					routines.Remove (r);
					StartCoroutine (r.Value);
				}
			}
			foreach (var i in invokes.ToArray ()) {
				if (Time.realtimeSinceStartup > i.Key) {
					invokes.Remove (i);
					SendMessage (i.Value);
				}
			}
		}
		public void SendMessage (string method, object value = null) {
			// Calls the method on this script alone, while Unity's SendMessage reaches every
			// script on the GameObject.
			GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke (this, value == null ? null : new [] { value });
		}
		/// <summary>
		/// Only detaches the object from its parent; Unity destroys it and its children.
		/// </summary>
		public static void Destroy (GameObject obj) { obj.transform.SetParent (null); }
		/// <summary>
		/// Copies the object's own components but none of its children, unlike Unity, which clones
		/// the whole hierarchy; the copy also has no parent.
		/// </summary>
		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation) {
			var copy = new GameObject (original.name + "(Clone)") { activeSelf = original.activeSelf };
			foreach (var c in original.components) {
				if (!(c is Transform)) copy.components.Add (c.CopyTo (copy));
			}
			copy.transform.position = position;
			return copy;
		}
	}
}
