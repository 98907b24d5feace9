using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A character of a location. It walks a list of route nodes line by line, taking each line's
/// mode, state, duration, lock and sound from the RouteRules beside its Route, and shows its mode
/// and state as Animator triggers named after the enum values.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class Person : ObjBase {

	// The values are saved in scenes and records, so new ones go at the end.
	public enum PersType {
		NONE = 0,
		Nobody,
		Unknown,
		Krosh,
		Ezhik,
	}

	public enum Mode {
		Front,
	}

	public enum State {
		IDLE,
		GO,
		FAIL,
	}

	public PersType type;
	public Route route;
	public Animator animator;
	public float speed = 200f;
	public float failDuration = 1f;

	private bool active = false;
	private bool stunned = false;
	private bool lineLocked = false;
	private Mode mode = Mode.Front;
	private State state = State.IDLE;

	private List<Node> path;
	private int index;
	private bool lineStarted;
	private float lineSpeed;
	private bool lineSound;
	private Node lastNode;
	private float delay;
	private List<AudioClip> steps;
	private System.Action<Person> onArrive;

	public bool IsActive () {
		return active;
	}

	public void Activate (bool active) {
		this.active = active;
	}

	/// <summary>
	/// Stunned while an item holds it, and while it walks a locked line.
	/// </summary>
	public bool IsStunned () {
		return stunned || lineLocked;
	}

	public void SetStun (bool stun) {
		stunned = stun;
	}

	public void SetMode (Mode mode) {
		if (this.mode != mode) {
			this.mode = mode;
			SetTrigger(mode.ToString());
		}
	}

	public void SetState (State state) {
		SetState(state, false);
	}

	/// <summary>
	/// Force plays the state again even when the person is already in it.
	/// </summary>
	public void SetState (State state, bool force) {
		if (this.state != state || force) {
			this.state = state;
			SetTrigger(state.ToString());
		}
	}

	private void SetTrigger (string trigger) {
		if (animator != null) {
			animator.SetTrigger(trigger);
		}
	}

	/// <summary>
	/// Replaces any walk in progress; the old onArrive is dropped. A stunned or hidden person ignores
	/// it, so a person enabled later does not set off on an old walk. The node points are taken as
	/// world positions.
	/// </summary>
	public void GoTo (List<Node> path, System.Action<Person> onArrive, List<AudioClip> steps, float delay = 0) {
		if (path == null || path.Count == 0 || IsStunned() || !gameObject.activeInHierarchy) {
			return;
		}
		this.path = path;
		this.onArrive = onArrive;
		this.steps = steps;
		this.delay = delay;
		index = 0;
		lineStarted = false;
	}

	/// <summary>
	/// The line runs from the last node reached to the next node of the path; the first one of a
	/// walk has no rule unless the person already stood at or left some node.
	/// </summary>
	private void StartLine () {
		Node node = path[index];
		RouteRules rules = route != null ? route.GetComponent<RouteRules>() : null;
		RouteRulesItem rule = null;
		if (rules != null && lastNode != null && lastNode != node) {
			rule = rules.GetRule(new string[] {lastNode.name, node.name});
		}
		// A rule with a duration walks the line in that time instead of at the person's speed.
		float dist = (node.point - transform.position).magnitude;
		lineSpeed = (rule != null && rule.duration > 0) ? dist / rule.duration : speed;
		lineLocked = rule != null && rule.locked;
		AudioClip clip = (rule != null && rule.clip != null) ? rule.clip.audioClip : null;
		lineSound = clip != null;
		playAudio(clip);
		SetMode(rule != null ? rule.mode : Mode.Front);
		SetState(rule != null ? rule.state : State.GO);
		lineStarted = true;
	}

	void Update () {
		if (path == null) {
			return;
		}
		if (delay > 0) {
			delay -= Time.deltaTime;
			return;
		}
		if (!lineStarted) {
			StartLine();
		}
		Node node = path[index];
		transform.position = Vector3.MoveTowards(transform.position, node.point, lineSpeed * Time.deltaTime);

		// Steps follow one another on the person's own AudioSource; a line with its own sound has
		// none.
		if (!lineSound && steps != null && steps.Count > 0) {
			AudioSource source = GetAudioSource();
			if (source == null || !source.isPlaying) {
				playAudio(steps[Random.Range(0, steps.Count)]);
			}
		}

		if (transform.position == node.point) {
			lastNode = node;
			lineLocked = false;
			lineStarted = false;
			index++;
			if (index >= path.Count) {
				path = null;
				SetState(State.IDLE);
				if (onArrive != null) {
					onArrive(this);
				}
			}
		}
	}
}
