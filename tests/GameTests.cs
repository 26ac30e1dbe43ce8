// What the game does, played through the example's scenes and commands, then the rules it rests on.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests {

	/// <summary>
	/// Each test instance gets its own new temporary folder. The constructor points JIGSAW_DATA at
	/// it, so saveData.dat and PlayerPrefs.json are read from here, and one test's saves don't
	/// carry into another.
	/// </summary>
	readonly string folder = Directory.CreateTempSubdirectory().FullName;

	/// <summary>
	/// The game settings are static and outlive a test, so each one is reset here: a 3×5 grid, mode
	/// 0, image "1", app running and no rotation. A test that needs another value sets it after
	/// this and before it loads GamePlay.
	/// </summary>
	public GameTests() {
		Environment.SetEnvironmentVariable("JIGSAW_DATA", folder);
		GameManager.noOfRows = 3;
		GameManager.noOfColumns = 5;
		GameManager.GameStatusPlay = 0;
		GameManager.currentImage = "1";
		GameManager.StopApp = false;
		CreatePuzzle.rotatePieces = false;
	}

	/// <summary>
	/// Sends Console output to a new buffer and runs each command through Program.Do in order. It
	/// returns the text printed meanwhile, where tests look for lines such as "sound: placed" or
	/// "scene MainMenu loaded".
	/// </summary>
	static string Do(params string[] commands) {
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		Array.ForEach(commands, Program.Do);
		return output.ToString();
	}

	static PuzzlePiece[] Pieces => GameManager.instance.allPieces;
	static PuzzlePiece Piece(string name) => GameObject.Find(name).GetComponent<PuzzlePiece>();
	/// <summary>
	/// Builds a drag that drops p at its home position shifted by dx along x. A drop 0.105 off
	/// stays unplaced, so the snap reach is shorter than that.
	/// </summary>
	static string Home(PuzzlePiece p, float dx = 0) => $"drag {p.gameObject.name} {p.finalPosition.x + dx} {p.finalPosition.y}";
	static string[] PlaceAll() => Pieces.Select(p => Home(p)).Append("wait 1").ToArray();
	/// <summary>
	/// Piece 00's home x is -1 + 1/columns, which is -0.8 for 5 columns. A piece therefore counts
	/// as scattered only once it is more than 1.3 from the centre in x.
	/// </summary>
	static bool Scattered(PuzzlePiece p) => Math.Abs(p.transform.position.x) > 1.3f;
	static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;
	/// <summary>
	/// Reads the save file straight from disk and returns the "Animals-1-0" entry, or null when no
	/// entry has that name.
	/// </summary>
	PuzzleSaveData Saved() => JsonUtility.FromJson<GameSaveData>(File.ReadAllText(folder + "/saveData.dat")).findPuzzle("Animals-1-0");

	/// <summary>
	/// Each '|' group is a row. Column c of row r is the mesh of "Piece {c}{r}", so the name puts
	/// the column first. A piece is an edge piece exactly when its mesh name doesn't start with
	/// 'C'.
	/// </summary>
	[Theory]
	[InlineData(3, 5, "TL T1 T2 T1 TR|L1 C1 C2 C1 R1|BL B2 B1 B2 BR")]
	[InlineData(4, 4, "TL T1 T2 TR|L1 C1 C2 R1|L2 C2 C1 R2|BL B2 B1 BR")]
	public void NewPuzzleCutsTheImageThenScatters(int rows, int columns, string meshes) {
		GameManager.noOfRows = rows;
		GameManager.noOfColumns = columns;
		Do("load GamePlay");
		string[][] grid = meshes.Split('|').Select(row => row.Split(' ')).ToArray();
		Assert.Equal(rows * columns, Pieces.Length);
		for (int r = 0; r < rows; r++) {
			for (int c = 0; c < columns; c++) {
				PuzzlePiece p = Piece($"Piece {c}{r}");
				Assert.Equal(grid[r][c], p.GetComponent<MeshFilter>().mesh.name);
				Assert.Equal(grid[r][c][0] != 'C', p.isEdgePiece);
				Assert.Equal((Vector2)p.transform.position, p.finalPosition);
			}
		}
		Material last = Piece($"Piece {columns - 1}{rows - 1}").GetComponent<Renderer>().material;
		// For 5 columns and 3 rows, the bottom-right piece has texture scale (0.20, 0.33) and
		// offset (0.80, 0.00). Its row index is the largest, yet its texture offset y is 0.
		Assert.Equal($"({1f / columns:F2}, {1f / rows:F2}) ({1 - 1f / columns:F2}, 0.00)", $"{last.mainTextureScale} {last.mainTextureOffset}");
		// Cells are 2/columns wide and 1.5/rows high, so Piece 00's home is x = -1 + 1/5 = -0.8
		// and y = 0.75 - 0.75/3 = 0.5.
		Assert.Equal(new Vector2(-1 + 1f / columns, 0.75f - 0.75f / rows), Piece("Piece 00").finalPosition);
		Assert.Equal("PuzzleCategories/Animals/1", GamePlayGUI.instance.boardImageRenderer.material.mainTexture.name);

		// Pieces start at home and are still inside the board 0.7 s in. By 1.7 s every piece has
		// left it, with some on each side.
		Do("wait 0.7");
		Assert.DoesNotContain(Pieces, Scattered);
		Do("wait 1");
		Assert.All(Pieces, p => Assert.True(Scattered(p)));
		Assert.Contains(Pieces, p => p.transform.position.x < 0);
		Assert.Contains(Pieces, p => p.transform.position.x > 0);
	}

	[Fact]
	public void DraggedPieceFollowsTheMouseAndSnapsOntoTheBorder() {
		// Piece 00 is still held, at z -1 and full scale. Piece 10 was dropped at x 1.8 but ends
		// at x 1 at half size, with half depth too.
		Do("load GamePlay", "wait 2", "drag Piece 00 0.1 -0.2", "drag Piece 10 1.8 0.3");
		PuzzlePiece held = Piece("Piece 00"), dropped = Piece("Piece 10");
		Assert.Equal("(0.10, -0.20, -1.00)", held.transform.position.ToString());
		Assert.Equal(new Vector3(held.width, held.height, 1), held.transform.localScale);
		Assert.Equal(1, dropped.transform.position.x);
		Assert.Equal(new Vector3(dropped.width * 0.5f, dropped.height * 0.5f, 0.5f), dropped.transform.localScale);
	}

	[Fact]
	public void PieceDroppedWithinReachPlacesAndIsSaved() {
		Do("load GamePlay", "wait 2");
		// Piece 00 is dropped 0.105 off its home and Piece 10 exactly on it. Only the second one
		// places.
		string output = Do(Home(Piece("Piece 00"), 0.105f), Home(Piece("Piece 10")));
		PuzzlePiece placed = Piece("Piece 10");
		Assert.False(Piece("Piece 00").isPlaced);
		Assert.True(placed.isPlaced);
		Assert.Equal(placed.finalPosition, (Vector2)placed.transform.position);
		Assert.False(placed.GetComponent<Collider>().enabled);
		Assert.False(placed.transform.Find("Shadow").gameObject.activeSelf);
		Assert.NotNull(GameObject.Find("StarsAnimation(Clone)"));
		Assert.Contains("sound: placed", output);
		// Piece 00 is saved first and Piece 10 second, so the second flag is the one set.
		Assert.Equal(new[] { false, true, false }, Saved().pieces.Take(3).Select(p => p.isPlaced));
	}

	[Fact]
	public void RotatedPiecePlacesOnlyWhenTurnedBackAndResumesTurned() {
		// Set before the load because the pieces get their turns when the scene is created.
		CreatePuzzle.rotatePieces = true;
		Do("load GamePlay", "wait 2");
		// rotateDegree counts quarter turns, from 0 to 3.
		Assert.All(Pieces, p => Assert.InRange(p.rotateDegree, 0, 3));
		PuzzlePiece turned = Pieces.First(p => p.rotateDegree != 0);
		// A turned piece dropped on its home does not place. Pausing then saves the turns that the
		// reload below restores.
		Do(Home(turned), "click GUI OnPauseClicked");
		Assert.False(turned.isPlaced);
		int[] turns = Pieces.Select(p => p.rotateDegree).ToArray();

		Do("load GamePlay", "wait 2");
		Assert.Equal(turns, Pieces.Select(p => p.rotateDegree));
		turned = Piece(turned.gameObject.name);
		int before = turned.rotateDegree;
		// A tap turns the piece after a delay. The value is unchanged at 0.2 s and one quarter
		// further by 0.4 s, wrapping from 3 to 0.
		Do($"tap {turned.gameObject.name}", "wait 0.2");
		Assert.Equal(before, turned.rotateDegree);
		Do("wait 0.2");
		Assert.Equal((before + 1) % 4, turned.rotateDegree);
		// Clicks rotate, waiting 0.5 s each time, until the turns reach a multiple of 4. From 2
		// that takes two clicks, 3 and then 0. The piece is already home, so the last turn places
		// it without another drag.
		for (int i = turned.rotateDegree; i % 4 != 0; i++) {
			Assert.False(turned.isPlaced);
			Do("click GUI RotateButtonClicked", "wait 0.5");
		}
		Assert.True(turned.isPlaced);
	}

	[Fact]
	public void CompletingAwardsOneStarOnceAndACupInMode2() {
		Do("load GamePlay", "wait 2");
		// Completing the puzzle stops play, shows the done screen with one star, and prints an ad
		// line. It also removes the save entry, sets the puzzle's PlayerPrefs key to 1 and stores
		// its time as "Tiempo-" plus the name in mm:ss.
		string output = Do(PlaceAll());
		Assert.True(GameManager.StopApp);
		Assert.True(GamePlayGUI.instance.doneScreen.activeSelf);
		Assert.Equal("1", Text("StarText"));
		Assert.Contains("ad:", output);
		Assert.Null(Saved());
		Assert.Equal(1, PlayerPrefs.GetInt("Animals-1-0", 0));
		Assert.Matches("\"Tiempo-Animals-1-0\": \"00:1[0-9]\"", File.ReadAllText(folder + "/PlayerPrefs.json"));

		Do("click GUI ReplayButtonClicked", "wait 2");
		Do(PlaceAll());
		// Two more completions follow: a replay in mode 0, then one in mode 2 switched on through
		// the set command. Afterwards stars and cups are both 1, so the puzzle's star counts once
		// and mode 2 adds the cup.
		Do("set GameManager.GameStatusPlay 2", "click GUI ReplayButtonClicked", "wait 2");
		Do(PlaceAll());
		Assert.Equal((1, 1), (GameManager.instance.saveData.stars, GameManager.instance.saveData.cups));
		Assert.Equal("1", Text("StarText"));
	}

	[Fact]
	public void PauseShowsThePauseScreenAndSavesEveryPiece() {
		string output = Do("load GamePlay", "wait 2", "drag Piece 00 0.1 -0.2", "click GUI OnPauseClicked");
		Assert.Contains("sound: button", output);
		Assert.True(GamePlayGUI.instance.pauseScreen.activeSelf);
		PieceSaveData saved = Saved().pieces[0];
		// The held piece is saved at its drag point with its held scale. That scale is (0.4, 0.5,
		// 1), which is 2/5 and 1.5/3, the cell size.
		Assert.Equal("(0.10, -0.20) (0.40, 0.50, 1.00)", $"{new Vector2(saved.x, saved.y)} {new Vector3(saved.sx, saved.sy, saved.sz)}");
		Do("click GUI ResumeButtonClicked");
		Assert.False(GamePlayGUI.instance.pauseScreen.activeSelf);
	}

	[Fact]
	public void LeavingTheAppSavesAndComingBackResumes() {
		// Program.Main reads commands from standard input until it runs out. The reload then
		// matches, so the state is saved on exit. Piece 10's drop at (-0.4, 0.5) is its home, one
		// cell right of Piece 00 at -0.8 + 0.4.
		Console.SetIn(new StringReader("wait 2\ndrag Piece 00 0.1 -0.2\ndrag Piece 10 -0.4 0.5"));
		Program.Main();
		var before = Pieces.Select(p => ((Vector2)p.transform.position, p.transform.localScale, p.isPlaced)).ToArray();
		Do("load GamePlay", "wait 2");
		Assert.Equal(before, Pieces.Select(p => ((Vector2)p.transform.position, p.transform.localScale, p.isPlaced)));
		Assert.True(Piece("Piece 10").isPlaced);
	}

	[Fact]
	public void ShowEdgesHidesTheUnplacedInnerPieces() {
		Do("load GamePlay", "wait 2", "click GUI ShowEdgesButtonClicked");
		Assert.Equal("Show All", Text("EdgeButtonText"));
		Assert.All(Pieces, p => Assert.Equal(p.isEdgePiece, p.gameObject.activeSelf));
		Do("click GUI ShowEdgesButtonClicked");
		Assert.Equal("Show Edges", Text("EdgeButtonText"));
		Assert.All(Pieces, p => Assert.True(p.gameObject.activeSelf));
	}

	[Fact]
	public void ShowImageTogglesTheBoardImage() {
		// No wait is needed, since the board image toggles before any scatter.
		Do("load GamePlay", "click GUI ShowImageButtonClicked");
		Assert.False(GamePlayGUI.instance.boardImageRenderer.gameObject.activeSelf);
		Assert.Equal("Show Image", Text("ShowImageButtonText"));
		Do("click GUI ShowImageButtonClicked");
		Assert.True(GamePlayGUI.instance.boardImageRenderer.gameObject.activeSelf);
		Assert.Equal("Hide Image", Text("ShowImageButtonText"));
	}

	[Fact]
	public void ScatterMovesOnlyTheUnplacedPieces() {
		Do("load GamePlay", "wait 2");
		// Piece 00 is left held and Piece 10 placed. Scatter then moves only the held piece.
		Do("drag Piece 00 0.1 -0.2", Home(Piece("Piece 10")), "click GUI ScatterButtonClicked", "wait 1");
		Assert.True(Scattered(Piece("Piece 00")));
		Assert.Equal(Piece("Piece 10").finalPosition, (Vector2)Piece("Piece 10").transform.position);
	}

	[Fact]
	public void ReplayFromPauseStartsAfresh() {
		Do("load GamePlay", "wait 2");
		// Replay from pause drops the placed piece and scatters everything. Dragging the same
		// piece home afterwards places it again.
		Do(Home(Piece("Piece 00")), "click GUI OnPauseClicked", "click GUI ReplayButtonClicked", "wait 2");
		Assert.All(Pieces, p => Assert.True(Scattered(p)));
		Do(Home(Piece("Piece 00")));
		Assert.True(Piece("Piece 00").isPlaced);
	}

	[Fact]
	public void NextPuzzleStartsTheNextImageThenTheFirstAgain() {
		Do("load GamePlay", "wait 2");
		Do(PlaceAll());
		Do("click GUI NextPuzzleButtonClicked", "wait 2");
		Assert.Equal("PuzzleCategories/Animals/2", GameManager.instance.image.name);
		Do(Home(Piece("Piece 00")));
		Assert.True(Piece("Piece 00").isPlaced);
		Do(PlaceAll());
		Do("click GUI NextPuzzleButtonClicked", "wait 2");
		Assert.Equal("1", GameManager.currentImage);
	}

	[Theory]
	[InlineData(0, "scene MainMenu loaded")]
	[InlineData(1, "scene IntroMenu loaded")]
	public void HomeGoesToTheMenuWithInputBack(int mode, string scene) {
		GameManager.GameStatusPlay = mode;
		Do("load GamePlay", "wait 2");
		Do(PlaceAll());
		Assert.Contains(scene, Do("click GUI HomeButtonClicked"));
		Assert.False(GameManager.StopApp);
	}

	[Fact]
	public void MainMenuTabsHighlightTheClickedOne() {
		Do("load MainMenu");
		HomeTabs tabs = GameObject.Find("HomeTabs").GetComponent<HomeTabs>();
		Color high = tabs.highlightImageColor, highText = tabs.highlightTextColor, normal = tabs.normalImageColor, normalText = tabs.normalTextColor;
		Assert.Equal((high, highText, normal), (tabs.categoryBtnImage.color, tabs.categoryBtnText.color, tabs.progressBtnImage.color));
		Do("click HomeTabs InProgressTabClicked");
		Assert.Equal((high, highText, normal, normalText), (tabs.progressBtnImage.color, tabs.progressBtnText.color, tabs.categoryBtnImage.color, tabs.categoryBtnText.color));
		Do("click HomeTabs OwnPuzzleTabClicked");
		Assert.Equal((high, highText, normal, normalText), (tabs.ownPuzzleBtnImage.color, tabs.ownPuzzleBtnText.color, tabs.progressBtnImage.color, tabs.progressBtnText.color));
	}

	[Fact]
	public void DeletingASavedPuzzleStartsItAfresh() {
		Do("load GamePlay", "wait 2", "drag Piece 00 0.1 -0.2", "click GUI OnPauseClicked");
		Assert.NotNull(Saved());
		// Deletedsave removes the named entry and loads MainMenu. The next GamePlay load then
		// scatters afresh instead of restoring the held piece.
		Assert.Contains("scene MainMenu loaded", Do("load MainMenu", "click GameManager Deletedsave Animals-1-0"));
		Assert.Null(Saved());
		Do("load GamePlay", "wait 2");
		Assert.True(Scattered(Piece("Piece 00")));
	}

	[Fact]
	public void SaveDataRoundTripsAndFindsByName() {
		GameSaveData data = new GameSaveData();
		data.puzzles.Add(new PuzzleSaveData("a"));
		data.puzzles.Add(new PuzzleSaveData("b"));
		data.puzzles[1].addNewPieces(3);
		data.puzzles[1].pieces[2].isPlaced = true;
		data.puzzles[1].pieces[2].x = 1.5f;
		// Round-trips the data through JSON so that the checks below see the data as it reads
		// back.
		data = JsonUtility.FromJson<GameSaveData>(JsonUtility.ToJson(data));
		PuzzleSaveData b = data.findPuzzle("b");
		// CorrectPlace counts the placed pieces, which is 1 here.
		Assert.Equal((3, 1, 1.5f), (b.pieces.Count, b.CorrectPlace(), b.pieces[2].x));
		// FindIndexOf gives the entry's index, and 0 for a name it doesn't hold.
		Assert.Equal((1, 0), (data.FindIndexOf("b"), data.FindIndexOf("unknown")));
		Assert.Null(data.findPuzzle("unknown"));
		data.removePuzzle("a");
		Assert.Equal(new[] { "b" }, data.puzzles.Select(p => p.name));
		data.ResetAll();
		Assert.Empty(data.puzzles);
	}

	[Fact]
	public void MissingOrUnreadableSaveFileGivesFreshData() {
		Do("load GamePlay");
		Assert.True(File.Exists(folder + "/saveData.dat"));
		// An unreadable save file leads to fresh data that holds only the puzzle being loaded,
		// with a new 15-piece board.
		File.WriteAllText(folder + "/saveData.dat", "{not json");
		Do("load GamePlay");
		Assert.Equal(new[] { "Animals-1-0" }, GameManager.instance.saveData.puzzles.Select(p => p.name));
		Assert.Equal(15, Pieces.Length);
	}
}
