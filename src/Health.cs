/*
 * Keeps health within maxHealth; dropping to zero or below refills it, empties the object's Power,
 * and gives four seconds of invincibility shown by a red tint, with walking blocked for the first
 * second.
 */
using UnityEngine;
using System.Collections;

public class Health : MonoBehaviour {
	public int maxHealth;
	public int curHealth;
	SpriteRenderer[] sr;
	bool invincible;
	
	void Start(){
		sr = GetComponentsInChildren<SpriteRenderer>();
	}

	public void AdjustHealth(int adj){
		// While invincible, damage is ignored, but the clamp and death checks still run.
		if(!invincible) curHealth += adj;
		if(curHealth > maxHealth){
			curHealth = maxHealth;
		}
		else if(curHealth <= 0){
			Death();
		}
	}
	
	public void Death(){
		Revive();
	}
	
	public void Revive(){
		curHealth = maxHealth;
		GetComponent<Power>().AdjustPower(-1000);
		StartCoroutine(TemporaryInvincibility());
	}
	
	IEnumerator TemporaryInvincibility(){
		invincible = true;
		foreach(SpriteRenderer s in sr){
			s.color = Color.red;
		}
		GetComponent<PlayerScript>().canWalk = false;
		yield return new WaitForSeconds(1);
		GetComponent<PlayerScript>().canWalk = true;
		yield return new WaitForSeconds(3);
		invincible = false;
		foreach(SpriteRenderer s in sr){
			s.color = Color.white;
		}
	}
}
