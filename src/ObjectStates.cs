/*
 * Shows one state prefab from Resources as a child, starting with baseStateName. A message equal
 * to stateSwitchMessages[i] swaps in stateNames[i], and Update returns to the base state after
 * stateDuration seconds.
 */
using UnityEngine;

public class ObjectStates : ObjBase {
	
	public string baseStateName;
	public string[] stateNames;
	public string[] stateSwitchMessages;
	public float stateDuration = 1;

	GameObject state;
	string currentStateName;
	float dTime;

	void Start () {
		if (transform.childCount > 0) {
			state = transform.GetChild(0).gameObject;
		}
		if (state != null){
			deleteState (state);
		}
		state = getState (baseStateName);
		currentStateName = baseStateName;
	}

	void Update(){
		dTime += Time.deltaTime;
		// The base state never times out; any other state lasts stateDuration seconds from its
		// last switch.
		if (currentStateName != baseStateName && dTime >= stateDuration) {
			updateState (baseStateName);
		}
	}

	protected override void CatchMessage (string message) {
		string stateName = null;
		// If several entries match, the last one wins; stateNames must be at least as long as
		// stateSwitchMessages.
		for (int i=0; i<stateSwitchMessages.Length; i++) {
			if (stateSwitchMessages [i] == message){
				stateName = stateNames[i];
			}
		}
		if (stateName != null) {
			updateState(stateName);
		}
	}

	void updateState(string stateName){

		deleteState (state);

		state = getState (stateName);
		currentStateName = stateName;
		// Resetting the timer means a repeated switch message extends the current state.
		dTime = 0;
	}

	GameObject getState(string stateName){
		
		GameObject ret = null;
		GameObject obj = Resources.Load (stateName) as GameObject;
		if (obj != null) {
			ret = Instantiate (obj, transform.position, transform.rotation) as GameObject;
			ret.transform.parent = gameObject.transform;
		}
		return ret;
	}

	void deleteState(GameObject obj){
		Delete (obj);
	}

}
