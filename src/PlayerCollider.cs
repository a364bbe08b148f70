using UnityEngine;

/// <summary>
/// Unity calls OnTriggerEnter only in the form that takes a Collider, so this parameterless one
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
