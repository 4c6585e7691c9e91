/*
 * Each fixed step sets the velocity to speed times -1, 0 or 1 from A and D, zero when canWalk is
 * off, and always zero upward.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour {
	public bool canWalk = true;
	public float speed = 5;
	Rigidbody2D rb;

	void Start () {
		rb = GetComponent<Rigidbody2D>();
	}
	
	void FixedUpdate () {
		float dir = 0;
		if(canWalk){
			if(Input.GetKey(KeyCode.A)) dir -= 1;
			if(Input.GetKey(KeyCode.D)) dir += 1;
		}
		rb.velocity = new Vector2(dir * speed, 0);
	}
}
