// Each job run through the host as a player runs it, then the rules the jobs rest on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test sets Application.persistentDataPath to a new random folder under the temp path, so the
/// UnifiedIO calls and Saved read and write only there; Dispose deletes the folder and everything
/// in it.
/// </summary>
public class JobTests : IDisposable {
	/// <summary>
	/// Holds what Program.Run returned on the latest Run, so a test can inspect the list panels
	/// (go_Playobj, go_Deleteobj) after its commands finish.
	/// </summary>
	playtest game;

	public JobTests () {
		Application.persistentDataPath = Path.Combine (Path.GetTempPath (), Path.GetRandomFileName ());
		Directory.CreateDirectory (Application.persistentDataPath);
		// The tests expect the first save prompt to offer "Recording 1" once RecNo is 0, and
		// "Recording 5" after it is set to 4.
		PlayerPrefs.SetInt ("RecNo", 0);
	}

	public void Dispose () { Directory.Delete (Application.persistentDataPath, true); }

	/// <summary>
	/// Console output is sent to a StringWriter while the script runs, and finally restores the
	/// real console even if Program.Run throws. The text is split on '\n' with any trailing '\r'
	/// trimmed, so comparisons hold with either newline style; the last item is empty when output
	/// ends in a newline.
	/// </summary>
	List<string> Run (string commands) {
		var output = new StringWriter ();
		var console = Console.Out;
		Console.SetOut (output);
		try {
			game = Program.Run (new StringReader (commands));
		} finally {
			Console.SetOut (console);
		}
		return output.ToString ().Split ('\n').Select (line => line.TrimEnd ('\r')).ToList ();
	}

	static string Saved (string name) { return Path.Combine (Application.persistentDataPath, name + ".txt"); }

	// A recording as "loop count seconds | as_No ac_No y time | …", times to a tenth of a second.
	static string Recording (string name) {
		// Three Int32 header values come first, then records of two Int32s and two Singles until
		// the stream ends. Only the second Single is formatted to one decimal in the invariant
		// culture, so a time of 2.1 reads "2.1" rather than "2,1"; the result looks like "100 1 2
		// | 2 0 0 2.1".
		using (var reader = new BinaryReader (File.OpenRead (Saved (name)))) {
			var text = reader.ReadInt32 () + " " + reader.ReadInt32 () + " " + reader.ReadInt32 ();
			while (reader.BaseStream.Position < reader.BaseStream.Length) {
				text += " | " + reader.ReadInt32 () + " " + reader.ReadInt32 () + " " + reader.ReadSingle () + " " + reader.ReadSingle ().ToString ("0.0", CultureInfo.InvariantCulture);
			}
			return text;
		}
	}

	/// <summary>
	/// The line expected when the fretted note in tune sounds, both live and on playback.
	/// </summary>
	const string note = "as_Audio[3] plays Oct[3].ac_AudioClip[5]";
	/// <summary>
	/// Records a note pressed 1.5 seconds in, waits one more second, saves the take as Tune, then
	/// opens the play list and plays it.
	/// </summary>
	const string tune = "click onRec\nwait 1.5\ndown 0 s305\ndown 1 s313\nup 1\nup 0\nwait 1\nclick OnSave\ntype Tune\nclick onPlay\nclick Play Tune\n";

	[Fact]
	public void StartShowsTheBannerAndReadsTheRecordingCounter () {
		PlayerPrefs.SetInt ("RecNo", 4);
		var lines = Run ("click onRec\ndown 1 s313\nclick OnSave\n");
		// These four lines come at startup, before any command runs.
		Assert.Equal (new [] { "ad: init", "ad: banner created (SMART_BANNER, LowerCenter)", "ad: banner shown", "ad: interstitial loaded" }, lines.Take (4));
		Assert.Contains ("keyboard: Recording 5", lines);
	}

	[Fact]
	public void FretAndStrumPlayTheFrettedNoteThenTheOpenString () {
		var lines = Run ("down 0 s305\ndown 1 s313\nup 0\nup 1\ndown 2 s613\n");
		Assert.Contains (note, lines);
		Assert.Contains ("as_Audio[0] plays Oct[0].ac_AudioClip[0]", lines);
	}

