using UnityEngine;

/// <summary>
/// Unity calls OnTriggerEnter only in this parameterless form when it takes a Collider, so this one
/// never runs.
/// </summary>
public class PlayerCollider : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter()
    {
    }
}
