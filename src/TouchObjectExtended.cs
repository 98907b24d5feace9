/*
 * Cycles through audioActions on each tap, in order or at random, assigning the clip chosen on the
 * previous tap to audioAction, so the first tap uses index 0; a choice matching the last one is
 * advanced after two such repeats.
 */
using UnityEngine;

public class TouchObjectExtended : TouchObject {
	public AudioClip[] audioActions;
	public bool random;
	private int count;
	private int n;
	private int lastN = -1;
		
	override protected void onTapAction(){
		if (audioActions != null && audioActions.Length > 0) {
			audioAction = audioActions[n];
			if (random) {
				n = Random.Range(0, audioActions.Length);					
			} else {
				n = incN(n);
			}
			if (n == lastN) {
				count ++;
				if (count >= 2) {
					n = incN(n);
					count = 0;
				}
			}
			lastN = n;
		}		
	}
	
	private int incN(int n){
		n ++;
		if (n >= audioActions.Length) {
			n = 0;
		}
		return n;
	}
}
