/*
 * Shows animated bonus banners. ShowMultiple or ShowCombo sets a display flag and starts two
 * coroutines. One fades the shared opacity in, holds it, fades it out, then clears every flag. The
 * other slides the label's rect upward. Each frame, OnGUI draws whichever flags are set in a
 * 900x800 layout scaled to the screen.
 */
using UnityEngine;
using System.Collections;

public class BonusGUI : MonoBehaviour {
	private Vector3 scale;
	
	public GUISkin bonusSkin;
	
	private bool showDouble = false;
	private bool showTriple = false;
	private bool showQuadruple = false;
	private bool showCombo = false;
	
	private Rect bonusRect;
	private Rect comboRect;
	
	/// <summary>
	/// Layout size the rects are designed for. For example, a 1800x1600 screen gives scale (2,2),
	/// so the 80,100 rect is drawn at 160,200.
	/// </summary>
	private float originalWidth  = 900;
	private float originalHeight = 800;
	private int xBase  = 80;
	private int yBase  = 100;
	private int width  = 550;
	private int height = 200;
	
	private float fadeTime = 0.4f;
	private float displayTime = 0.35f;
	private float opacity = 1;
	
	private void Start() {
		bonusRect = new Rect(xBase, yBase, width, height);
		comboRect = new Rect(xBase, yBase, width, height);
	}
	
	public void ShowMultiple(int num) {
		// Any count other than 2 or 3, including 1 or 5, shows the quadruple banner.
		if(num == 2) {
			showDouble = true;
		} else if(num == 3) {
			showTriple = true;
		} else {
			showQuadruple = true;
		}
		StartCoroutine(DoShow());
		StartCoroutine(DoFlyMultiple());
	}
	public void ShowCombo(int num) {
		showCombo = true;
		StartCoroutine(DoShow());
		StartCoroutine(DoFlyCombo());
	}
	
	
	private void OnGUI() {
		// A single alpha covers every label, so combo and multiple banners fade together.
		GUI.color = new Color(1.0f, 1.0f, 1.0f, opacity);
		
		if(showCombo) {
			scale.x = Screen.width / originalWidth;
			scale.y = Screen.height / originalHeight;
			scale.z = 1.0f;
        	// The matrix is saved here and restored after drawing so the scaling does not stay on
        	// GUI.matrix.
        	Matrix4x4 svMat = GUI.matrix;
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);
			
			GUI.skin = bonusSkin;
			GUI.Label(comboRect, "C-C-C O M B O !");
			
			GUI.matrix = svMat;
		}
		// At most one multiple banner is drawn: double is checked first, then triple, then
		// quadruple.
		if(showDouble) {
			scale.x = Screen.width / originalWidth;
			scale.y = Screen.height / originalHeight;
			scale.z = 1.0f;
        	Matrix4x4 svMat = GUI.matrix;
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);
			
			GUI.skin = bonusSkin;
			GUI.Label(bonusRect, "D O U B L E !");
			
			GUI.matrix = svMat;
		} else if(showTriple) {
			scale.x = Screen.width / originalWidth;
			scale.y = Screen.height / originalHeight;
			scale.z = 1.0f;
        	Matrix4x4 svMat = GUI.matrix;
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);
			
			GUI.skin = bonusSkin;
			GUI.Label(bonusRect, "T R I P L E !");
			
			GUI.matrix = svMat;
		} else if(showQuadruple) {
			scale.x = Screen.width / originalWidth;
			scale.y = Screen.height / originalHeight;
			scale.z = 1.0f;
        	Matrix4x4 svMat = GUI.matrix;
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);
			
			GUI.skin = bonusSkin;
			GUI.Label(bonusRect, "O M G   W O W !");
			
			GUI.matrix = svMat;
		}
	}
	
	private IEnumerator DoShow() {
		float t = 0;
		while(t < fadeTime) {
			t += Time.deltaTime;
			opacity = Mathf.Lerp(0.0f, 1.0f, t / fadeTime);
			yield return new WaitForFixedUpdate();
		}
		
		yield return new WaitForSeconds(displayTime);
		
		// Fades out by running t back down from where the fade-in stopped; Lerp clamps, so
		// overshooting fadeTime only holds full opacity a moment longer.
		while(t > 0) {
			t -= Time.deltaTime;
			opacity = Mathf.Lerp(0.0f, 1.0f, t / fadeTime);
			yield return new WaitForFixedUpdate();
		}
		
		showDouble = false;
		showTriple = false;
		showQuadruple = false;
		showCombo = false;
	}
	
	private IEnumerator DoFlyCombo() {
		float startY = yBase + 45;
		// If a multiple flag is already set when this starts, the combo starts at 225 instead of
		// 145 and rises to 180, 80 units below the multiple banner.
		if(showDouble || showTriple || showQuadruple) {
			startY += 80;
		}
		float t = 0;
		while(t < fadeTime) {
			t += Time.deltaTime;
			comboRect.y = Mathfx.Berp(startY, startY - 45, t / fadeTime);
			yield return new WaitForFixedUpdate();
		}
	}
	private IEnumerator DoFlyMultiple() {
		// Rises 45 units, from 145 to 100, ending at yBase.
		float startY = yBase + 45;
		float t = 0;
		while(t < fadeTime) {
			t += Time.deltaTime;
			bonusRect.y = Mathfx.Berp(startY, startY - 45, t / fadeTime);
			yield return new WaitForFixedUpdate();
		}
	}
}
