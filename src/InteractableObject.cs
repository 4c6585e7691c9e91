/*
 * Adds a trigger circle at Start and clones the prompt as a child; while an object tagged
 * tagToActivate stays inside, it shows the prompt and raises onInteracting on E (held, or just
 * pressed when holdKey is false), else onNotInteracting.
 */
using UnityEngine;
using UnityEngine.Events;

public class InteractableObject : MonoBehaviour {
	
	public GameObject prompt;
	public Vector2 promptOffset;

	public string tagToActivate;

	//Variables for the collider
	public float colRadius;
	public Vector2 colOffset;
	public bool holdKey = true;
	
	public UnityEvent onInteracting;
	public UnityEvent onNotInteracting;

	void Start () {
		CircleCollider2D c = gameObject.AddComponent<CircleCollider2D>();
		c.isTrigger = true;
		c.radius = colRadius;
		c.offset = colOffset;
		
		// The field now holds the clone, so later SetActive and Destroy calls act on the child,
		// not the prefab.
		prompt = Instantiate(prompt, transform);
		prompt.transform.localPosition = promptOffset;
		prompt.SetActive(false);
	}
	
	void OnTriggerStay2D (Collider2D other) {
		if(other.CompareTag(tagToActivate)){
			prompt.SetActive(true);
			if((Input.GetKey(KeyCode.E) && holdKey) || (Input.GetKeyDown(KeyCode.E) && !holdKey)) Interacting();
			else NotInteracting();
		}
	}

	void OnTriggerExit2D (Collider2D other) {
		if(other.CompareTag(Tags.player)){
			prompt.SetActive(false);
			NotInteracting();
		}
	}
	
	void Interacting(){
		if(onInteracting != null) onInteracting.Invoke();
	}

	void NotInteracting(){
		if(onNotInteracting != null) onNotInteracting.Invoke();
	}
	
	public void SelfDestruct(){
		// Removes only the prompt and this component; the added trigger collider remains.
		Destroy(prompt);
		Destroy(this);
	}
}
