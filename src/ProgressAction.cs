/*
 * Pairs a callback that receives an entity ID with the duration of that action.
 */
using UnityEngine;


public delegate void ProgressDelegate(int entityID);

public sealed class ProgressAction {
	public ProgressDelegate progressMethod;
	public float duration;

	public ProgressAction(ProgressDelegate progressMethod, float duration){
		this.progressMethod = progressMethod;
		this.duration = duration;
	}
}
