/*
 * Turns touches into notes for a string instrument. Touches left of world x 9.5 pick a fret for
 * each string in number. Taps or vertical swipes right of it play a string at its held fret
 * through PlayNote, which sets the clip and moves the string images. While recording, each
 * touch-played note is queued in Record with its offset from onRec; Save writes the queue to a
 * binary file named through the on-screen keyboard. Play reads a file back and starts one delayed
 * coroutine per note, while FixedUpdate counts seconds until the stored length passes and the
 * scene reloads. The other public methods are UI handlers for panels, file lists, deletion and the
 * background loop, and DELPlay is the shared gate that touch-played notes need.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public class playtest : MonoBehaviour {
	/// <summary>
	/// Serializable so each entry's clip array can be filled in the Inspector; PlayNote reads
	/// Oct[as_No].ac_AudioClip[ac_No], so each array needs a clip for every fret index 0 to 12 that
	/// number can hold.
	/// </summary>
	[System.Serializable]
	public class Octave{	public AudioClip[] ac_AudioClip;	}
	public Octave[] Oct = new Octave[7];

	/// <summary>
	/// One recorded note: as_No picks the AudioSource and clip set, ac_No the fret clip, and time
	/// is seconds since T. y is never assigned in this class, so it stays 0 but still takes four
	/// bytes per note in a saved file.
	/// </summary>
	public class Ok{ public int as_No; public int ac_No; public float y; public float time;}
	/// <summary>
	/// Non-generic queue: holds Ok objects while recording, which Save and OnReplace dequeue with a
	/// cast, and okStruct values after Play loads a file.
	/// </summary>
	public Queue Record = new Queue ();

	/// <summary>
	/// Value copy of a note read by Play; each PlayNote(okStruct) coroutine gets its own copy of
	/// the fields it waits on and plays.
	/// </summary>
	struct okStruct{public int as_No; public int ac_No;  public float y; public float time;}

	public GameObject[] go_String;
	/// <summary>
	/// One AudioSource per string index; a new note on a string reassigns and restarts that source,
	/// so a string sounds one note at a time.
	/// </summary>
	public AudioSource[] as_Audio;

	public GameObject recbtn, savebtn, playbtn, stopbtn, popup, rename,rec,panel;

	/// <summary>
	/// Set by onRec and cleared by Save and OnReplace; while true, FixedUpdate counts seconds and
	/// every touch-played note is enqueued.
	/// </summary>
	public bool isRecording;
	/// <summary>
	/// Set by Play: makes PlayNote(okStruct) wait for each note's time, and makes FixedUpdate end
	/// playback once displayTime passes time.
	/// </summary>
	public bool playingMode;
	/// <summary>
	/// Touch-played notes and fret changes while sliding need this true; menus, the save keyboard
	/// and playback clear it, and the matching close handlers set it again.
	/// </summary>
	public bool DELPlay = true;

	/// <summary>
	/// T is realtimeSinceStartup at onRec, so a note's time is seconds from the start of the take;
	/// recTime accumulates frame time until a full second has passed.
	/// </summary>
	public float T,recTime;
	public int no;
	/// <summary>
	/// Whole seconds shown on the timer; Save stores it as the take's length.
	/// </summary>
	public int displayTime;
	public int noteCount;
	/// <summary>
	/// O is the number index of the string last chosen from a collider name; time is the length in
	/// seconds that Play reads from a file.
	/// </summary>
	public int O,time;
	/// <summary>
	/// Fret per string, indexed 0 to 5; 0 means open, and 1 to 12 come from collider names.
	/// </summary>
	public int[] number;
	/// <summary>
	/// Persisted under RecNo and used to build the default file name.
	/// </summary>
	public int recNo;
	public Text timer;
	/// <summary>
	/// Index into TbClips of the chosen loop; written at the start of a saved file when the loop
	/// source is playing.
	/// </summary>
	public int TL;

	public float timerR, pos;

	public string fileName;

	Vector3 touchPos = Vector3.zero;
	Vector3 lastTouchPos, stringsize;



	/// <summary>
	/// Per-fret offsets indexed by ac_No, which PlayNote applies to the string images, so both need
	/// entries 0 to 12.
	/// </summary>
	public float[] leftImage, rightImage;
	public GameObject[] stabImage, AnimImage;

	public TouchScreenKeyboard keyboard;
	public string 
	deltext,RecordNO;

	public GameObject	go_DeleteScroll, go_PlayScroll, go_DeleteText, go_PlayText, go_Delete, go_Play, go_DeleteClose, go_PlayClose, go_Deleteobj, go_Playobj;
	public Button
	delbtn,showplay,every,Showloop,creditbtn, helpbtn, RSTR;

	/// <summary>
	/// LoopClose reactivates the first 30 TbStop entries, so that array needs at least 30.
	/// </summary>
	public GameObject[] TbStop, TbLock;
	public AudioClip[] TbClips;
	public AudioSource TbSource;

	public GameObject GameScene, Credit, show, rstr, delmsg,playmsg,deletepanel;
	public GameObject Loop_show, Loop_close, Loop_list;
	public GameObject  hideIm,mainIm;
	public GameObject help;
	public GameObject helppanel;

	/// <summary>
	/// Finger of the touch last handled in Update; indexes touchpoint when a touch in the fret area
	/// ends.
	/// </summary>
	public int fingrID;

	public GameObject[] touchpoint;

	/// <summary>
	/// as_No of the last note played by PlayNote(Ok); its images are reset when finger 0 lifts.
	/// </summary>
	int lastString;
	/// <summary>
	/// Shows the bottom banner, restores recNo so default names continue the count (0 on first run,
	/// the GetInt default), and preloads an interstitial for later ShowInterstitialAd calls.
	/// </summary>
	void Start ()
	{
		GoogleMobileAd.Init ();
		baner = GoogleMobileAd.CreateAdBanner (TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER);
		baner.Show ();

		recNo = PlayerPrefs.GetInt ("RecNo");
		GoogleMobileAd.LoadInterstitialAd ();
	}
	/// <summary>
	/// Plays a touch note at once: all work comes before the single yield, so it finishes inside
	/// StartCoroutine. Example: as_No 2, ac_No 5 plays Oct[2].ac_AudioClip[5] on as_Audio[2], trims
	/// stabImage[2] on the right by rightImage[5], shifts AnimImage[2] by leftImage[5] and shows
	/// stabImage[2].
	/// </summary>
	IEnumerator PlayNote(Ok s){

		as_Audio [s.as_No].clip = Oct[s.as_No].ac_AudioClip [s.ac_No];
		as_Audio [s.as_No].Play ();
		Debug.Log ("s.ac_no = " + s.ac_No);

		stabImage [s.as_No].GetComponent <RectTransform> ().offsetMax = new Vector2 (-rightImage [s.ac_No], 0);
		AnimImage [s.as_No].GetComponent <RectTransform> ().offsetMin = new Vector2 (leftImage [s.ac_No], 0);
		AnimImage [s.as_No].GetComponent <Animator> ().SetTrigger ("Animate");
		// Frets 0 to 2 hide the stab image; any higher fret shows it.
		if (s.ac_No == 0 || s.ac_No == 1 || s.ac_No == 2) {
			stabImage [s.as_No].SetActive (false);
		} else {
			stabImage [s.as_No].SetActive (true);
		}
		Debug.Log (stabImage [s.as_No].activeInHierarchy);
		lastString = s.as_No;
		Debug.Log (s.as_No);
		yield return null;
	}
	/// <summary>
	/// Playback version: with playingMode set it first waits s.time seconds from the moment Play
	/// started it. Because Play starts every note in one loop, notes at 0.5 and 1.8 sound 1.3 s
	/// apart. It does not update lastString.
	/// </summary>
	IEnumerator PlayNote(okStruct s){

		if (playingMode) {
			yield return new WaitForSeconds (s.time);
		}
		as_Audio [s.as_No].clip = Oct[s.as_No].ac_AudioClip [s.ac_No];
		as_Audio [s.as_No].Play ();
		Debug.Log (s.ac_No);

		stabImage [s.as_No].GetComponent <RectTransform> ().offsetMax = new Vector2 (-rightImage [s.ac_No], 0);
		AnimImage [s.as_No].GetComponent <RectTransform> ().offsetMin = new Vector2 (leftImage [s.ac_No], 0);
		AnimImage [s.as_No].GetComponent <Animator> ().SetTrigger ("Animate");
		if (s.ac_No == 0 || s.ac_No == 1 || s.ac_No == 2) {
			stabImage [s.as_No].SetActive (false);
		} else {
			stabImage [s.as_No].SetActive (true);
		}

		yield return null;
	}


	/// <summary>
	/// Opens the touch gate and loads the note's clip into its AudioSource without playing it or
	/// changing the images.
	/// </summary>
	IEnumerator NoAnim(Ok s){
		DELPlay = true;
		as_Audio [s.as_No].clip = Oct[s.as_No].ac_AudioClip [s.ac_No];
		yield return null;
	}
	/// <summary>
	/// Inside FixedUpdate, Time.deltaTime returns the fixed timestep. Each time recTime passes 1,
	/// displayTime gains one and recTime restarts from 0, discarding the excess.
	/// </summary>
	void FixedUpdate(){

		if (isRecording) {
			recTime += Time.deltaTime;
			if (recTime > 1) {
				displayTime ++;
				// Minutes and seconds, two digits each; displayTime 75 shows 01:15.
				timer.text = (displayTime/60).ToString("00")+":"+(displayTime%60).ToString("00");
				recTime = 0;
			}
		} else if (playingMode) {
			if (displayTime <= time) {
				recTime += Time.deltaTime;
				if (recTime > 1) {
					displayTime ++;
					timer.text = (displayTime/60).ToString("00")+":"+(displayTime%60).ToString("00");
					recTime = 0;
				}
			}
			else {
				// Playback is over: after the interstitial, reloading the scene rebuilds every
				// object, which drops this component with its running coroutines and all state.
				GoogleMobileAd.ShowInterstitialAd ();
				Application.LoadLevel (Application.loadedLevel);
			}
		}

	}
	/// <summary>
	/// Handles each touch separately. World x below 9.5 is the fret area and above it the strum
	/// area; a touch at exactly 9.5 is in neither, but the finger 0 check at the end still applies.
	/// </summary>
	void Update ()
	{

		// Escape, which is also the Android back button, quits the app.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit ();
		} 

		if (Input.touchCount > 0) {

			foreach (Touch touch in Input.touches) {

				touchPos = Camera.main.ScreenToWorldPoint (touch.position);

				// Where this touch was last frame, in world space, so the y difference below is
				// movement since the previous frame.
				lastTouchPos = touch.position - touch.deltaPosition;
				lastTouchPos = Camera.main.ScreenToWorldPoint (lastTouchPos);
				fingrID = touch.fingerId;
				if (touchPos.x < 9.5f) {
					if (touch.phase == TouchPhase.Began) {
						// Casts upward from the touch point; with default 2D query settings a
						// collider containing the point is hit first.
						RaycastHit2D hit = Physics2D.Raycast (touchPos, Vector2.up);

						if (hit.collider != null) {

							// Collider names encode string and fret: character 1 is the string
							// digit 1 to 6, mapped to O = 6 − digit, and characters 2 and 3 are
							// the fret 01 to 12. A name like s305 gives O = 3 and number[3] = 5.
							// An unmatched digit leaves O at its old value, and a name shorter
							// than four characters makes Substring throw.
							switch (hit.collider.name.Substring (1, 1)) {

							case "1":			
								O = 5;
								break;
							case "2":
								O = 4;
								break;
							case "3":
								O = 3;
								break;
							case "4":
								O = 2;
								break;
							case "5":
								O = 1;
								break;
							case "6":
								O = 0;
								break;
							}
							switch (hit.collider.name.Substring (2, 2)) {
							case "01":
								number [O] = 1;
								break;
							case "02":
								number [O] = 2;
								break;
							case "03":
								number [O] = 3;
								break;
							case "04":
								number [O] = 4;
								break;
							case "05":
								number [O] = 5;
								break;
							case "06":
								number [O] = 6;
								break;					
							case "07":
								number [O] = 7;
								break;
							case "08":
								number [O] = 8;
								break;
							case "09":
								number [O] = 9;
								break;
							case "10":
								number [O] = 10;
								break;
							case "11":
								number [O] = 11;
								break;
							case "12":
								number [O] = 12;
								break;
							}
						}
					}


					// Sliding onto another fret collider updates the selection the same way, but
					// only while DELPlay is true, unlike a new touch.
					if (touch.phase == TouchPhase.Moved) {
						RaycastHit2D hit = Physics2D.Raycast (touchPos, Vector2.up);

						if (hit.collider != null && DELPlay) {


							switch (hit.collider.name.Substring (1, 1)) {

							case "1":			
								O = 5;
								break;
							case "2":
								O = 4;
								break;
							case "3":
								O = 3;
								break;
							case "4":
								O = 2;
								break;
							case "5":
								O = 1;
								break;
							case "6":
								O = 0;
								break;
							}
							switch (hit.collider.name.Substring (2, 2)) {
							case "01":
								number [O] = 1;
								break;
							case "02":
								number [O] = 2;
								break;
							case "03":
								number [O] = 3;
								break;
							case "04":
								number [O] = 4;
								break;
							case "05":
								number [O] = 5;
								break;
							case "06":
								number [O] = 6;
								break;					
							case "07":
								number [O] = 7;
								break;
							case "08":
								number [O] = 8;
								break;
							case "09":
								number [O] = 9;
								break;
							case "10":
								number [O] = 10;
								break;
							case "11":
								number [O] = 11;
								break;
							case "12":
								number [O] = 12;
								break;
							}
						}
					}
					// A vertical move of more than 0.32 world units in one frame over a string
					// collider plucks that string open (ac_No 0). Digits 3 to 6 map to as_No 3 to
					// 0, and strings 1 and 2 do nothing here; y from 1.0 to 1.4 gives 0.4, which
					// plays.
					if (Mathf.Abs (touchPos.y - lastTouchPos.y)>0.32f && touch.phase == TouchPhase.Moved) {
						RaycastHit2D hit = Physics2D.Raycast (touchPos, Vector2.up);
						if (hit.collider != null && DELPlay) {
							Ok s = new Ok();
							switch(hit.collider.name.Substring(1,1)){
							case "3":
								s.as_No = 3;
								s.ac_No = 0;
								// While recording, the note is queued with its offset from T;
								// otherwise its time is 0 and it is not kept.
								if (isRecording) {
									s.time = Time.realtimeSinceStartup - T;
									Record.Enqueue(s);
								}
								else {
									s.time = 0;
								}
								StartCoroutine (PlayNote(s));
								break;
							case "4":
								s.as_No = 2;
								s.ac_No = 0;
								if (isRecording) {
									s.time = Time.realtimeSinceStartup - T;
									Record.Enqueue(s);
								}
								else {
									s.time = 0;
								}
								StartCoroutine (PlayNote(s));
								break;
							case "5":
								s.as_No = 1;
								s.ac_No = 0;
								if (isRecording) {
									s.time = Time.realtimeSinceStartup - T;
									Record.Enqueue(s);
								}
								else {
									s.time = 0;
								}
								StartCoroutine (PlayNote(s));
								break;
							case "6":
								s.as_No = 0;
								s.ac_No = 0;
								if (isRecording) {
									s.time = Time.realtimeSinceStartup - T;
									Record.Enqueue(s);
								}
								else {
									s.time = 0;
								}
								StartCoroutine (PlayNote(s));
								break;
							}
						}
					}
					// Lifting a finger in the fret area clears the fret of string O, the string
					// last set by any touch, and hides this finger's marker; touchpoint needs an
					// entry for every finger ID that can occur.
					if (touch.phase == TouchPhase.Ended) 
					{
						number [O] = 0;
						touchpoint [fingrID].SetActive (false);
					}
				}

				if (touchPos.x > 9.5f) {
					if (touch.phase == TouchPhase.Began) {
						RaycastHit2D hit = Physics2D.Raycast (touchPos, Vector2.up);

						if (hit.collider != null) {
							// Strum colliders s313 to s613 map to as_No 3 to 0, the same mapping
							// as O, so a string plays with the fret held on it.
							if (hit.collider.name == "s313" && DELPlay) {
								Ok s = new Ok();
								s.as_No = 3;
								// onBgn runs before the fret is read: if string O has no fret,
								// every fret is cleared and this string plays open.
								onBgn ();
								s.ac_No = number [s.as_No] ;
								if (isRecording) {
									s.time = Time.realtimeSinceStartup - T;
									Record.Enqueue(s);
								}
								else {
									s.time = 0;
								}
								StartCoroutine (PlayNote(s));
							}
							else if (hit.collider.name == "s413" && DELPlay) {
								Ok s = new Ok();
								s.as_No = 2;
								onBgn ();
								s.ac_No = number [s.as_No] ;
								if (isRecording) {
									s.time = Time.realtimeSinceStartup - T;
									Record.Enqueue(s);
								}
								else {
									s.time = 0;
								}
								StartCoroutine (PlayNote(s));	
							}
							else if (hit.collider.name == "s513" && DELPlay) {
								Ok s = new Ok();
								s.as_No = 1;
								onBgn ();
								s.ac_No = number [s.as_No] ;
								if (isRecording) {
									s.time = Time.realtimeSinceStartup - T;
									Record.Enqueue(s);
								}
								else {
									s.time = 0;
								}
								StartCoroutine (PlayNote(s));
							}
							else if (hit.collider.name == "s613" && DELPlay) {
								Ok s = new Ok();
								s.as_No = 0;
								onBgn ();
								s.ac_No = number [s.as_No] ;
								if (isRecording) {
									s.time = Time.realtimeSinceStartup - T;
									Record.Enqueue(s);
								}
								else {
									s.time = 0;
								}
								StartCoroutine (PlayNote(s));
							}
						}
					}
					// A vertical move of more than 0.32 units in one frame over a strum collider
					// plays it with the same rules as a tap, once per frame that passes the
					// threshold.
					if (touch.phase == TouchPhase.Moved && Mathf.Abs (touchPos.y - lastTouchPos.y) > 0.32f) {
						RaycastHit2D hit = Physics2D.Raycast (touchPos, Vector2.up);

						if (hit.collider != null) {
							Ok s = new Ok();

							if (hit.collider.name == "s313" && DELPlay) {
								s.as_No = 3;
								onBgn ();
								s.ac_No = number [s.as_No] ;
								if (isRecording) {
									s.time = Time.realtimeSinceStartup - T;
									Record.Enqueue(s);
								}
								else {
									s.time = 0;
								}
								StartCoroutine (PlayNote(s));
							}
							else if (hit.collider.name == "s413" && DELPlay) {
								s.as_No = 2;
								onBgn ();
								s.ac_No = number [s.as_No] ;
								if (isRecording) {
									s.time = Time.realtimeSinceStartup - T;
									Record.Enqueue(s);
								}
								else {
									s.time = 0;
								}
								StartCoroutine (PlayNote(s));	
							}
							else if (hit.collider.name == "s513" && DELPlay) {
								s.as_No = 1;
								onBgn ();
								s.ac_No = number [s.as_No] ;
								if (isRecording) {
									s.time = Time.realtimeSinceStartup - T;
									Record.Enqueue(s);
								}
								else {
									s.time = 0;
								}
								StartCoroutine (PlayNote(s));
							}
							else if (hit.collider.name == "s613" && DELPlay) {
								s.as_No = 0;
								onBgn ();
								s.ac_No = number [s.as_No] ;
								if (isRecording) {
									s.time = Time.realtimeSinceStartup - T;
									Record.Enqueue(s);
								}
								else {
									s.time = 0;
								}
								StartCoroutine (PlayNote(s));
							}
						}
					}

				}
				// Checked for every touch: when finger 0 lifts, the last played string's stab
				// image is hidden and its animation image returns to a left offset of -8.5; other
				// fingers leave the images as they are.
				if (touch.phase == TouchPhase.Ended) {
					Debug.Log ("fingrid = " + touch.fingerId);
					if (touch.fingerId == 0) {
						Debug.Log ("gotit " + lastString);
						stabImage [lastString].SetActive (false);
						AnimImage [lastString].GetComponent <RectTransform> ().offsetMin = new Vector2 (-8.5f, 0);

					}
				}
			}
		}
	}

	/// <summary>
	/// Stops playback by reloading the scene, which discards the queued notes, coroutines and
	/// timer.
	/// </summary>
	public void onStop(){
		Application.LoadLevel (Application.loadedLevel);
		stopbtn.SetActive (false);
		playbtn.SetActive (true);
	}
	/// <summary>
	/// Starts a take: T becomes the zero point for note times, Record drops any earlier take, and
	/// the menus that could interrupt it stay disabled until Save or OnReplace restores them.
	/// </summary>
	public void onRec(){


		GoogleMobileAd.LoadInterstitialAd ();

		T = Time.realtimeSinceStartup;
		isRecording = true;	
		DELPlay = true;
		Record.Clear ();

		show.SetActive (true);
		displayTime = 0;
		recTime = 0;
		timer.text = "00:00";
		recbtn.SetActive (false);
		help.SetActive (false);
		savebtn.SetActive (true);
		delbtn.interactable = false;
		showplay.interactable = false;
		every.interactable = false;
		Showloop.interactable = false;

	}

	/// <summary>
	/// Save runs as a coroutine because it waits across frames for the on-screen keyboard.
	/// </summary>
	public void OnSave(){
		StartCoroutine (Save ());
	}
	/// <summary>
	/// Ends the take, asks for a file name and writes Record to disk. Both keyboard exits, a clash
	/// with an existing name and a cancel, skip the button restore at the end.
	/// </summary>
	IEnumerator Save(){

		isRecording = false;
		playingMode = false;
		DELPlay = true;
		show.SetActive (false);
		noteCount = Record.Count;
		// The counter is raised and saved before a name is chosen. A cancel gives it back, but a
		// name clash keeps it, so OnRename raises it again.
		recNo ++;
		PlayerPrefs.SetInt ("RecNo", recNo);
		PlayerPrefs.Save ();
		fileName = "Recording "+recNo;
		// RecordNO keeps the default name, which onPlay, onPlayClose and Play read back into
		// fileName.
		PlayerPrefs.SetString ("RecordNO", fileName);
		PlayerPrefs.Save ();
		// An empty take writes no file but still restores the buttons below.
		if (noteCount > 0) {
			// Cleared so touches made while typing cannot play notes.
			DELPlay = false;
			keyboard = TouchScreenKeyboard.Open(fileName, TouchScreenKeyboardType.Default);
			// Polls the keyboard once per frame until it is done or canceled.
			while (true) {
				if (keyboard.done) {
					fileName = keyboard.text;
					// A file with that name under persistentDataPath opens the rename/replace
					// popup and stops here, leaving Record and noteCount for OnReplace.
					if (File.Exists (Application.persistentDataPath +"/"+ fileName + ".txt")){
						
						RePlPop ();

						yield break;
					}
					break;
				}
				if (keyboard.wasCanceled) {
					recNo --;
					PlayerPrefs.SetInt ("RecNo", recNo);
					PlayerPrefs.Save ();

					yield break;
				}
				yield return 0;
			}
			// Layout written little-endian by BinaryWriter: int32 loop index (TL if the loop is
			// playing, else 100 for none), int32 note count, int32 length in seconds, then per
			// note int32 as_No, int32 ac_No, float y, float time. Two notes with no loop take 12 +
			// 2 × 16 = 44 bytes, and Play reads them in the same order.
			UnifiedIO.File.CreateEmpty (fileName + ".txt");

				Stream myStream = UnifiedIO.File.GetWriteStream (fileName + ".txt");
				using (BinaryWriter binW = new BinaryWriter (myStream)) {
			if (TbSource.isPlaying) {
				binW.Write(TL);					
			}
			else {
				binW.Write(100);
			}
						binW.Write (noteCount);
						binW.Write (displayTime);
						// Dequeues exactly noteCount notes, which empties Record.
						for (int i = 0; i < noteCount; i++) {
							Ok s = (Ok)Record.Dequeue ();
				
							binW.Write (s.as_No);
							binW.Write (s.ac_No);
							binW.Write(s.y);
							binW.Write (s.time);
						}
					}
				}
	
		savebtn.SetActive (false);
		recbtn.SetActive (true);
		help.SetActive (true);
		delbtn.interactable = true;
		showplay.interactable = true;
		every.interactable = true;
		Showloop.interactable = true;
		DELPlay = true;
		StopLoop ();
		GoogleMobileAd.ShowInterstitialAd ();
		}

	/// <summary>
	/// Swaps the recording panel for the popup that offers rename or replace.
	/// </summary>
	public void RePlPop(){
		rename.SetActive (true);
		rec.SetActive (false);
	}

	/// <summary>
	/// Runs Save again, which takes another counter number and reopens the keyboard with the new
	/// default name.
	/// </summary>
	public void OnRename(){
		StartCoroutine (Save ());
		rename.SetActive (false);
		rec.SetActive (true);
	}

	/// <summary>
	/// Overwrites the file named in fileName with the take still held in Record, using Save's
	/// layout, then restores the buttons that Save's clash exit left disabled.
	/// </summary>
	public void OnReplace(){
		isRecording = false;
		DELPlay = true;
		playingMode = false;
		show.SetActive (false);
		UnifiedIO.File.Delete (fileName + ".txt");
		UnifiedIO.File.CreateEmpty (fileName + ".txt");
		Stream myStream = UnifiedIO.File.GetWriteStream (fileName + ".txt");
		using (BinaryWriter binW = new BinaryWriter (myStream)) {
			if (TbSource.isPlaying) {
				binW.Write(TL);					
			}
			else {
				binW.Write(100);
			}
			binW.Write (noteCount);
			binW.Write (displayTime);
			for (int i = 0; i < noteCount; i++) {

				Ok s = (Ok)Record.Dequeue ();
				binW.Write (s.as_No);
				binW.Write (s.ac_No);
				binW.Write (s.y);
				binW.Write (s.time);

			}
		}
	

		savebtn.SetActive (false);
		help.SetActive (true);
		recbtn.SetActive (true);
		delbtn.interactable = true;
		showplay.interactable = true;
		rename.SetActive (false);
		mainIm.SetActive (true);	
		Showloop.interactable = true;
		rec.SetActive (true);
		DELPlay = true;
		every.interactable = true;
		GoogleMobileAd.ShowInterstitialAd ();
	}

	/// <summary>
	/// Lists saved files as tappable rows for Play. With no files it shows a message that closes
	/// itself after 3 seconds.
	/// </summary>
	public void onPlay(){
		string[] files = UnifiedIO.Directory.EnumerateFiles ("");
		if(files.Length ==0)
		{
			PlayMsg ();
			return;
		}

		DELPlay = false;
		Showloop.interactable = false;
		delbtn.interactable = false;
		go_PlayScroll.transform.parent.gameObject.SetActive (true);
		// GetComponentsInChildren returns the container's own transform first; everything from
		// index 2 on is destroyed, so only the first two remain before the list is rebuilt.
		Transform[] trans = go_Playobj.GetComponentsInChildren <Transform> ();

		if (trans.Length>2) {
			for (int i = 2; i < trans.Length; i++) {		
				Destroy (trans [i].gameObject);
			}
		}else {
			go_PlayText.SetActive (false);
		}

		if (files.Length > 0) {
			go_PlayScroll.transform.parent.gameObject.SetActive (true);
			go_PlayText.SetActive (true);

			// The first name reuses the template text and each further name gets a clone under
			// go_Playobj. The last four characters are cut, so Recording 3.txt shows as Recording
			// 3.
			go_PlayText.GetComponent<Text>().text = files [0].Substring (0, files [0].Length - 4);
			for (int i = 1; i < files.Length; i++) {
				GameObject temp = Instantiate (go_PlayText, go_PlayText.transform.position, Quaternion.identity);
				temp.GetComponent<Text>().text = files [i].Substring (0, files [i].Length - 4);
				temp.transform.SetParent (go_Playobj.transform);
				temp.transform.localScale = Vector3.one;
			}
		}else {
			go_PlayText.SetActive (false);
		}

		go_PlayClose.SetActive (true);
		playbtn.SetActive (false);
		recbtn.SetActive (false);
		help.SetActive (false);
		fileName = PlayerPrefs.GetString ("RecordNO");
		every.interactable = false;

	}
	/// <summary>
	/// Shown when there are no files: locks the menu and stops the loop, then Invoke calls
	/// onPlayClose after 3 seconds to undo it.
	/// </summary>
	void PlayMsg(){
		playmsg.SetActive (true);
		Showloop.interactable = false;
		helpbtn.interactable = false;
		delbtn.interactable = false;
		go_PlayClose.SetActive (true);
		playbtn.SetActive (false);
		recbtn.SetActive (false);	
		every.interactable = false;
		go_PlayScroll.transform.parent.gameObject.SetActive (false);
		StopLoop ();
		Invoke ("onPlayClose",3f);

	}
	/// <summary>
	/// Restores the main menu after the play list or the empty message and reopens the touch gate.
	/// </summary>
	public void onPlayClose(){
		mainIm.SetActive (true);
		playbtn.SetActive (true);
		delbtn.interactable = true;
		DELPlay = true;
		go_PlayScroll.transform.parent.gameObject.SetActive (false);
		go_PlayClose.SetActive (false);
		recbtn.SetActive (true);
		help.SetActive (true);
		helpbtn.interactable = true;
		every.interactable = true;
		playmsg.SetActive (false);
		Showloop.interactable = true;
		fileName = PlayerPrefs.GetString ("RecordNO");
	}

	/// <summary>
	/// Loads the chosen take and schedules every note at once. The delays live in PlayNote, which
	/// waits only because playingMode is set before the loop starts the coroutines.
	/// </summary>
	public void Play(Text entry){
		if (number [O] == 0) {
			stabImage [O].SetActive (true);

		}
		fileName = PlayerPrefs.GetString ("RecordNO");
		DELPlay = false;
		playingMode = true;
		go_PlayScroll.transform.parent.gameObject.SetActive (false);
		StopLoop ();
		Stream myStream = UnifiedIO.File.GetReadStream (entry.text + ".txt");
		using (BinaryReader binR = new BinaryReader (myStream)) {

			int num = binR.ReadInt32 ();

			// 100 marks a take saved without a loop; any other value must be a valid TbClips
			// index.
			if (num != 100) {
				TbSource.clip = TbClips [num];
				TbSource.Play ();
			}

			noteCount = binR.ReadInt32 ();
			// Length in seconds; FixedUpdate ends playback once displayTime passes it.
			time = binR.ReadInt32();

			Record.Clear ();
			for (int i = 0; i < noteCount; i++) {
				okStruct s;
				s.as_No = binR.ReadInt32 ();
				s.ac_No = binR.ReadInt32 ();
				s.y = binR.ReadSingle ();
				s.time = binR.ReadSingle ();
				Record.Enqueue (s);
				StartCoroutine (PlayNote (s));
			}
		}
		show.SetActive (true);
		stopbtn.SetActive (true);
		go_PlayClose.SetActive (false);
		displayTime = 0;
		recTime = 0;
		timer.text = "00:00";
	}

	/// <summary>
	/// Same listing as onPlay, into the delete list; DELPlay is cleared first, even when there are
	/// no files.
	/// </summary>
	public void OnDelete(){
		DELPlay = false;
		string[] files = UnifiedIO.Directory.EnumerateFiles ("");
		if(files.Length ==0)
		{
			DeleteMsg ();
			return;
		}
		showplay.interactable = false; 
		every.interactable = false;
		Showloop.interactable = false;
		helpbtn.interactable = false;
		go_DeleteScroll.transform.parent.gameObject.SetActive (true);
		Transform[] trans = go_Deleteobj.GetComponentsInChildren <Transform> ();
		Debug.Log(trans.Length);
		if (trans.Length > 2) {
			for (int i = 2; i < trans.Length; i++) {
				Debug.Log(trans[i].name);
				Destroy (trans [i].gameObject);
			}
		}
		else {
			go_DeleteText.SetActive (false);
		}
		if (files.Length > 0) {
			go_DeleteScroll.transform.parent.gameObject.SetActive (true);
			go_DeleteText.SetActive (true);
			go_DeleteText.GetComponent<Text>().text = files [0].Substring (0, files [0].Length - 4);
			for (int i = 1; i < files.Length; i++) {
				GameObject temp = Instantiate (go_DeleteText, go_DeleteText.transform.position, Quaternion.identity);
				temp.GetComponent<Text>().text = files [i].Substring (0, files [i].Length - 4);
				temp.transform.SetParent (go_Deleteobj.transform);
				temp.transform.localScale = Vector3.one;
			}
		}else {
			go_DeleteText.SetActive (false);
		}

		go_DeleteClose.SetActive (true);
		go_Delete.SetActive (false);
		recbtn.SetActive (false);
	}

	/// <summary>
	/// Shown when there are no files to delete; OnDeleteClose runs after 3 seconds and reopens the
	/// menu and touch gate.
	/// </summary>
	private void DeleteMsg(){
		delmsg.SetActive (true);
		showplay.interactable = false; 
		Showloop.interactable = false;
		every.interactable = false;
		helpbtn.interactable = false;
		go_DeleteClose.SetActive (true);
		go_Delete.SetActive (false);
		recbtn.SetActive (false);
		go_DeleteScroll.transform.parent.gameObject.SetActive (false);
		StopLoop ();
		Invoke ("OnDeleteClose", 3f);
		
	}

	public void OnDeleteClose(){
		popup.SetActive (false);
		mainIm.SetActive (true);
		showplay.interactable = true;
		DELPlay = true;
		go_DeleteClose.SetActive (false);
		go_Delete.SetActive (true);
		go_DeleteScroll.transform.parent.gameObject.SetActive (false);
		recbtn.SetActive (true);
		every.interactable = true;
		helpbtn.interactable = true;
		Showloop.interactable = true;
		delmsg.SetActive (false);
		GoogleMobileAd.ShowInterstitialAd ();
	}

	/// <summary>
	/// Remembers the chosen name in deltext and asks for confirmation; nothing is removed until
	/// DeleteYes.
	/// </summary>
	public void Delete(Text entry){

		Debug.Log (entry.text);
		DELPlay = true;
		deltext = entry.text;
		go_DeleteClose.SetActive (true);
		go_Delete.SetActive (false);
		go_DeleteScroll.transform.parent.gameObject.SetActive (false);
		popup.SetActive (true);
		recbtn.SetActive (false);
		showplay.interactable = false; 
		every.interactable = false;
		helpbtn.interactable = false;
	}

	/// <summary>
	/// Deletes deltext plus .txt and returns to the main menu; the hidden list is rebuilt the next
	/// time OnDelete runs.
	/// </summary>
	public void DeleteYes(){

		UnifiedIO.File.Delete (deltext + ".txt");
		go_DeleteClose.SetActive (false);
		go_Delete.SetActive (true);
		go_DeleteScroll.transform.parent.gameObject.SetActive (false);
		popup.SetActive (false);
		recbtn.SetActive (true);
		mainIm.SetActive (true);
		showplay.interactable = true;
		Showloop.interactable = true;
		every.interactable = true;
		helpbtn.interactable = true;
		DELPlay = true;
	}
	/// <summary>
	/// Opens the panel over the recording view and hides the banner.
	/// </summary>
	public void Ever(){
		panel.SetActive (true);
		rec.SetActive (false);
		baner.Hide ();
	}
	/// <summary>
	/// Opens the loop list, locks the other menus and clears the touch gate while it is shown.
	/// </summary>
	public void LoopShow(){
		Loop_close.SetActive (true);
		Loop_show.SetActive (false);
		showplay.interactable = false;
		Loop_list.SetActive (true);
		delbtn.interactable = false;
		every.interactable = false;
		helpbtn.interactable = false;
		recbtn.SetActive (false);
		DELPlay = false;
	}

	/// <summary>
	/// Closes the loop list, re-enables the menus and sets all 30 stop markers active again.
	/// </summary>
	public void LoopClose(){
		Loop_close.SetActive (false);
		Loop_show.SetActive (true);
		showplay.interactable = true;
		delbtn.interactable = true;
		every.interactable = true;
		helpbtn.interactable = true;
		recbtn.SetActive (true);
		DELPlay = true;
		Loop_list.SetActive (false);
		for (int i = 0; i < 30; i++) {
			TbStop [i].SetActive (true);
		}
	}
	public void PlayLoop ()
	{
		TbSource.clip = TbClips [TL];
		TbSource.Play ();
	}
	/// <summary>
	/// Reassigns TbClips[TL] before stopping, so the source keeps the selected loop. Called before
	/// playback, after saving and by the message screens.
	/// </summary>
	public void StopLoop(){
		TbSource.clip = TbClips [TL];
		TbSource.Stop ();
	}
	/// <summary>
	/// Each LoopN handler selects TbClips[N − 1]: it stores the index under TL in PlayerPrefs, sets
	/// TL, starts the clip and closes the list, so Loop5 selects index 4.
	/// </summary>
	public void Loop1 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 0);
		PlayerPrefs.Save ();
		TL = 0;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop2 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 1);
		PlayerPrefs.Save ();
	
		TL = 1;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop3 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 2);
		PlayerPrefs.Save ();
	
		TL = 2;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop4 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 3);
		PlayerPrefs.Save ();
	
		TL = 3;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop5 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 4);
		PlayerPrefs.Save ();
	
		TL = 4;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop6 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 5);
		PlayerPrefs.Save ();
	
		TL = 5;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop7 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 6);
		PlayerPrefs.Save ();
	
		TL = 6;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop8 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 7);
		PlayerPrefs.Save ();
	
		TL = 7;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop9 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 8);
		PlayerPrefs.Save ();
	
		TL = 8;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop10 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 9);
		PlayerPrefs.Save ();
	
		TL = 9;
		PlayLoop ();
	
		LoopClose ();
	}
	public void Loop11 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 10);
		PlayerPrefs.Save ();
	
		TL = 10;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop12 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 11);
		PlayerPrefs.Save ();
	
		TL = 11;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop13 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 12);
		PlayerPrefs.Save ();
	
		TL = 12;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop14 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 13);
		PlayerPrefs.Save ();
	
		TL = 13;
		PlayLoop ();

		LoopClose ();
	}
	public void Loop15 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 14);
		PlayerPrefs.Save ();
	
		TL = 14;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop16 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 15);
		PlayerPrefs.Save ();
	
		TL = 15;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop17 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 16);
		PlayerPrefs.Save ();
	
		TL = 16;
		PlayLoop ();

		LoopClose ();
	}
	public void Loop18 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 17);
		PlayerPrefs.Save ();
	
		TL = 17;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop19 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 18);
		PlayerPrefs.Save ();
	
		TL = 18;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop20 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 19);
		PlayerPrefs.Save ();
	
		TL = 19;
		PlayLoop ();

		LoopClose ();
	}
	public void Loop21 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 20);
		PlayerPrefs.Save ();
	
		TL = 20;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop22 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 21);
		PlayerPrefs.Save ();
	
		TL = 21;
		PlayLoop ();

		LoopClose ();
	}
	public void Loop23 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 22);
		PlayerPrefs.Save ();
	
		TL = 22;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop24 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 23);
		PlayerPrefs.Save ();
	
		TL = 23;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop25 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 24);
		PlayerPrefs.Save ();
	
		TL = 24;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop26 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 25);
		PlayerPrefs.Save ();
	
		TL = 25;
		PlayLoop ();

		LoopClose ();
	}
	public void Loop27 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 26);
		PlayerPrefs.Save ();
	
		TL = 26;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop28 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 27);
		PlayerPrefs.Save ();
	
		TL = 27;
		PlayLoop ();
		LoopClose ();
	}
	public void Loop29 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 28);
		PlayerPrefs.Save ();
	
		TL = 28;
		PlayLoop ();
		LoopClose ();
	}
	/// <summary>
	/// Last handler, index 29, so TbClips needs at least 30 clips for every handler to work.
	/// </summary>
	public void Loop30 ()
	{
		DELPlay = true;
		PlayerPrefs.SetInt ("TL", 29);
		PlayerPrefs.Save ();
	
		TL = 29;
		PlayLoop ();
		LoopClose ();
	}

	/// <summary>
	/// If string O has no fret, all six frets are cleared; otherwise they stay as they are.
	/// </summary>
	public void onBgn(){
		if (number [O] <= 0) {
			number [1] = 0;
			number [2] = 0;
			number [3] = 0;
			number [4] = 0;
			number [5] = 0;
			number [0] = 0;
		}

	}
	/// <summary>
	/// Banner created in Start and hidden by Ever and helpShow.
	/// </summary>
	public GoogleMobileAdBanner baner;
	/// <summary>
	/// Swaps the main view for the help panel and hides the banner.
	/// </summary>
	public void helpShow(){
		rec.SetActive (false);
		mainIm.SetActive (false);
		helppanel.SetActive (true);
		baner.Hide ();
	}

	/// <summary>
	/// Leaves help and brings back the recording view and main image.
	/// </summary>
	public void helpBack(){
		rec.SetActive (true);
		mainIm.SetActive (true);
		helppanel.SetActive (false);
	}
}
