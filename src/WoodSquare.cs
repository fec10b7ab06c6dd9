/*
 * Wood block with grid value 3 that gives 35 bonus points. Float moves it up one cell over half a
 * second. Burn turns off its collider, spawns a burn effect and fades the sprite to black before
 * destroying it. OnDestroy then tints the smash effect black for burned blocks and adds the bonus
 * unless the game is resetting or quitting.
 */
using UnityEngine;
using System.Collections;

public class WoodSquare : Square {
	private float floatSpeed = 0.5f;
	
	public override int placeValue {
		get { return 3; }
		set { }
	}
	public override int bonus {
		get { return 35; }
		set { }
	}
	
	private bool burned = false;
	public GameObject burnFX;
	
	public override void FixedUpdate()
	{
		base.FixedUpdate();
	}
	
	public override void Float() {
		print(name + " :: Float() [" + xIndex + "," + yIndex + "]  (" + transform.position.x + ", " + transform.position.y + ")");
		prestate2 = prestate1;
		prestate1 = state;
		state = SquareState.Floating;
		// Cells below waterIndex-1 rise with the default interpolation; from waterIndex-1 upward,
		// for example yIndex 4 with waterIndex 5, the rise uses Mathfx.Berp.
		if(yIndex < gameManager.waterIndex - 1) {
			SetDestination(xIndex, yIndex + 1, floatSpeed);
		} else {
			SetDestination(xIndex, yIndex + 1, floatSpeed, Mathfx.Berp);
		}
	}
	
	protected override void OnDestroy() {
		prestate2 = prestate1;
		prestate1 = state;
		state = SquareState.Clearing;
		
		if(!gameManager.resetting && !isQuitting) {
			if(burned) {
				var burnt = (GameObject) Object.Instantiate(smashFX, transform.position, Quaternion.identity);
				burnt.GetComponent<SpriteRenderer>().color = Color.black;
				Destroy(burnt, 0.4f);
			} else {
				Destroy(Instantiate(smashFX, transform.position, Quaternion.identity), 0.4f);
			}
			
			gameManager.AddPoints(bonus);
		}
	}
	
	public override void Burn() {
		print(name + " :: Burn() [" + xIndex + "," + yIndex + "]  (" + transform.position.x + ", " + transform.position.y + ")");
		burned = true;
		prestate2 = prestate1;
		prestate1 = state;
		state = SquareState.Clearing;
		
		Destroy(Instantiate(burnFX, transform.position, Quaternion.identity), 0.3f);
		// With the collider off during the fade, the block no longer takes part in collisions.
		GetComponent<Collider2D>().enabled = false;
		StartCoroutine(DoBurnFX());
	}
	private IEnumerator DoBurnFX() {
		print(name + " :: DoBurnFX() [" + xIndex + "," + yIndex + "]  (" + transform.position.x + ", " + transform.position.y + ")");
		var r = GetComponent<SpriteRenderer>();
		var startColor = r.color;
		
		float fadeTime = 0.05f;
		float elapsed = 0;
		// Fades to black a frame at a time over fadeTime seconds, then the block is destroyed.
		while(elapsed < fadeTime) {
			elapsed += Time.deltaTime;
			
			r.color = Color.Lerp(startColor, Color.black, elapsed / fadeTime);
			yield return null;
		}
		Destroy(gameObject);
	}
}
