/*
 * A MonoBehaviour whose Start and Update hooks are empty.
 */
using UnityEngine;

public class GameStateViewManager : MonoBehaviour {
	#region UNITY_STANDARD_FUNCTION
	void Start () {
	
	}
	
	void Update () {
	
	}
	#endregion
}
