// The host: does Unity's part for playtest.cs. It builds the scene, runs the frames and hands the
// script the touches and button presses read from standard input, one command a line (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
	/// <summary>
	/// Array length for each public array field of the script, looked up by field name; a field not
	/// listed gets length 0, and arrays nested inside an element (see Make) get length 13 instead.
	/// </summary>
	static Dictionary<string, int> sizes = new Dictionary<string, int> {
		{ "number", 7 }, { "stabImage", 6 }, { "AnimImage", 6 }, { "as_Audio", 4 }, { "Oct", 7 },
		{ "leftImage", 13 }, { "rightImage", 13 }, { "TbClips", 30 }, { "TbStop", 30 }, { "touchpoint", 10 }
	};
	/// <summary>
	/// Names of script fields whose objects start inactive; Build casts each one to GameObject, so
	/// every name here must be a GameObject field.
	/// </summary>
	static string[] hidden = { "savebtn", "stopbtn", "popup", "rename", "panel", "show", "delmsg", "playmsg",
		"Loop_close", "Loop_list", "helppanel", "go_PlayClose", "go_DeleteClose", "deletepanel" };

	public static void Main () { Run (Console.In); }

	// Runs the commands until the input ends or the program quits; returns the scene's script.
	public static playtest Run (TextReader input) {
		var touches = new List<Touch> ();
		Application.quitting = false;
		Physics2D.colliders.Clear ();
		// Lays out a fret board: strings 1 to 6 as rows one unit high and frets 1 to 12 as columns
		// 0.75 wide, plus a wider fret 13 box (x 10 to 12) only on strings 3 to 6; for example
		// string 3, fret 4 is named "s304" and spans x 2.25 to 3, y 2 to 3.
		for (int s = 1; s <= 6; s++) {
			for (int fret = 1; fret <= 13; fret++) {
				if (fret < 13 || s >= 3) Physics2D.colliders.Add (new Collider2D { name = "s" + s + fret.ToString ("00"),
					min = new Vector2 (fret < 13 ? 0.75f * (fret - 1) : 10, s - 1), max = new Vector2 (fret < 13 ? 0.75f * fret : 12, s) });
			}
		}
		var game = Build ();
		string line;
		while (!Application.quitting && (line = input.ReadLine ()) != null) {
			// Splitting into at most three words keeps any spaces in the third one, such as a list
			// item's label, while rest keeps everything after the command for typed text.
			var words = line.Trim ().Split (' ', 3);
			var rest = line.Trim ().Split (' ', 2);
			int frames = 1;
			int finger;
			// A missing or non-numeric finger leaves finger at 0.
			int.TryParse (words.Length > 1 ? words [1] : "", out finger);
			int index = touches.FindIndex (t => t.fingerId == finger);
			switch (words [0]) {
			case "down":
			case "move":
				// First throws if no box has that name; the touch lands at the box centre, so
				// "s304" gives (2.625, 2.5).
				var box = Physics2D.colliders.First (c => c.name == words [2]);
				var at = new Vector2 ((box.min.x + box.max.x) / 2, (box.min.y + box.max.y) / 2);
				var touch = new Touch { fingerId = finger, position = at, phase = words [0] == "down" ? TouchPhase.Began : TouchPhase.Moved };
				// A finger not yet down is added; a known finger is replaced in place and its
				// deltaPosition is the move from its last position.
				if (index < 0) touches.Add (touch);
				else {
					touch.deltaPosition = at - touches [index].position;
					touches [index] = touch;
				}
				break;
			case "up":
				// The finger must already be down: with index at -1 this indexing throws.
				touches [index] = new Touch { fingerId = finger, position = touches [index].position, phase = TouchPhase.Ended };
				break;
			case "click":
				// Any button name other than "Play" searches the delete list; the message is named
				// after the button and gets the first Text whose label matches and that is active
				// through all its parents, so a label that is hidden or absent sends nothing.
				var list = words [1] == "Play" ? game.go_Playobj : game.go_Deleteobj;
				var item = words.Length > 2 ? words [2] : null;
				var text = list.GetComponentsInChildren<Text> ().FirstOrDefault (t => t.text == item && t.gameObject.activeInHierarchy);
				if (item == null || text != null) game.SendMessage (words [1], text);
				break;
			case "type":
				// Without text, the keyboard keeps its current text but is still marked done.
				game.keyboard.text = rest.Length > 1 ? rest [1] : game.keyboard.text;
				game.keyboard.done = true;
				break;
			case "cancel":
				game.keyboard.wasCanceled = true;
				break;
			case "wait":
				// Seconds become whole frames at the fixed frame time: "wait 0.5" runs 0.5 / 0.02
				// = 25 frames.
				frames = (int)Math.Round (float.Parse (words [1]) / Time.deltaTime);
				break;
			case "key":
				Input.key = KeyCode.Escape;
				break;
			}
			// Each frame publishes the touches, advances the clock first so that Step sees waits
			// that are now due, then calls the script's FixedUpdate, Update and its coroutines and
			// Invokes.
			for (int f = 0; f < frames && !Application.quitting; f++) {
				Input.touches = touches.ToArray ();
				Time.realtimeSinceStartup += Time.deltaTime;
				game.SendMessage ("FixedUpdate");
				game.SendMessage ("Update");
				game.Step ();
				// The Escape press lasts one frame.
				Input.key = null;
				// Began, Moved and Ended are each seen for one frame only: ended fingers are
				// dropped and the rest turn Stationary.
				touches.RemoveAll (t => t.phase == TouchPhase.Ended);
				for (int i = 0; i < touches.Count; i++) touches [i] = new Touch { fingerId = touches [i].fingerId, position = touches [i].position, phase = TouchPhase.Stationary };
				// LoadLevel only raises a flag, so the scene is rebuilt here from a fresh script;
				// touches held so far carry over.
				if (Application.loading) {
					Application.loading = false;
					Console.WriteLine ("scene reloaded");
					game = Build ();
				}
			}
		}
		return game;
	}

	// Builds the scene: an object for each public field of the script, then the lists and what starts hidden.
	static playtest Build () {
		var game = new playtest ();
		foreach (var field in typeof (playtest).GetFields ()) {
			int size;
			sizes.TryGetValue (field.Name, out size);
			// Make gives null for types it does not build, and such fields keep their default.
			var value = Make (field.FieldType, field.Name, size);
			if (value != null) field.SetValue (game, value);
		}
		foreach (var image in game.stabImage.Concat (game.AnimImage)) image.AddComponent (typeof (RectTransform));
		foreach (var image in game.AnimImage) image.AddComponent (typeof (Animator));
		game.go_PlayText.AddComponent (typeof (Text));
		game.go_DeleteText.AddComponent (typeof (Text));
		// Sets up the chain text, list, scroll and panel, which click checks through
		// activeInHierarchy; the play scroll's panel is a new object that starts inactive.
		game.go_PlayScroll.transform.SetParent (new GameObject ("playpanel") { activeSelf = false }.transform);
		game.go_DeleteScroll.transform.SetParent (game.deletepanel.transform);
		game.go_Playobj.transform.SetParent (game.go_PlayScroll.transform);
		game.go_Deleteobj.transform.SetParent (game.go_DeleteScroll.transform);
		game.go_PlayText.transform.SetParent (game.go_Playobj.transform);
		game.go_DeleteText.transform.SetParent (game.go_Deleteobj.transform);
		// Setting activeSelf directly hides these without the "hidden" line that SetActive prints.
		foreach (var field in hidden) ((GameObject)typeof (playtest).GetField (field).GetValue (game)).activeSelf = false;
		foreach (var obj in game.stabImage.Concat (game.touchpoint)) obj.activeSelf = false;
		// Start runs only after every field is filled and linked.
		game.SendMessage ("Start");
		return game;
	}

	static object Make (Type type, string name, int size) {
		if (type.IsArray) {
			var array = Array.CreateInstance (type.GetElementType (), size);
			// Elements of a non-primitive array are built one by one and named with their index;
			// primitive arrays stay zeroed.
			for (int i = 0; i < size && !type.GetElementType ().IsPrimitive; i++) array.SetValue (Make (type.GetElementType (), name + "[" + i + "]", 13), i);
			return array;
		}
		// An Octave's clip array gets the size passed in, which inside Oct is 13, giving clips
		// named like "Oct[2].ac_AudioClip[5]".
		if (type == typeof (playtest.Octave)) return new playtest.Octave { ac_AudioClip = (AudioClip[])Make (typeof (AudioClip[]), name + ".ac_AudioClip", size) };
		if (type == typeof (AudioClip)) return new AudioClip { name = name };
		if (type == typeof (GameObject)) return new GameObject (name);
		if (typeof (Component).IsAssignableFrom (type)) return new GameObject (name).AddComponent (type);
		return null;
	}
}
