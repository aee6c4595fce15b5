using UnityEngine;

/// <summary>
/// Spins the selection marker around the world up axis.
/// </summary>
public class Selector : MonoBehaviour {


	
	private float rotationPerSecond = 100.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		transform.Rotate(Vector3.up, Time.deltaTime * rotationPerSecond);
	}


}
