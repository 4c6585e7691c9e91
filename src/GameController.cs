/*
 * Runs the level: Start puts the player in the lady room, Update drains the machine's power on a
 * timer and eases the camera after the player while following, and a self-restarting coroutine
 * watches for every RobotEnemy script being gone. A shared gameOver flag lets only the first of
 * loss or win show its screen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour {
	[Header("Cam Switching")]
	//For main camera (Walking to the other rooms)
	public float mainSize, roomSize;
	public Camera mainCam;
	public Transform mainCamPos, roomCamPos;
	public Transform player, ladySpawnPoint;
	public Vector2 lastLadderPoint;
	bool camFollow;
	Vector3 camPos;

	[Header("Lady Room")]
	//For power systems
	public float powerDecreaseSpeed;
	public Power machine;
	float timer = 1;
	public GameObject gameOverScreen;
	bool gameOver;
	public GameObject winScreen;

	// Use this for initialization
	void Start () {
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Enemy"));//Ignore collision of player and enemy
		Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Ground"));//Ignore collision of player and ground

		player = GameObject.FindGameObjectWithTag(Tags.player).transform;
		GoToRoom(true);
		
		StartCoroutine(CheckIfWin());
	}
	
	//if true, we are going to the lady room, if not we are leaving.
	public void GoToRoom(bool ladyRoom){
		if(ladyRoom){
			mainCam.transform.position = roomCamPos.position;
			mainCam.orthographicSize = roomSize;
			camFollow = false;
			player.position = ladySpawnPoint.position;
		}
		else {
			mainCam.transform.position = mainCamPos.position;
			mainCam.orthographicSize = mainSize;
			camFollow = true;
			// Returns the player to the position last stored by SetLadderPoint; before any call
			// this is the inspector value.
			player.position = lastLadderPoint;
		}
	}
	
	public void SetLadderPoint(Transform ladder){
		lastLadderPoint = ladder.position;
	}
	
	public void TransferPower(Power from, Power to, int amount = 1){
		//do the drain
		if(from.curPower > 0){
			from.AdjustPower(-1);
			to.AdjustPower(1);
		}
	}
	
	void Update () {
		//Decrease power of the machine
		timer -= Time.deltaTime * powerDecreaseSpeed;
		if(timer <= 0){
			machine.AdjustPower(-1);
			timer = 1;
			if(machine.curPower <= 0 && !gameOver){
				GoToRoom(true);
				gameOverScreen.SetActive(true);
				gameOver = true;
			}
		}
		
		if(Input.GetKeyDown(KeyCode.R)){
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
		}
		
		if(camFollow){
			camPos = mainCam.transform.position;
			// The step is the remaining gap times deltaTime, so a 10 unit gap at 0.02 s moves 0.2
			// units, easing in; only x is then applied.
			camPos = Vector2.MoveTowards(camPos, player.position, Vector2.Distance(camPos, player.position) * Time.deltaTime);
			mainCam.transform.position = new Vector3(camPos.x, mainCam.transform.position.y, mainCam.transform.position.z);
		}
	}
	
	IEnumerator CheckIfWin(){
		RobotEnemy[] robots = FindObjectsOfType<RobotEnemy>();
		if(robots.Length <= 0 && !gameOver){
			GoToRoom(true);
			winScreen.SetActive(true);
			gameOver = true;
		}
		yield return new WaitForSeconds(2);
		// Starting a fresh coroutine after the wait repeats the check every 2 seconds.
		StartCoroutine(CheckIfWin());
	}
}
