/*
 * Lets an object with a collider be dragged by mouse or touch within fixed x/y bounds, then calls
 * a named method on another script when it is released. OnMouseDown records the grab offset, and
 * OnMouseDrag eases the object toward the pointer plus that offset. OnMouseUp fires the callback
 * and clears isTouched 0.1 s later.
 */
using UnityEngine;

public class MakeObjectDraggable : MonoBehaviour {
	public float clickOffset;
	public float minX = -1;
	public float maxX = 1;
	public float minY = -1;
	public float maxY = 1;

	public MonoBehaviour scriptToCallWhenMouseUp;
	public string methodToInvokeWhenMouseUp;

	private Vector3 initialPos;
	private Vector3 moveOnClick = Vector3.zero;

	internal bool isTouched = false;

	private Vector2 previousPos;
	private Vector2 offset;
	private Vector3 tempPosition;
	private Transform myTransform;
	private Vector3 newPos;

	void Start() {
		myTransform=this.transform;
		moveOnClick = new Vector3(0, 0, clickOffset);

		initialPos = this.transform.position;
		previousPos=initialPos;
	}

	void OnMouseDown() {
		if (GameManager.StopApp == true) {
			return;
		}

		AudioManager.Play(GetComponent<AudioSource>().clip,1f);
		isTouched=true;
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// Keeps the grab point under the pointer. Its z part is dropped because offset is a
		// Vector2.
		offset = transform.position - pos + moveOnClick;
		myTransform.localPosition-=new Vector3(0f,0f,0.1f);
	}
	
	void OnMouseDrag() {
		if (GameManager.StopApp == true) {
			return;
		}

		if (isTouched == false) {
			return;
		}

		tempPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition) + (Vector3)offset;
		newPos = new Vector3(tempPosition.x, tempPosition.y, myTransform.position.z);
		// Each frame covers 20*deltaTime of the remaining gap, about a third at 60 fps. Frames
		// longer than 0.05 s jump straight to the target.
		myTransform.position = Vector3.Lerp(myTransform.position, newPos, 20f * Time.deltaTime);
		
		myTransform.position = new Vector3(Mathf.Clamp(myTransform.position.x, minX, maxX), Mathf.Clamp(myTransform.position.y, minY, maxY), -1f);
	}
	
	public void OnMouseUp() {
		if (GameManager.StopApp == true) {
			return;
		}

		this.transform.position = new Vector3(this.transform.position.x,this.transform.position.y,-1f);

		if (isTouched == true) {
			if (scriptToCallWhenMouseUp != null) {
				scriptToCallWhenMouseUp.Invoke(methodToInvokeWhenMouseUp, 0);
			}
			// isTouched stays true for 0.1 s after release.
			Invoke("OnMouseIsUp", 0.1f);
		}
}

	private void OnMouseIsUp() {
		if (GameManager.StopApp == true) {
			return;
		}

		isTouched = false;
	}
}