	[Fact]
	public void SwipeAcrossAStringPlaysItOpen () {
		// The touch goes down on s401 and moves onto s301, with no second touch.
		Assert.Contains ("as_Audio[3] plays Oct[3].ac_AudioClip[0]", Run ("down 0 s401\nmove 0 s301\n"));
	}

	[Fact]
	public void LiftingTheFretOfString6LeavesItOpen () {
		var lines = Run ("down 0 s605\ndown 1 s301\nup 0\ndown 2 s613\n");
		Assert.Contains ("as_Audio[0] plays Oct[0].ac_AudioClip[0]", lines);
		Assert.DoesNotContain ("as_Audio[0] plays Oct[0].ac_AudioClip[5]", lines);
	}

	[Fact]
	public void NoSoundWhileTheLoopListIsOpen () {
		Assert.DoesNotContain (Run ("click LoopShow\ndown 1 s313\n"), line => line.Contains (" plays "));
	}

	[Fact]
	public void BackKeyQuits () {
		var lines = Run ("key escape\nclick onRec\n");
		Assert.Contains ("quit", lines);
		Assert.DoesNotContain ("show shown", lines);
	}

	[Fact]
	public void RecordingRunsTheTimerAndQueuesNotesWithTheirTimes () {
		// After a 2.1 second wait the timer has shown 00:00 through 00:02, so the header's seconds
		// field is 2 and the note's time is 2.1.
		var lines = Run ("click onRec\nwait 2.1\ndown 1 s413\nclick OnSave\ntype Take\n");
		// Only lines before "show hidden" are checked, so each state is asserted as it was while
		// recording.
		var shown = lines.TakeWhile (line => line != "show hidden").ToList ();
		foreach (var line in new [] { "timer: 00:00", "timer: 00:01", "timer: 00:02", "savebtn shown", "delbtn disabled", "showplay disabled", "every disabled", "Showloop disabled" }) Assert.Contains (line, shown);
		Assert.Equal ("100 1 2 | 2 0 0 2.1", Recording ("Take"));
	}

	[Fact]
	public void SaveWritesTheRecordingUnderTheTypedName () {
		var lines = Run ("click onRec\ndown 0 s305\ndown 1 s313\nclick OnSave\ntype My song\n");
		Assert.Contains ("keyboard: Recording 1", lines);
		Assert.Equal ("100 1 0 | 3 5 0 0.1", Recording ("My song"));
		Assert.Equal (new [] { "savebtn hidden", "recbtn shown", "help shown", "delbtn enabled" }, lines.SkipWhile (line => line != "keyboard: Recording 1").Skip (1).Take (4));
	}

	[Fact]
	public void CancelCountsBackAndNothingRecordedWritesNothing () {
		// Exactly two name prompts are expected, and no files, because the cancelled save and the
		// take with no notes both write nothing.
		var lines = Run ("click onRec\ndown 1 s313\nclick OnSave\ncancel\nclick onRec\nclick OnSave\nclick onRec\ndown 1 s313\nclick OnSave\n");
		Assert.Equal (new [] { "keyboard: Recording 1", "keyboard: Recording 2" }, lines.Where (line => line.StartsWith ("keyboard")));
		Assert.Empty (Directory.GetFiles (Application.persistentDataPath));
	}

	[Fact]
	public void SavingOntoAnExistingNameAsksToReplaceOrRename () {
		// All three takes are named A: the second replaces the first and the third is renamed to
		// B, so A holds as_No 2 from s413 and B holds as_No 1 from s513.
		var lines = Run ("click onRec\ndown 1 s313\nclick OnSave\ntype A\nclick onRec\ndown 1 s413\nclick OnSave\ntype A\nclick OnReplace\n" +
			"click onRec\ndown 1 s513\nclick OnSave\ntype A\nclick OnRename\ntype B\n");
		Assert.Contains ("rename shown", lines);
		Assert.Contains ("rec hidden", lines);
		Assert.Equal ("100 1 0 | 2 0 0 0.0", Recording ("A"));
		Assert.Equal ("keyboard: Recording 4", lines.Last (line => line.StartsWith ("keyboard")));
		Assert.Equal ("100 1 0 | 1 0 0 0.0", Recording ("B"));
	}

