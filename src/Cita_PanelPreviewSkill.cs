using UnityEngine;

/// <summary>
/// Empty placeholder; Start and Update have no bodies.
/// </summary>
public class Cita_PanelPreviewSkill : MonoBehaviour {


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
