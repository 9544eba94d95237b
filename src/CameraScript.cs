using UnityEngine;
using System.Collections;

/// <summary>
/// Drives the main camera: zoom (its orthographic size), the margins that keep the view over the
/// map, moving to a point, shaking, and the messages shown over the view: the turn banner, short
/// notices, the promotion pop-up and the documents window.
/// </summary>
public class CameraScript : MonoBehaviour
{
	private static CameraScript instance;

	public static CameraScript Instance {
		get {
			if (instance == null) {
				instance = Camera.main.gameObject.AddComponent<CameraScript>();
			}
			return instance;
		}
	}

	/// <summary>
	/// The orthographic size, between minZoom and maxZoom.
	/// </summary>
	public float zoomIn;
	public float minZoom = 2f;
	public float maxZoom = 5f;
	/// <summary>
	/// The world area the view may show; an empty rect leaves the camera free.
	/// </summary>
	public Rect margins;
	public float messageTime = 2.5f;
	public float documentsTime = 3f;

	Camera cam;
	TextMesh message;
	TextMesh promotion;

	void Awake() {
		instance = this;
		cam = GetComponent<Camera>();
		zoomIn = cam.orthographicSize;
		message = Label("Message", new Vector3(0, 0.6f, 5));
		promotion = Label("Promotion", new Vector3(0, 0, 5));
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	TextMesh Label(string labelName, Vector3 localPosition) {
		Transform t = transform.Find(labelName);
		if (t == null) {
			t = new GameObject(labelName).transform;
			t.parent = transform;
			t.localPosition = localPosition;
			t.gameObject.AddComponent<TextMesh>();
		}
		t.gameObject.SetActive(false);
		return t.GetComponent<TextMesh>();
	}

	public void ZoomIn(float amount) {
		SetZoom(zoomIn - amount);
	}

	public void ZoomOut(float amount) {
		SetZoom(zoomIn + amount);
	}

	void SetZoom(float size) {
		zoomIn = Mathf.Clamp(size, minZoom, maxZoom);
		cam.orthographicSize = zoomIn;
		CheckMargins();
	}

	public void CheckMargins() {
		if (margins.width <= 0 || margins.height <= 0) {
			return;
		}
		Vector3 p = transform.position;
		p.x = Clamp(p.x, margins.xMin, margins.xMax, cam.orthographicSize * cam.aspect);
		p.y = Clamp(p.y, margins.yMin, margins.yMax, cam.orthographicSize);
		transform.position = p;
	}

	// Keeps a half view of size half inside [min, max]; a view wider than that stays centred.
	static float Clamp(float v, float min, float max, float half) {
		if (max - min < 2 * half) {
			return (min + max) / 2;
		}
		return Mathf.Clamp(v, min + half, max - half);
	}

	/// <summary>
	/// With immediate the camera jumps there; otherwise it glides over half a second.
	/// </summary>
	public void FocusOn(Vector3 pos, bool immediate) {
		Vector3 target = new Vector3(pos.x, pos.y, transform.position.z);
		if (immediate) {
			transform.position = target;
			CheckMargins();
		} else {
			Glide(target, 0.5f);
		}
	}

	public void FocusOnFast(Vector3 pos) {
		Glide(new Vector3(pos.x, pos.y, transform.position.z), 0.2f);
	}

	void Glide(Vector3 target, float time) {
		Hashtable ht = new Hashtable();
		ht.Add("position", target);
		ht.Add("time", time);
		ht.Add("easetype", iTween.EaseType.easeInOutSine);
		ht.Add("oncomplete", "CheckMargins");
		iTween.MoveTo(gameObject, ht);
	}

	/// <summary>
	/// 0 is the human side and 1 the AI.
	/// </summary>
	public void ShowPlayerTurn(int player) {
		ShowMessage(TextManager.GetText(player == 0 ? "PlayerTurn" : "EnemyTurn"), 0.04f);
	}

	public void ShowMessage(string text, float charSize) {
		Show(message, text, charSize);
	}

	public void UnitPromote2(Vector3 pos, string text, string text2) {
		promotion.transform.position = new Vector3(pos.x, pos.y + 0.3f, promotion.transform.position.z);
		Show(promotion, text2 == string.Empty ? text : text + "\n" + text2, 0.03f);
	}

	void Show(TextMesh label, string text, float charSize) {
		label.text = text;
		label.characterSize = charSize;
		label.gameObject.SetActive(true);
		StartCoroutine(Hide(label, text));
	}

	// A later message on the same label keeps it up for its own time.
	IEnumerator Hide(TextMesh label, string text) {
		yield return new WaitForSeconds(messageTime);
		if (label.text == text) {
			label.gameObject.SetActive(false);
		}
	}

	public void CameraShake() {
		StartCoroutine(Shake());
	}

	IEnumerator Shake() {
		Vector3 rest = transform.position;
		for (int i = 0; i < 10; i++) {
			transform.position = rest + (Vector3)(Random.insideUnitCircle * 0.03f);
			yield return null;
		}
		transform.position = rest;
	}

	/// <summary>
	/// The documents taken from a unit: input waits while the window is up, then the unit goes.
	/// </summary>
	public IEnumerator ShowDocumentsWindow(GameObject unit) {
		InputManager.Instance.EnabledInput = false;
		ShowMessage(TextManager.GetText("DocumentsFound"), 0.04f);
		yield return new WaitForSeconds(documentsTime);
		InputManager.Instance.EnabledInput = true;
		Destroy(unit);
	}
}
