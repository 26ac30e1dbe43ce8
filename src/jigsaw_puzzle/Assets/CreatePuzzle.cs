/*
 * Builds the puzzle board when the scene starts. It divides the area between the leftTop and
 * rightBottom markers into GameManager's grid of rows and columns and spawns one piece per cell
 * from the prefab. Each piece is registered in GameManager.instance.allPieces at index
 * row*columns+column, the same index its entry has in the PuzzleSaveData. Each piece gets a mesh
 * chosen by its grid position, a texture scale and offset that show only its cell of the image,
 * and a solved position. If the data is not marked reset, the saved layout is restored; otherwise
 * GameManager scatters the new pieces shortly after.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class CreatePuzzle : MonoBehaviour {

	/// <summary>
	/// Set in Awake. GameManager.Start checks it to tell whether the current scene has a board.
	/// </summary>
	public static CreatePuzzle instance = null;

	public GameObject puzzlePiecePrefab;
	/// <summary>
	/// Static, so the value carries across scene loads. PuzzlePiece.rotate does nothing while it is
	/// false.
	/// </summary>
	public static bool rotatePieces=false;

	public Mesh TL;
	public Mesh T1;
	public Mesh T2;
	public Mesh TR;
	public Mesh L1;
	public Mesh L2;
	public Mesh C1;
	public Mesh C2;
	public Mesh BL;
	public Mesh B1;
	public Mesh B2;
	public Mesh BR;
	public Mesh R1;
	public Mesh R2;


	// left top
	public Transform leftTop;

	// right bottom
	public Transform rightBottom;

	/// <summary>
	/// World size a piece covers per unit of scale. Dividing a cell size by these turns it into a
	/// scale factor.
	/// </summary>
	public float actualPieceHeight;
	public float actualPieceWidth;

	public string sortingLayerName="PuzzlePieces";
	// private
	private Texture image;
	private float pieceWidth;
	private float pieceHeight;
	private Vector2 firstPiecePosition;

	public Transform frame;

	/// <summary>
	/// Each piece is moved a further count*0.01 along -z, so every piece ends up at its own depth.
	/// </summary>
	private float skinWidth=0.01f;

	private int noOfRows=2;
	private int noOfColumns=2;


	void Awake() {
		instance = this;

	}

	// Use this for initialization
	void Start () {
		
		// Relies on GameManager.Start having already set image and currentPuzzleData.
		CreatePuzzleBoard(GameManager.instance.image,GameManager.currentPuzzleData);
	}


	internal void CreatePuzzleBoard (Texture _image,PuzzleSaveData data) {
		GameManager.instance.finished=false;
		// reset true means build a fresh board; false means restore the saved layout.
		bool restoreSaved=!data.reset;
		noOfRows=GameManager.noOfRows;
		noOfColumns=GameManager.noOfColumns;
		GameManager.instance.allPieces=new PuzzlePiece[noOfRows*noOfColumns];
		image=_image;

		float height=leftTop.position.y-rightBottom.position.y;
		float width=rightBottom.position.x-leftTop.position.x;

		// Example: a board 4 units wide and 3 high with 3 rows and 5 columns gives cells 0.8 wide
		// and 1 high.
		pieceHeight=height/noOfRows;
		pieceWidth=width/noOfColumns;

		// Center of the top-left cell, half a cell in from the leftTop marker, at z -1.
		firstPiecePosition = leftTop.position + new Vector3(pieceWidth*0.5f,-pieceHeight*0.5f,-1f);


		// From here on pieceWidth and pieceHeight are scale factors, not world sizes. CreatePiece
		// multiplies them back by actualPieceWidth and actualPieceHeight to get positions.
		pieceHeight/=actualPieceHeight;
		pieceWidth/=actualPieceWidth;




		// for all rows and columns
		int count=0;
		// Row-major order makes count equal rowNo*noOfColumns+columnNo. This matches the index
		// CreatePiece reads from data.pieces.
		for (int  y=0;y< noOfRows; y++) {
			for (int x=0; x<noOfColumns; x++) {
				CreatePiece(y,x,count,data);
				count++;
			}
		}

		// Placing waits until every piece exists, because Place calls CheckForComplete, which
		// reads every slot of allPieces.
		if(restoreSaved) {
			for(int i=0;i< data.pieces.Count;i++) {
				if(data.pieces[i].isPlaced) {
					GameManager.instance.allPieces[i].Place(false);
				}
			}
		}

		if(!restoreSaved) {
			// Calls ScatterPieces on GameManager 0.8 s later, and only for a fresh board.
			GameManager.instance.Invoke("ScatterPieces",0.8f);
		}
	}
	private void CreatePiece(int rowNo, int columnNo, int count,PuzzleSaveData pData) {
		// Solved position is the cell center plus a 0.005 z step per piece. For example, count 7
		// gives z -0.965.
		Vector3 savePosition=(Vector3)firstPiecePosition + new Vector3(columnNo*pieceWidth*actualPieceWidth,-rowNo*pieceHeight*actualPieceHeight,-1f + count*0.005f);
		Vector3 startPosition=savePosition;

		//Check For Save
		PieceSaveData pieceData=pData.reset ? null : pData.pieces[rowNo*GameManager.noOfColumns+columnNo];


		// pieceData is null for a fresh board, so the piece starts on its solved cell until it is
		// scattered.
		if(pieceData != null) {
			startPosition=new Vector3(pieceData.x,pieceData.y,pieceData.z);
		}

		GameObject goPiece=Instantiate(puzzlePiecePrefab,startPosition,Quaternion.identity);
		goPiece.transform.localScale= new Vector3(pieceWidth,pieceHeight,1f);
		goPiece.transform.localEulerAngles=new Vector3(0,180,0);
		goPiece.name = "Piece " + columnNo.ToString() + rowNo.ToString() ;


		// find correct mesh
		Mesh mesh=GetMesh(rowNo,columnNo);
		goPiece.GetComponent<MeshFilter>().mesh = mesh;


		// set sorting order
		goPiece.GetComponent<MeshRenderer>().sortingOrder=count;
		goPiece.GetComponent<MeshRenderer>().material.mainTexture=image;
		goPiece.GetComponent<MeshRenderer>().sortingLayerName=sortingLayerName;


		goPiece.transform.Find("Shadow").GetComponent<MeshFilter>().mesh=mesh;
		goPiece.transform.Find("Shadow").GetComponent<MeshRenderer>().sortingLayerName=sortingLayerName;
		goPiece.transform.Find("Shadow").GetComponent<MeshRenderer>().sortingOrder=count;


		goPiece.transform.position-=(count)*skinWidth*Vector3.forward;

		// Pieces start at half size. PuzzlePiece.OnMouseDown restores full size, and OnMouseUp
		// halves it again when the piece is dropped off the board.
		goPiece.transform.localScale=goPiece.transform.localScale*0.5f;
		goPiece.GetComponent<PuzzlePiece>().center=frame;

		goPiece.GetComponent<PuzzlePiece>().leftTop=leftTop;
		goPiece.GetComponent<PuzzlePiece>().rightBottom=rightBottom;

		goPiece.GetComponent<PuzzlePiece>().width=pieceWidth;
		goPiece.GetComponent<PuzzlePiece>().height=pieceHeight;

		// finalPosition is a Vector2, so only x and y are kept; CheckForPlacement compares
		// positions in 2D.
		goPiece.GetComponent<PuzzlePiece>().finalPosition=savePosition;

		GameManager.instance.allPieces[count]=goPiece.GetComponent<PuzzlePiece>();

		goPiece.transform.parent=transform;

		// A saved scale replaces the half size set above.
		if(pieceData != null) {
			goPiece.transform.localScale= new Vector3(pieceData.sx,pieceData.sy,pieceData.sz);
		}


		// A saved r replays the stored quarter turns, and a new piece gets 0 to 3 random ones.
		// Each turn goes through rotateImmediate, so rotateDegree stays in step with the
		// transform.
		if(rotatePieces) {
			int rotCount=0;
			if(pieceData !=null) {
				rotCount=pieceData.r;
			}
			else {
				rotCount=UnityEngine.Random.Range(0,4);
			}
			for(int i=0;i< rotCount;i++) {
				GameManager.instance.allPieces[count].rotateImmediate();

			}
		}

		// edge piece?
		if (rowNo==0||rowNo == noOfRows-1 || columnNo==0|| columnNo == noOfColumns-1 ) {
			// Pieces on the outer ring stay visible when GameManager.ShowEdges hides the rest.
			goPiece.GetComponent<PuzzlePiece>().isEdgePiece=true;
		}

		// Apply texture offset ( instead of creating separate material for each piece)
		Vector2 scale = new Vector2(1f / noOfColumns, 1f /noOfRows);
		float xOffset = columnNo * (1f/noOfColumns);
		// Rows count down from the top but texture v grows upward, so the row is flipped. Example:
		// with 3 rows and 5 columns, row 0 column 2 gets scale (0.2, 0.333) and offset (0.4,
		// 0.667).
		float yOffset = ((noOfRows-rowNo-1) * (1f/noOfRows));
		Vector2 offset = new Vector2(xOffset, yOffset);

		goPiece.GetComponent<Renderer>().material.SetTextureScale("_MainTex", scale);
		goPiece.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);


	}

	/// <summary>
	/// Checks corners first, then the border rows and columns, then the interior. Along each
	/// border, and in a checkerboard inside, the mesh alternates with row and column parity.
	/// </summary>
	private Mesh GetMesh(int rowNo,int columnNo) {
		if(rowNo==0 && columnNo==0) {
			return TL;
		}
		if(rowNo==noOfRows-1 && columnNo==0) {
			return BL;
		}
		if(rowNo==noOfRows-1 && columnNo==noOfColumns-1) {
			return BR;
		}
		if(rowNo==0 && columnNo==noOfColumns-1) {
			return TR;
		}
		if(rowNo==0) {
			if(columnNo % 2==0) {
				return T2;
			}
			return T1;
		}
		if(rowNo==noOfRows-1 ) {
			if(columnNo % 2==0) {
				return B1;
			}
			return B2;
		}
		if(columnNo==0) {
			if(rowNo % 2==0) {
				return L2;
			}
			return L1;
		}
		if(columnNo==noOfColumns-1) {
			if(rowNo % 2==0) {
				return R2;
			}
			return R1;
		}

		if(rowNo%2==0) {
			if(columnNo % 2==0)  {
				return C1;
			}
			else {
				return C2;
			}
		}
		if(rowNo%2==1) {
			if(columnNo % 2==0)  {
				return C2;
			}
			else {
				return C1;
			}
		}

		return TL;
	}


}
