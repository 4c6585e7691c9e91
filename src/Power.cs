/*
 * Holds a clamped power level and a slider, spawned under the object named Canvas, that Update
 * keeps over the object in screen space and AdjustPower keeps in step with curPower.
 */
using UnityEngine;
using UnityEngine.UI;

public class Power : MonoBehaviour {

	public int maxPower;
	public int curPower;
	public Vector3 barOffset;
	public GameObject powerBarPrefab;
	Slider powerBar;
	Camera cam;

	GameController gm;
		
	void Start () {
		powerBar = Instantiate(powerBarPrefab, GameObject.Find("Canvas").transform).GetComponent<Slider>();
		
		cam = GameObject.FindGameObjectWithTag(Tags.cam).GetComponent<Camera>();
		powerBar.minValue = 0;
		powerBar.maxValue = maxPower;
		
		gm = GameObject.FindGameObjectWithTag(Tags.gameController).GetComponent<GameController>();
		
		// A zero adjustment clamps the inspector value into 0..maxPower and sets the bar;
		// AdjustPower called before Start would find no bar.
		AdjustPower(0);
	}
	
	void Update () {
		powerBar.GetComponent<RectTransform>().position = cam.WorldToScreenPoint(transform.position + barOffset);
	}
	
	public void AdjustPower(int adj){
		curPower += adj;
		if(curPower > maxPower){
			curPower = maxPower;
		}
		if(curPower < 0){
			curPower = 0;
		}
		powerBar.value = curPower;
	}
	
	public void SelfDestruct(){
		Destroy(powerBar.gameObject);
		Destroy(this);
	}
	
	public void TransferFromPlayerToMe(){
		gm.TransferPower(GameObject.FindGameObjectWithTag(Tags.player).GetComponent<Power>(), this);
	}
}
