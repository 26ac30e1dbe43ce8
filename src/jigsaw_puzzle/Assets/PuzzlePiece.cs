/*
 * Handles one piece after it is built. Pressing selects it and brings it to full size, and
 * releasing it off the board moves it back to the nearest border at half size. A short tap rotates
 * it a quarter turn. Every release and every finished rotation checks whether the piece is on its
 * solved position. Placing snaps it there, disables its collider, hides its shadow and asks
 * GameManager to check for completion. rotateDegree counts quarter turns, so a piece can lock in
 * only when it is unrotated.
 */
using UnityEngine;

public class PuzzlePiece : MonoBehaviour {
	

	private float rotationDuration = 0.4f;
	private float pickTime = 0.2f;

	public AudioSource placedSound;

	/// <summary>
	/// Solved center in world x and y, set by CreatePuzzle.
	/// </summary>
	internal Vector2 finalPosition;
	internal bool isPlaced = false;
	internal bool isEdgePiece = false;

	
	private float timePicked = 0f;

	private bool picking = false;

	private float rotationTime;
	private bool rotating;
	private float targetRot;
	private float originalRot;

	public GameObject StarsAnimation;

	// store the rotation in  multiples of 90 ie 0,1,2,3
	[HideInInspector]
	public int rotateDegree;

	[HideInInspector]
	public Transform center;

	// puzzle board corners
	[HideInInspector]
	public Transform leftTop;
	[HideInInspector]
	public Transform rightBottom;


	[HideInInspector]
	public float width;

	[HideInInspector]
	public float height;


	void Update() {
		if (GameManager.StopApp == true) {
			return;
		}


		#region rotate if rotation set. default : 0.4 sec

		// Eases from originalRot to originalRot+90 over 0.4 s; at 0.2 s it is 45 degrees along.
		// The last frame increments rotateDegree and checks placement again.
		if(rotating) {
			rotationTime+=Time.deltaTime;
			float perc=rotationTime/rotationDuration;
			if(perc>1) {
				perc=1;
			}
			float newRotation=Mathf.Lerp(originalRot,targetRot,perc);
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, newRotation);

			if(perc==1) {
				rotating=false;
				rotateDegree = (rotateDegree+1)%4;
				CheckForPlacement(true);
			}
		}
		#endregion
	}

	public void rotate() {
		if (GameManager.StopApp == true) {
			return;
		}

		// Ignored unless rotation is enabled, no turn is running and the piece is not placed.
		if(CreatePuzzle.rotatePieces==true && rotating == false && isPlaced == false) {
			rotating=true;
			targetRot=transform.localEulerAngles.z+90;
			originalRot=transform.localEulerAngles.z;
			rotationTime=0;
		}
	}

	public void rotateImmediate() {
		if (GameManager.StopApp == true) {
			return;
		}
		
		// Instant quarter turn about the local z axis, used when saved or random rotations are
		// rebuilt.
		transform.Rotate(new Vector3(0,0,90));
		rotateDegree = (rotateDegree+1)%4;
	}


	/// <summary>
	/// Determines whether this piece goes beyond or before the board borders. Else returns zero
	/// </summary>
	/// <returns>The sides.</returns>
	private int[] getSides() {

		// Index 0 is x: 1 right of rightBottom, -1 left of leftTop. Index 1 is y: 1 above leftTop,
		// -1 below rightBottom. Either is 0 when inside the board.
		int[] sides = new int[2];

		// x coordinate
		if (transform.position.x > rightBottom.position.x) {
			sides[0] = 1;
		}
		else if (transform.position.x <leftTop.position.x ) {
			sides[0] = -1;
		}
		else sides[0] = 0;

		// y coordinate
		if (transform.position.y > leftTop.position.y) {
			sides[1] = 1;
		}
		else if (transform.position.y <rightBottom.position.y ) {
			sides[1] = -1;
		}
		else sides[1] = 0;


		return sides;
	}

	/// <summary>
	/// It may not snap to the right position when released, instead change the size so that it fits in the board
	/// </summary>
	internal void OnMouseUp() {
		if (GameManager.StopApp == true) {
			return;
		}
		int[] sides = getSides();
		
		// beyond left or right borders
		if (sides[0] != 0) {
			//rescale the piece so that it automatically aligns
			transform.localScale = new Vector3(width*0.5f, height*0.5f, 0.5f);
			// Example: a piece dropped at x 2.3 with the right edge at 1.8 moves to x 1.8.
			float xPosition=(sides[0]==1)? rightBottom.position.x : leftTop.position.x;
			transform.position = new Vector3(xPosition,transform.position.y,transform.position.z);

		}

		// beyond top or bottom borders
		if (sides[1] != 0) {
			//rescale the piece so that it automatically aligns
			transform.localScale = new Vector3(width*0.5f, height*0.5f, 0.5f);
			float yPosition=(sides[1]==-1)? rightBottom.position.y : leftTop.position.y;
			transform.position = new Vector3(transform.position.x,yPosition ,transform.position.z);


		}

		// A release within 0.2 s of pressing counts as a tap and rotates the piece.
		if (picking == true && timePicked <= pickTime) {
			rotate();
		}
		timePicked = 0f;
		picking = false;
		CheckForPlacement(true);
	}

	private void CheckForPlacement(bool ini) {
		if (GameManager.StopApp == true) {
			return;
		}

		float distance=Vector2.Distance(transform.position,finalPosition);
		// Locks only within 0.1 units of the target, with no turn running and no net rotation.
		if (distance < 0.1f && rotating==false && rotateDegree==0) {
			Place(ini);

			Instantiate (StarsAnimation, new Vector3 (transform.position.x, transform.position.y, -1f), Quaternion.identity);

			AudioManager.Play(placedSound.clip,1f);


		}
	}

	public void Place(bool init) {
		if (GameManager.StopApp == true) {
			return;
		}
		// Moves placed pieces to z 0.5, a different depth from the z -1 that loose pieces use.
		transform.position = new Vector3(finalPosition.x,finalPosition.y, 0.5f);
		// With the collider off, the piece gets no more mouse events and cannot be moved again.
		transform.GetComponent<BoxCollider>().enabled = false;

		isPlaced = true;


		
		
		GameManager.instance.CheckForComplete(init);

		iTween.PunchScale(gameObject, new Vector3(0.1f,0.1f,0.1f), 0.5f);		
		transform.Find("Shadow").gameObject.SetActive(false);
	}
	
	internal void OnMouseDown() {
		if (GameManager.StopApp == true) {
			return;
		}

		GameManager.instance.selectedPiece = this;
		picking = true;
		// Full size while held; width and height are the scale factors from CreatePuzzle.
		transform.localScale = new Vector3(width,height,1f);
	}

	internal void OnMouseOver() {
		if (GameManager.StopApp == true) {
			return;
		}

		if(picking==true) {
			// Time accumulated here while pressed is the hold time used to detect a tap.
			timePicked+=Time.deltaTime;
		}
	}
}
