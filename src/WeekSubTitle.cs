using UnityEngine;

/// <summary>
/// No behaviour of its own; the class is a poolable type for the week header.
/// </summary>
public class WeekSubTitle : BMRecycler {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
