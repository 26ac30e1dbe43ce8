/*
 * Keeps the puzzle session in static fields that are shared across scenes. The category folder,
 * image and Tokens form both the save key and the resource path, and GameStatusPlay selects the
 * reward type and whether in-progress state is saved. Start finds or creates the PuzzleSaveData
 * for that key and loads the image that CreatePuzzle uses. Pieces report each placement through
 * CheckForComplete, which awards stars or cups through PlayerPrefs and shows the done screen.
 * SaveState copies piece transforms into the entry, and SaveToFile writes the whole GameSaveData
 * as JSON.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

public class GameManager : MonoBehaviour {


	// Singleton
	public static GameManager instance;

	/// <summary>
	/// While true, PuzzlePiece and MakeObjectDraggable ignore input and the timer stops.
	/// </summary>
	public static bool StopApp;



	// file name and path
	public static string baseFolderPath="PuzzleCategories";
	public static string currentFolderName="Animals";
	public static string currentImage="1";
	/// <summary>
	/// Holds folder-image-Tokens, for example Animals-1-0.
	/// </summary>
	public static string currentKey=string.Empty;

	// save data
	public static int  NImage;
	public static PuzzleSaveData currentPuzzleData;
	public static bool reset;
	public static string GameTime = string.Empty;
	private float playTime;

	#region inspector
	[HideInInspector]
	public Texture image;

	#endregion

	public static bool showback=false;
	public static int GameStatusPlay;
	[HideInInspector]
	public bool finished;

	public static int Tokens;

	// Grid size can also be increased
	public static int noOfRows=3;
							 
	/// <summary>
	/// An existing save entry must hold at least noOfRows*noOfColumns pieces, because pieces and
	/// entries share indices.
	/// </summary>
	public static int noOfColumns=5;
 

	/// <summary>
	/// a references to all puzzle pieces
	/// </summary>
	[HideInInspector]
	public PuzzlePiece[] allPieces;

	/// <summary>
	/// The currently selected piece
	/// </summary>
	[HideInInspector]
	public PuzzlePiece selectedPiece;

	[HideInInspector]
	public GameSaveData saveData;

	void Awake () {
		if (instance == null) {
			instance = this;

		}else {
			Destroy(gameObject);
		}

		instance = this;

		// The save file is loaded here so that Start can look up the current puzzle in it.
		LoadData();
		finished = false;

	}

	void Start() {
		if(CreatePuzzle.instance==null) {
			return;
		}
		// Example: folder Animals and image 1 load Resources/PuzzleCategories/Animals/1.
		currentKey=currentFolderName+"-"+currentImage+"-"+Tokens;
		currentPuzzleData=saveData.findPuzzle(currentKey);
		// A new entry starts with reset true, so the board is built fresh and scattered.
		if(currentPuzzleData==null) {
			currentPuzzleData=new PuzzleSaveData(currentKey);
			currentPuzzleData.addNewPieces(noOfRows*noOfColumns);
			saveData.puzzles.Add(currentPuzzleData);
		}
		image=Resources.Load<Texture>(baseFolderPath+"/"+currentFolderName+"/"+currentImage);
	}

	void Update() {
		if(StopApp || finished) {
			return;
		}
		playTime+=Time.deltaTime;
		// Shows whole minutes and seconds as mm:ss; 125.7 s becomes 02:05.
		GameTime=((int)playTime/60).ToString("00")+":"+((int)playTime%60).ToString("00");
	}



	/// <summary>
	/// Skips placed pieces and pieces hidden by ShowEdges. Each target is near x -1.5 (±0.1), with
	/// y between -0.7 and 0.6; it is mirrored to +x half the time and keeps its z. iTween moves the
	/// piece there in 0.5 s.
	/// </summary>
	internal void ScatterPieces() {

		for(int i=0;i<allPieces.Length;i++) {
			if(allPieces[i].isPlaced || !allPieces[i].gameObject.activeSelf) {
				continue;
			}
			Vector3 v=new Vector3(-1.5f+UnityEngine.Random.Range(-0.1f, 0.1f),UnityEngine.Random.Range(-0.7f,0.6f),allPieces[i].transform.position.z);

			if(UnityEngine.Random.value<0.5) {
				v.x=-v.x;
			}
			iTween.MoveTo(allPieces[i].gameObject,v,0.5f);
		}
	}

	/// <summary>
	/// Ini is false while a saved board is being restored. That skips SaveState, so transforms are
	/// not copied while the board is only partly rebuilt.
	/// </summary>
	internal void CheckForComplete(bool Ini) {
		bool done=true;
		for (int i = 0; i < allPieces.Length; i++) {
			if (allPieces[i].isPlaced == false) {
				done=false;
				break;
			}
		}

		if (done) {
					finished = true;
					StopApp=true;
					// The entry is removed before SaveState, so the finished layout is not written
					// to the file and the next visit creates a new entry.
					saveData.removePuzzle (currentKey);

		        	  // Modes 0 and 1 award a star under the plain key, and mode 2 awards a cup
		        	  // under a Cups- key. Any other value awards nothing.
		        	  switch (GameStatusPlay) {
			       
					  case 0:				
			            FindPrefs (currentFolderName+"-"+currentImage+"-"+Tokens,true);						
						break;

					case 1:
						FindPrefs (currentFolderName+"-"+currentImage+"-"+Tokens,true);
						break;

					case 2:
						FindPrefs ("Cups-"+currentFolderName+"-"+currentImage+"-"+Tokens,false);						
						break;
						}

						SaveState ();
						SaveToFile ();
						GamePlayGUI.instance.Invoke ("ShowDoneScreen",1f);
		}

		//Saved Also Wrong Pieces
		if(GameStatusPlay!=2) {
		// Outside mode 2 this runs on every placement, finished or not.
		PlayerPrefs.SetString ("Tiempo-"+currentFolderName+"-"+currentImage+"-"+Tokens,GameTime);
			if(Ini) {
				SaveState ();
			}

			SaveToFile ();

		}
	}

	public void saveStars(){
		
		PlayerPrefs.SetInt (currentFolderName+"-"+currentImage+"-"+Tokens, 1);		
		PlayerPrefs.SetString("Tiempo-"+currentFolderName+"-"+currentImage+"-"+Tokens,"00:00");
		
		saveData.stars +=1;
	}

	public void saveCups(){
		PlayerPrefs.SetInt ("Cups-"+currentFolderName+"-"+currentImage+"-"+Tokens, 1);
		saveData.cups +=1;
	

	}

	/// <summary>
	/// Rewards only while the PlayerPrefs key is still 0 (unset), so solving the same puzzle again
	/// adds nothing.
	/// </summary>
	public void FindPrefs(string namepref,bool saveStar){
		if (PlayerPrefs.GetInt (namepref,0)==0) {
			
			if(saveStar==true){
				saveStars();
			}
			else{
				saveCups();
			}
		}
	}

	/// <summary>
	/// Shows all pieces or just the edges
	/// </summary>
	/// <param name="showEdges">If set to <c>true</c>, only edges are shown</param>
	internal void ShowEdges(bool showEdges) {

		// Placed pieces are skipped. false reactivates every unplaced piece; true hides unplaced
		// non-edge pieces and leaves edge pieces unchanged.
		for (int i = 0; i < allPieces.Length; i++) {
			if (allPieces[i].isPlaced == true)	{
				continue;
			}

			if (showEdges == false) {
				allPieces[i].gameObject.SetActive(true);
			}
			else if (allPieces[i].isEdgePiece == false) {
				allPieces[i].gameObject.SetActive(false);
			}
		}
	}

	#region Save/Load

	/// <summary>
	/// Save entries and allPieces share indices, so currentPuzzleData.pieces must be at least as
	/// long as allPieces.
	/// </summary>
	public void SaveData() {
		for(int i=0;i<allPieces.Length;i++) {
			currentPuzzleData.pieces[i].x=allPieces[i].transform.position.x;
			currentPuzzleData.pieces[i].y=allPieces[i].transform.position.y;
			currentPuzzleData.pieces[i].z=allPieces[i].transform.position.z;

			currentPuzzleData.pieces[i].sx=allPieces[i].transform.localScale.x;
			currentPuzzleData.pieces[i].sy=allPieces[i].transform.localScale.y;
			currentPuzzleData.pieces[i].sz=allPieces[i].transform.localScale.z;

			currentPuzzleData.pieces[i].r=allPieces[i].rotateDegree;

			currentPuzzleData.pieces[i].isPlaced=allPieces[i].isPlaced;

		}

	}

	/// <summary>
	/// When finished, the entry is marked reset and cleared so that a reload starts fresh.
	/// Otherwise, outside mode 2, reset false lets CreatePuzzleBoard restore the layout, and
	/// cleared is copied from the stored entry. Mode 2 never stores an unfinished layout.
	/// </summary>
	public void SaveState() {
		if(finished) {
			currentPuzzleData.reset=true;
			if(!currentPuzzleData.cleared) {
				currentPuzzleData.cleared=true;
			}
			//save data
			if(GameStatusPlay!=2) {
				SaveData();
			}

			SaveToFile();
		}
		else {
			if(GameStatusPlay!=2) {
				currentPuzzleData.reset=false;
				PuzzleSaveData puzzleData=saveData.findPuzzle(currentKey);
				if(puzzleData==null) {
					currentPuzzleData.cleared=false;
				}
				else {
					currentPuzzleData.cleared=puzzleData.cleared;
				}
				instance.SaveData();
				SaveToFile();
			}
		}
	}

	/// <summary>
	/// Unity calls this on both pause and resume, so progress is written when the app goes to the
	/// background.
	/// </summary>
	void OnApplicationPause() {
		if(currentPuzzleData!=null) {
			SaveState();
		}
	}

	public void SaveToFile() {
		// Overwrites the file with every puzzle entry and the star and cup totals.
		string json=JsonUtility.ToJson(saveData);
		File.WriteAllText(Application.persistentDataPath + "/saveData.dat",json);
	}
	public void Deletedsave(string name){
		saveData.removePuzzle(name);
		SaveToFile ();
		SceneManager.LoadScene("MainMenu");
	}
	public void LoadData() {
		//load
		if(File.Exists(Application.persistentDataPath + "/saveData.dat")) {

			string json=File.ReadAllText(Application.persistentDataPath + "/saveData.dat");

			try {
				saveData=JsonUtility.FromJson<GameSaveData>(json);
			}
			catch (System.ArgumentException) {
				// JsonUtility throws ArgumentException on malformed text. Play then continues with
				// empty save data, which replaces the file at the next write.
				saveData=null;
			}
			if(saveData==null) {
				saveData=new GameSaveData();
			}
		}
		else {
			saveData=new GameSaveData();
			SaveToFile();
		}

	}


	#endregion
}
