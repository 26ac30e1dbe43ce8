// Stand-in for iTween (a Unity plug-in): the two calls that the scripts make. MoveTo moves with iTween's default
// ease (easeOutExpo); a punch ends at the scale it started from, so PunchScale leaves the scale as it is.
using UnityEngine;

public class iTween : MonoBehaviour {

	private Vector3 from;
	private Vector3 to;
	private float duration;
	private float elapsed;

	public static void MoveTo(GameObject target, Vector3 position, float time) {
		iTween tween = target.AddComponent<iTween>();
		tween.to = position;
		tween.duration = time;
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time) {
	}

	void Start() {
		from = transform.position;
	}

	void Update() {
		elapsed += Time.deltaTime;
		if (elapsed >= duration) {
			transform.position = to;
			Destroy(this);
			return;
		}
		transform.position = Vector3.Lerp(from, to, 1f - (float)System.Math.Pow(2, -10 * elapsed / duration));
	}
}
