// The host's part (what Unity and the scene files do): builds the GamePlay and MainMenu scenes in code, runs the
// frames and takes typed commands from standard input as the player's mouse and buttons (see README.md).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program {

	/// <summary>
	/// scene that Build last made; it changes when a frame builds the scene, not when load is
	/// typed.
	/// </summary>
	static string sceneName;

	/// <summary>
	/// Host calls Build when a queued scene load comes due, and the static constructor wires that
	/// up before Main's first load.
	/// </summary>
	static Program() {
		Host.loadScene = Build;
	}

	/// <summary>
	/// the opening load only queues GamePlay; the frame at the end of Do builds it, and each later
	/// input line is one command until end of input.
	/// </summary>
	public static void Main() {
		Do("load GamePlay");
		for (string line; (line = Console.ReadLine()) != null; ) {
			Do(line);
		}
		// a phone pauses the app when it leaves the screen
		GameObject.scene.ToList().ForEach(g => g.SendMessage("OnApplicationPause"));
	}

	/// <summary>
	/// a blank line does nothing, not even a frame; any other line ends with one frame, unless it
	/// throws, when the error is printed and that frame is skipped.
	/// </summary>
	public static void Do(string line) {
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) {
			return;
		}
		try {
			switch (w[0]) {
			case "wait":
				// "wait 1" with a step of 0.02 runs about 50 frames, plus the one after the
				// switch.
				for (float t = 0; t < float.Parse(w[1]); t += Time.deltaTime) {
					Host.Frame();
				}
				break;
			case "drag":
				// the words between "drag" and the last two form the name, so "drag Piece 3 0.5
				// -1" holds "Piece 3" at (0.5, -1, 0) for 30 frames.
				Press(GameObject.Find(string.Join(" ", w[1..^2])), new Vector3(float.Parse(w[^2]), float.Parse(w[^1]), 0), 30);
				break;
			case "tap":
				GameObject piece = GameObject.Find(string.Join(" ", w[1..]));
				// pressed at its own position for one frame, a tap picks up and drops the piece
				// without moving it.
				Press(piece, piece.transform.position, 1);
				break;
			case "click":
				// the object name must be one word, and at most one word goes along as a string
				// argument.
				GameObject.Find(w[1]).SendMessage(w[2], w.Length > 3 ? w[3] : null);
				break;
			case "set":
				// the text before the first dot is taken as a type name, so only types outside a
				// namespace work; the field must be public and static, and the word is converted
				// to its type, or Do prints the exception.
				FieldInfo field = typeof(Program).Assembly.GetType(w[1].Split('.')[0]).GetField(w[1].Split('.')[1]);
				field.SetValue(null, Convert.ChangeType(w[2], field.FieldType));
				break;
			case "load":
				SceneManager.LoadScene(w[1]);
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("unknown command: " + w[0]);
				break;
			}
			Host.Frame();
		}
		catch (Exception e) {
			Console.WriteLine(e.GetType().Name + ": " + e.Message);
		}
	}

	// mouse down on the piece, held for that many frames at the point, then up; a piece whose collider is off takes no mouse
	static void Press(GameObject piece, Vector3 point, int frames) {
		if (!piece.GetComponent<Collider>().enabled) {
			return;
		}
		// the mouse goes down at the piece itself, then the pointer moves to the target so each
		// held frame sees that point.
		Input.mousePosition = piece.transform.position;
		piece.SendMessage("OnMouseDown");
		Input.mousePosition = point;
		for (int i = 0; i < frames; i++) {
			piece.SendMessage("OnMouseOver");
			piece.SendMessage("OnMouseDrag");
			Host.Frame();
		}
		piece.SendMessage("OnMouseUp");
	}

	static void Show() {
		Console.WriteLine("scene " + sceneName);
		// each object prints by its first matching kind, piece, text, image or screen and board;
		// others print nothing.
		foreach (GameObject g in GameObject.scene) {
			PuzzlePiece piece = g.GetComponent<PuzzlePiece>();
			Text text = g.GetComponent<Text>();
			Image image = g.GetComponent<Image>();
			if (piece != null) {
				Console.WriteLine($"{g.name} at {g.transform.position} home {piece.finalPosition} scale {g.transform.localScale} turns {piece.rotateDegree} placed {piece.isPlaced} active {g.activeSelf}");
			}
			else if (text != null) {
				Console.WriteLine($"{g.name} \"{text.text}\" {text.color}");
			}
			else if (image != null) {
				Console.WriteLine($"{g.name} {image.color}");
			}
			else if (g.name.EndsWith("Screen") || g.name == "BoardImage") {
				Console.WriteLine(g.name + (g.activeSelf ? " shown " : " hidden ") + g.GetComponent<Renderer>()?.material.mainTexture?.name);
			}
		}
		if (GameManager.instance != null) {
			Console.WriteLine($"stars {GameManager.instance.saveData.stars} cups {GameManager.instance.saveData.cups}");
		}
	}

	/// <summary>
	/// a name other than the two known ones leaves an empty scene, though sceneName still takes it.
	/// </summary>
	static void Build(string name) {
		sceneName = name;
		Console.WriteLine("scene " + name + " loaded");
		if (name == "GamePlay") {
			GamePlay();
		}
		else if (name == "MainMenu") {
			MainMenu();
		}
	}

	static void GamePlay() {
		// the prefabs come first and leave the scene: they are no live objects
		GameObject stars = new GameObject("StarsAnimation");
		GameObject piece = new GameObject("PuzzlePiece");
		piece.AddComponent<MeshFilter>();
		piece.AddComponent<MeshRenderer>();
		piece.AddComponent<BoxCollider>();
		piece.AddComponent<AudioSource>().clip = new AudioClip { name = "pick" };
		MakeObjectDraggable draggable = piece.AddComponent<MakeObjectDraggable>();
		draggable.minX = -2;
		draggable.maxX = 2;
		PuzzlePiece puzzlePiece = piece.AddComponent<PuzzlePiece>();
		puzzlePiece.StarsAnimation = stars;
		// GetComponent<AudioSource> finds the first source added, the "pick" one, not this one.
		puzzlePiece.placedSound = piece.AddComponent<AudioSource>();
		puzzlePiece.placedSound.clip = new AudioClip { name = "placed" };
		GameObject shadow = new GameObject("Shadow");
		shadow.AddComponent<MeshFilter>();
		shadow.AddComponent<MeshRenderer>();
		shadow.transform.parent = piece.transform;
		// clearing the list takes the prefabs out without destroying them, so they stay usable for
		// cloning but get no Start or Update and Find can't reach them.
		GameObject.scene.Clear();

		// AddComponent runs Awake at once, so fields set after it, as throughout this method, are
		// in place by Start in the next frame but not during Awake.
		new GameObject("Main Camera").AddComponent<Camera>();
		new GameObject("GameManager").AddComponent<GameManager>().allPieces = new PuzzlePiece[0];
		GameObject audio = new GameObject("AudioManager");
		audio.AddComponent<AudioSource>();
		audio.AddComponent<AudioManager>().buttonClip = new AudioClip { name = "button" };
		new GameObject("AdManager").AddComponent<AdManager>();

		CreatePuzzle puzzle = new GameObject("Puzzle").AddComponent<CreatePuzzle>();
		puzzle.puzzlePiecePrefab = piece;
		foreach (FieldInfo mesh in typeof(CreatePuzzle).GetFields().Where(f => f.FieldType == typeof(Mesh))) {
			mesh.SetValue(puzzle, new Mesh { name = mesh.Name });
		}
		puzzle.leftTop = Point("LeftTop", -1, 0.75f);
		puzzle.rightBottom = Point("RightBottom", 1, -0.75f);
		puzzle.frame = Point("Frame", 0, 0);
		puzzle.actualPieceWidth = 1;
		puzzle.actualPieceHeight = 1;

		GamePlayGUI gui = new GameObject("GUI").AddComponent<GamePlayGUI>();
		gui.boardImageRenderer = new GameObject("BoardImage").AddComponent<MeshRenderer>();
		gui.edgeButtonText = Label("EdgeButtonText", "Show Edges");
		gui.showImageButtonText = Label("ShowImageButtonText", "Hide Image");
		gui.pauseScreen = new GameObject("PauseScreen");
		gui.doneScreen = new GameObject("DoneScreen");
		gui.starText = Label("StarText", "0");
	}

	static void MainMenu() {
		new GameObject("GameManager").AddComponent<GameManager>().allPieces = new PuzzlePiece[0];
		HomeTabs tabs = new GameObject("HomeTabs").AddComponent<HomeTabs>();
		tabs.normalImageColor = new Color(1, 1, 1);
		tabs.highlightImageColor = new Color(1, 0.6f, 0);
		tabs.normalTextColor = new Color(0.5f, 0.5f, 0.5f);
		tabs.highlightTextColor = new Color(1, 1, 1);
		tabs.categoryBtnImage = new GameObject("CategoryButton").AddComponent<Image>();
		tabs.categoryBtnText = Label("CategoryText", "Category");
		tabs.progressBtnImage = new GameObject("InProgressButton").AddComponent<Image>();
		tabs.progressBtnText = Label("InProgressText", "In Progress");
		tabs.ownPuzzleBtnImage = new GameObject("OwnPuzzleButton").AddComponent<Image>();
		tabs.ownPuzzleBtnText = Label("OwnPuzzleText", "Own Puzzle");
	}

	static Transform Point(string name, float x, float y) {
		Transform point = new GameObject(name).transform;
		point.position = new Vector3(x, y, 0);
		return point;
	}

	static Text Label(string name, string text) {
		Text label = new GameObject(name).AddComponent<Text>();
		label.text = text;
		label.color = new Color(1, 1, 1);
		return label;
	}
}
