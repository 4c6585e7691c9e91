/*
 * Destroys this bullet on any 2D collision, first taking one health from a player-tagged object it
 * hits.
 */
using UnityEngine;

public class BulletScript : MonoBehaviour {
	
	void OnCollisionEnter2D(Collision2D col){
		if(col.transform.CompareTag(Tags.player)){
			col.transform.GetComponent<Health>().AdjustHealth(-1);
		}
		Destroy(gameObject);
	}
}
