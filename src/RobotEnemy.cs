/*
 * Patrols back and forth, flipping at walls or ledges, and stops to shoot while it sees its
 * target. Once Drain is called the FixedUpdate logic halts, each call moves one power unit to the
 * target's Power, and at zero power Death removes this script, which GameController's win check
 * counts.
 */
using UnityEngine;

public class RobotEnemy : MonoBehaviour {
	public float shootTime = 1;
	float timer;
	public Transform target;
	public Transform shootObj;
	public GameObject bulletPrefab;
	float speed = 2;
	bool facingRight = true;
	Color c = Color.cyan;
	bool beingDrained;
	float rayLength = 3;
	float fov = 60;
	Vector2 walkDir;
	Vector2 transPos;
	public bool BeingDrained {
		set {
			beingDrained = value;
		}
	}
	
	Power powerLevel;
	GameController gm;
	Rigidbody2D rb;
	Animator anim;

	// Use this for initialization
	void Start () {
		powerLevel = GetComponent<Power>();
		gm = GameObject.FindGameObjectWithTag(Tags.gameController).GetComponent<GameController>();
		
		rb = GetComponent<Rigidbody2D>();
		anim = GetComponent<Animator>();
		walkDir = transform.right;
	}
	
	void FixedUpdate(){
		if(!beingDrained){
			transPos = transform.position;
			DoAnimation("Walk");
			
			c = Color.cyan;
			if(CanSeeTarget){
				DoAnimation("Still");
				c = Color.red;
				speed = 0;
			
				timer -=  Time.deltaTime;
				// timer starts at 0, so the first step of sight fires at once, then every
				// shootTime seconds of continued sight.
				if(timer <= 0){
					Shoot();
					timer = shootTime;
				}
			}
			else if(!CanWalk){
				// Flipping keeps the current speed, so a robot that just lost sight resumes speed
				// 2 only on a later step.
				Flip();
			}
			else{
				speed = 2;
			}
			rb.MovePosition(transPos + walkDir * Time.deltaTime * speed);
		
			Debug.DrawLine(shootObj.position, target.position, c);
		}
	}
	
	public void Shoot () {
		GameObject bullet = Instantiate(bulletPrefab, shootObj.position, shootObj.rotation);
		// Scaling by localScale.x reverses the impulse once Flip has mirrored the robot to -1.
		bullet.GetComponent<Rigidbody2D>().AddForce(bullet.transform.right * 30*transform.localScale.x, ForceMode2D.Impulse);
		bullet.GetComponent<SpriteRenderer>().color = Color.red;
		Physics2D.IgnoreCollision(GetComponent<Collider2D>() ,bullet.GetComponent<Collider2D>());
		Destroy(bullet, 10);
	}
	
	public void Drain () {
		DoAnimation("Still");
		// Nothing in this class clears the flag, so patrol and shooting stay off unless
		// BeingDrained is set false.
		beingDrained = true;
		
		gm.TransferPower(powerLevel, target.GetComponent<Power>());
		
		rb.velocity = Vector2.zero;
		if(powerLevel.curPower <= 0){
			Death();
		}
		if(!CanSeeTarget)Flip();
	}
	
	void Death(){
		DoAnimation("Dead");
		powerLevel.SelfDestruct();
		GetComponent<InteractableObject>().SelfDestruct();
		// Removing this component, not the GameObject, leaves the body showing the Dead animation
		// while FindObjectsOfType no longer counts it.
		Destroy(this);
	}
	
	bool CanWalk{
		get{
			Debug.DrawLine(transPos + walkDir * rayLength, transPos + walkDir * rayLength + new Vector2(0, - rayLength));
			// Ground is probed by a line dropping 3 units from a point 3 units ahead; the wall ray
			// looks 3 units forward.
			bool groundDetect = Physics2D.Linecast(transPos + walkDir * rayLength , transPos + walkDir * rayLength +  new Vector2(0, -rayLength));
			Debug.DrawRay(transPos, walkDir * rayLength, Color.grey);
			bool wallDetect = (Physics2D.Raycast(transPos, walkDir, rayLength).collider != null);
			return !wallDetect && groundDetect;
		}
	}
	
	bool CanSeeTarget{
		get{
			bool sightBlocked = Physics2D.Linecast(shootObj.position, target.position, LayerMask.GetMask("Ground", "Default"));
			float xDif = transPos.x - target.position.x;
			bool directionDif = xDif > 0 && !facingRight || xDif < 0 && facingRight;
			// fov 60 allows 30 degrees either side of walkDir: a target 5 right and 2 up of a
			// right-walking robot is about 21.8 degrees off, so it passes.
			bool angle = (Vector2.Angle(target.position - transform.position, walkDir) < fov/2);
			bool dist = (Vector2.Distance(transform.position, target.position) < 15);
			
			return !sightBlocked && directionDif && angle && dist;
		}
	}
	
	
	public void Flip () {
		facingRight = !facingRight;
		Vector2 theScale = transform.localScale;
		theScale.x *= -1;
		transform.localScale = theScale;
		
		walkDir *= -1;
	}
	
	public void DoAnimation (string animation) {
		anim.SetBool ("Walk", false);
		anim.SetBool ("Still", false);
		anim.SetBool ("Dead", false);
		anim.SetBool (animation, true);
	}
}
