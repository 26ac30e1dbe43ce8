/*
 * Handles the gameplay screen's buttons and overlays. Edge display, scattering, rotation and
 * saving go to GameManager, and navigation goes through scene loads. Every button that leaves or
 * restarts the scene first clears the static GameManager.StopApp, which would otherwise keep input
 * frozen in the next scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GamePlayGUI : MonoBehaviour {

	public static GamePlayGUI instance;


	public Renderer boardImageRenderer;
	public Text edgeButtonText;
	public Text showImageButtonText;


	public GameObject pauseScreen;
	public GameObject doneScreen;
	public Text starText;


	private bool showEdges;
	public GameObject Popup;



	void Awake(){
		instance = this;
	}

	void Start () {
		// Found by name; ShowDoneScreen calls AdManager on this object.
		Popup = GameObject.Find ("AdManager");

		doneScreen.SetActive(false);
		pauseScreen.SetActive(false);


		boardImageRenderer.material.mainTexture=GameManager.instance.image;

	}

	public void OnPauseClicked () {
		if (GameManager.StopApp == true) {
			return;
		}

		AudioManager.instance.ButtonSound();
		pauseScreen.SetActive(true);

		GameManager.instance.SaveState();
	}

	public void ShowEdgesButtonClicked () {
		if (GameManager.StopApp == true) {
			return;
		}

		// The label names what the next press will do.
		showEdges = !showEdges;
		if (showEdges == true) {
			edgeButtonText.text = "Show All";
		}
		else {
			edgeButtonText.text = "Show Edges";
		}

		GameManager.instance.ShowEdges(showEdges);
	}

	public void ScatterButtonClicked() {
		GameManager.instance.ScatterPieces();
	}

	public void ShowImageButtonClicked() {
		boardImageRenderer.gameObject.SetActive(!boardImageRenderer.gameObject.activeSelf);

		if (boardImageRenderer.gameObject.activeSelf == true) {
			showImageButtonText.text = "Hide Image";
		}
		else {
			showImageButtonText.text = "Show Image";
		}
	}

	public void HomeButtonClicked() {
		GameManager.StopApp = false;		
		AudioManager.instance.ButtonSound();
		// Mode 1 goes back to IntroMenu; every other mode goes to MainMenu.
		if(GameManager.GameStatusPlay!=1) {
			SceneManager.LoadScene("MainMenu");
		}
		else{
			SceneManager.LoadScene("IntroMenu");
		}
	}
	
	public void RotateButtonClicked() {
		if (GameManager.StopApp == true) {
			return;
		}

		AudioManager.instance.ButtonSound();
		// selectedPiece is set by PuzzlePiece.OnMouseDown. rotate has no effect unless piece
		// rotation is enabled.
		GameManager.instance.selectedPiece.rotate();		
	}
	
	public void ResumeButtonClicked() {
		GameManager.StopApp=false;		
		AudioManager.instance.ButtonSound();
		pauseScreen.SetActive(false);
	}



	public void NextPuzzleButtonClicked() {
		GameManager.StopApp = false;
		AudioManager.instance.ButtonSound();
		// int.Parse needs numeric image names. If the next number has no texture, it wraps to 1;
		// for example, 10 with only 9 images loads 1.
		GameManager.currentImage = (int.Parse(GameManager.currentImage) + 1).ToString();
		if (Resources.Load<Texture>(GameManager.baseFolderPath + "/" + GameManager.currentFolderName + "/" + GameManager.currentImage) == null) {
			GameManager.currentImage = "1";
		}
		SceneManager.LoadScene("GamePlay");
	}


	/// <summary>
	/// GameManager invokes this by name one second after completion. Mode 2 shows the cup total;
	/// other modes show the star total.
	/// </summary>
	public void ShowDoneScreen() {
		if(GameManager.GameStatusPlay==2) {
			starText.text=GameManager.instance.saveData.cups.ToString();

		}
		else {
			starText.text=GameManager.instance.saveData.stars.ToString();
		}
		doneScreen.SetActive(true);
		Popup.GetComponent<AdManager>().ShowAdmobAd();
	}

	public void ReplayButtonClicked() {
		GameManager.StopApp = false;
		AudioManager.instance.ButtonSound();
		// reset makes CreatePuzzleBoard skip restoring and scatter a new layout.
		GameManager.currentPuzzleData.reset=true;
		GameManager.instance.SaveToFile();
		SceneManager.LoadScene("GamePlay");
	}
}