	[Fact]
	public void PlayListShowsOneEntryARecording () {
		File.WriteAllText (Saved ("a"), "");
		File.WriteAllText (Saved ("b"), "");
		var lines = Run ("click onPlay\nclick onPlayClose\nclick onPlay\n");
		Assert.Contains ("go_PlayText: a", lines);
		Assert.Contains ("go_PlayText(Clone): b", lines);
		Assert.Contains ("playpanel hidden", lines);
		// Closing and reopening the list must not add entries: two files still give two children.
		Assert.Equal (2, game.go_Playobj.transform.children.Count);
	}

	[Fact]
	public void EmptyListsShowTheirMessageForThreeSeconds () {
		// The play message shows at 0 s and the delete message at 2.9 s; each lasts three seconds,
		// so the play message hides at 3.0 s, before the delete message does at 5.9 s.
		var lines = Run ("click onPlay\nwait 2.9\nclick OnDelete\nwait 3\n");
		var order = new [] { "playmsg shown", "delmsg shown", "playmsg hidden", "delmsg hidden" }.Select (line => lines.IndexOf (line)).ToList ();
		Assert.DoesNotContain (-1, order);
		Assert.Equal (order.OrderBy (i => i), order);
	}

	[Fact]
	public void PlayBackSoundsTheNotesAtTheirTimesThenReloads () {
		// The note was recorded 1.5 s in, so on playback it must sound between the 00:01 and 00:02
		// timer lines.
		var lines = Run (tune + "wait 3.1\n").SkipWhile (line => line != "stopbtn shown").ToList ();
		Assert.True (lines.IndexOf ("timer: 00:01") < lines.IndexOf (note) && lines.IndexOf (note) < lines.IndexOf ("timer: 00:02"));
		Assert.Equal (new [] { "ad: interstitial shown", "scene reloaded", "ad: init" }, lines.SkipWhile (line => line != "timer: 00:03").Skip (1).Take (3));
	}

	[Fact]
	public void StopEndsPlayBackAtOnce () {
		// Stop comes at 0.5 s, before the note's time of 1.5 s, so the note never sounds.
		var lines = Run (tune + "wait 0.5\nclick onStop\nwait 2\n").SkipWhile (line => line != "stopbtn shown").ToList ();
		Assert.Contains ("scene reloaded", lines);
		Assert.DoesNotContain (note, lines);
	}

	[Fact]
	public void DeleteRemovesTheChosenRecording () {
		File.WriteAllText (Saved ("a"), "");
		File.WriteAllText (Saved ("b"), "");
		var lines = Run ("click OnDelete\nclick Delete a\nclick DeleteYes\nclick OnDelete\n");
		Assert.Contains ("popup shown", lines);
		Assert.False (File.Exists (Saved ("a")));
		Assert.Equal ("go_DeleteText: b", lines.Last (line => line.StartsWith ("go_DeleteText")));
		Assert.Single (game.go_Deleteobj.transform.children);
	}

	[Fact]
	public void LoopPlaysIsSavedWithTheRecordingAndPlaysBackWithIt () {
		var lines = Run ("click LoopShow\nclick Loop7\nclick onRec\ndown 1 s313\nclick OnSave\ntype Jam\nclick onPlay\nclick Play Jam\n");
		Assert.Contains ("Loop_list shown", lines);
		Assert.Equal (6, PlayerPrefs.GetInt ("TL"));
		Assert.StartsWith ("6 1 0", Recording ("Jam"));
		// TbClips[6] is expected twice: once when Loop7 is picked and again when Jam plays back,
		// with a stop in between.
		var played = lines.Select ((line, i) => line == "TbSource plays TbClips[6]" ? i : -1).Where (i => i >= 0).ToList ();
		Assert.Equal (2, played.Count);
		Assert.Contains ("Loop_list hidden", lines.Skip (played [0]));
		Assert.Contains ("TbSource stops", lines.Skip (played [0]).Take (played [1] - played [0]));
	}

	[Fact]
	public void HelpHidesTheBannerAndComesBack () {
		var lines = Run ("click helpShow\nclick helpBack\n");
		// Skip(4) passes over the four startup ad lines.
		Assert.Equal (new [] { "rec hidden", "mainIm hidden", "helppanel shown", "ad: banner hidden", "rec shown", "mainIm shown", "helppanel hidden" }, lines.Skip (4).Take (7));
	}

	[Fact]
	public void MorePanelHidesTheBanner () {
		Assert.Equal (new [] { "panel shown", "rec hidden", "ad: banner hidden" }, Run ("click Ever\n").Skip (4).Take (3));
	}
}
