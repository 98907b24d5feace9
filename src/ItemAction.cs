/*
 * Runs one scene interaction that is tied to an action record. Activate checks readiness, the
 * person's type and the offered tool, then plays either the action or a fail. The action sets an
 * animator trigger, plays a sound and runs a timed coroutine that ends in ActionEnd. The fail runs
 * an optional item delay, then a person fail state, and ends in FailEnd. Both ends restore and
 * unstun the person and call the caller's callback, with the action id on success and null on
 * failure. CheckState reads saved progress to show the item as done or idle, and the busy flag
 * refuses new runs until the current one ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemAction : TouchObject {

    /// <summary>
    /// Key looked up in ACTIONS on first use of the action property and checked against ACCOUNT for
    /// completion.
    /// </summary>
    public string action_id;
    public Animator animator;
    /// <summary>
    /// Person type needed to run the action; Unknown accepts anyone, and Nobody also accepts a null
    /// person (see CanActivate).
    /// </summary>
    public Person.PersType persType;
    /// <summary>
    /// Mode given to the person when a successful action starts.
    /// </summary>
    public Person.Mode persMode;
    /// <summary>
    /// Only a person of this type, or anyone when Unknown, plays the item fail; others go straight
    /// to the person fail.
    /// </summary>
    public Person.PersType persFailType;
    public Person.Mode persFailMode;
    public Person.Mode persEnabledMode;
    /// <summary>
    /// When set, the person is deactivated 0.1 seconds after the start through IEHidePers.
    /// </summary>
    public bool persHide;
    /// <summary>
    /// Seconds the item fail runs before FailEnd; zero or less skips straight to StartFailPerson.
    /// </summary>
    public float failDuration;

    public List<AudioClipLocalized> AudioOnFail;
    public AudioClipLocalized AudioOnAction;

    /// <summary>
    /// Deactivates the object in CheckState while any required action is still incomplete.
    /// </summary>
    public bool hideOnNoReady;
    public bool hideOnDone;
    /// <summary>
    /// Scaled to zero, not deactivated, when CheckState finds the action completed.
    /// </summary>
    public List<GameObject> hideOnDoneObjects;
    /// <summary>
    /// Destroyed when CheckState finds the action completed.
    /// </summary>
    public List<GameObject> deleteOnDoneObjects;
    /// <summary>
    /// Stand spots per person type; GetPoint returns the first match.
    /// </summary>
    public List<ItemActionPoint> points;

    /// <summary>
    /// Decides whether the person ends active after a success; after a failure it applies only to a
    /// person that is inactive.
    /// </summary>
    public bool showPersOnComplete = true;

    /// <summary>
    /// Seconds between the action trigger and ActionEnd; at zero or less persHide is not applied.
    /// </summary>
    public float actionDuration = 1.0f;

    /// <summary>
    /// Picks a fail clip by a random index from a Randomizer sized to the list; returns null when
    /// the list is null or empty.
    /// </summary>
    private AudioClip GetOnFailAudio() {
        if ((AudioOnFail != null) && (AudioOnFail.Count > 0)) {
            // Created lazily so the randomizer is sized to the clip count at the first
            // failure.
            if (rndAudioOnFail == null) {
                rndAudioOnFail = new Randomizer(AudioOnFail.Count);
            }
            int index = rndAudioOnFail.GetRandom();
            AudioClipLocalized sound = AudioOnFail[index];
            return sound.audioClip;
        } else {
            return null;
        }
    }
    /// <summary>
    /// Clip of AudioOnAction, or null when none is assigned.
    /// </summary>
    private AudioClip onActionAudio {
        get {
            if (AudioOnAction != null) {
                return AudioOnAction.audioClip;
            } else {
                return null;
            }
        }
    }

    /// <summary>
    /// Person from the latest Activate call, read by both end handlers.
    /// </summary>
    private Person person;

    /// <summary>
    /// True from the start of an action or fail until ActionEnd or FailEnd; Activate answers with a
    /// failure while it is set.
    /// </summary>
    private bool busy;

    /// <summary>
    /// Timer of the current action or fail, kept so a tap or OnDestroy can stop it; cleared when it
    /// finishes on its own.
    /// </summary>
    private IEnumerator ieActionItem;
    private IEnumerator ieActionPers;
    /// <summary>
    /// The person is put back under this parent at persPos only when both the person and this
    /// parent are set.
    /// </summary>
    private Transform persParent;
    private Vector3 persPos;
    /// <summary>
    /// Cleared through SetUnAvailable; while false, every Activate takes the fail path.
    /// </summary>
    private bool isAvailable = true;
    /// <summary>
    /// When set, a global touch while busy stops the timer and ends the action or fail at once.
    /// </summary>
    public bool completeOnTap = false;

    private Randomizer rndAudioOnFail;

    /// <summary>
    /// Set by SetAction so that Start does not run CheckState over a state chosen earlier.
    /// </summary>
    private bool started = false;

    /// <summary>
    /// Callback from Activate; receives the action id on success and null on failure.
    /// </summary>
    private System.Action<Person, string> onComplete;
    private RecordAction _action;
    /// <summary>
    /// Fetched from ACTIONS and cached; a null result is fetched again on each access.
    /// </summary>
    private RecordAction action {
        get {
            if (_action == null) {
                _action = ACTIONS.GetAction(action_id);
            }
            return _action;
        }
    }
    /// <summary>
    /// Local centre of the BoxCollider, computed once by GetCore.
    /// </summary>
    private Vector3 core;
    private bool core_ready;

    /// <summary>
    /// Each value maps to an animator trigger in ActionToTrigger; Unknown falls back to idle.
    /// </summary>
    public enum ActionType {
        Unknown = -1,
        Idle = 0,
        Action = 1,
        Fail = 2,
        Done = 99,
    }
    ActionType currActionType = ActionType.Unknown;
    //--------------------------------
    // Use this for initialization
    void Start() {
        // Skipped when SetAction already ran before the first frame, so the earlier state is kept.
        if (!started) {
            CheckState();
        }
    }
    
    void OnEnable() {
    }

    void OnDisable() {
    }

    public bool IsBusy() {
        return busy;
    }

    public void SetAvailable() {
        isAvailable = true;
    }
    public void SetUnAvailable() {
        isAvailable = false;
    }

    //--------------------------------    
    protected override void onGlobalTouchAction() {
        // Only the Action and Fail states have an end handler here; it runs immediately, as if the
        // delay had passed.
        if (completeOnTap && busy) {
            if (ieActionItem != null) StopCoroutine(ieActionItem);
            switch(currActionType) {
                case ActionType.Action:
                    ActionEnd();
                    break;
                case ActionType.Fail:
                    FailEnd();
                    break;
            }
        }
    }

    /// <summary>
    /// Returns the first non-null point of that type, or null when none matches or the list is
    /// empty.
    /// </summary>
    public ItemActionPoint GetPoint(Person.PersType persType) {
        if ((points != null) && (points.Count > 0)) {
            foreach (ItemActionPoint pnt in points) {
                if ((pnt != null) && (pnt.personType == persType)) {
                    return pnt;
                }
            }
        }
        return null;
    }

    public void CheckState() {
        // Completed actions go to Done and clean up linked objects; otherwise the object shows as
        // Idle, unless hideOnNoReady hides it while requirements are missing.
        bool actionComplete = ACCOUNT.IsActionCompleted(action_id);
        if (actionComplete) {
            SetAction(ActionType.Done);
            if (hideOnDoneObjects != null && hideOnDoneObjects.Count > 0) {
                foreach(var obj in hideOnDoneObjects) {
                    if (obj != null) {
                        obj.transform.localScale = Vector3.zero;
                    }
                }
            }
            if (deleteOnDoneObjects != null && deleteOnDoneObjects.Count > 0) {
                foreach(var obj in deleteOnDoneObjects) {
                    if (obj != null) {
                        Destroy(obj);
                    }
                }
            }
            if (hideOnDone) {
                // The object is deactivated last, after the linked objects are handled.
                this.gameObject.SetActive(false);
            }
        } else {
            // The object is activated first, so an item leaving Done shows again before the
            // readiness check may hide it.
            this.gameObject.SetActive(true);
            SetAction(ActionType.Idle);
            if (hideOnNoReady && !IsReady()) {
                this.gameObject.SetActive(false);
            }
        }
    }

    void OnDestroy() {
        if (ieActionPers != null) {
            StopCoroutine(ieActionPers);
        }
        if (ieActionItem != null) {
            StopCoroutine(ieActionItem);
        }
    }

    /// <summary>
    /// Unmapped values such as Unknown give the idle trigger.
    /// </summary>
    string ActionToTrigger(ActionType actionType) {
        switch (actionType) {
            case ActionType.Idle:   return "idle";
            case ActionType.Action: return "action";
            case ActionType.Done:   return "done";
            case ActionType.Fail:   return "fail";
            default:                return "idle";
        }
    }

    public void SetAction(ActionType actionType) {
        // Marks the item as started so that Start leaves the state alone.
        started = true;
        currActionType = actionType;
        SetTrigger(ActionToTrigger(actionType));
    }

    private void SetTrigger(string trigger) {
        if (animator != null) {
            // Clears a pending idle trigger so it cannot fire after the new one; setting idle
            // itself clears nothing.
            if (trigger != "idle") {
                animator.ResetTrigger("idle");
            }
            animator.SetTrigger(trigger);
        }
    }
    
    IEnumerator IEPersEnter(float delay) {
        yield return new WaitForSeconds(delay);
        StartAction();
    }

    //--------------------------------
    void StartAction() {
        // Marks the item busy, fires the action trigger and sound, then waits actionDuration
        // before ActionEnd.
        busy = true;
        SetAction(ActionType.Action);
        playAudio(onActionAudio);
        // Stored so that a tap or OnDestroy can stop this timer.
        ieActionItem = IEActionStart(actionDuration);
        StartCoroutine(ieActionItem);
    }
    IEnumerator IEActionStart(float delay) {
        yield return new WaitForSeconds(delay);
        // Cleared before ActionEnd so the finished coroutine is not stopped later.
        ieActionItem = null;
        ActionEnd();
    }

    void ActionEnd() {
        // Spends the required tool first, then restores the person, reports the action id and
        // frees the item; the state stays Action.
        SpendTool();
        if (person != null && persParent != null) {
            person.transform.SetParent(persParent);
            person.transform.localPosition = persPos;
        }
        if (person != null) {
            person.gameObject.SetActive(showPersOnComplete);
            person.SetStun(false);
        }
        if (onComplete != null) {
            onComplete(person, action.id);
        }
        busy = false;
    }
    //--------------------------------
    bool IsReady() {
        // True when every id in required_ids is completed; a missing action or an empty list
        // counts as ready.
        if (action != null && action.required_ids != null && action.required_ids.Count > 0) {
            foreach(string id in action.required_ids) {
                bool complete = ACCOUNT.IsActionCompleted(id);
                if (!complete) {
                    return false;
                }
            }
        }
        return true;
    }
    //--------------------------------
    // Fail
    void StartFail() {
        busy = true;
        SetAction(ActionType.Fail);
        playAudio(GetOnFailAudio());
        // With a positive duration, the item timer ends directly in FailEnd and the person's fail
        // state is skipped. With zero or less (e.g. failDuration -1, clamped to 0),
        // StartFailPerson runs instead.
        float dur = Mathf.Max(0f, failDuration);
        if (dur > 0f) {
            ieActionItem = IEFailStart(dur);
            StartCoroutine(ieActionItem);
        } else {
            StartFailPerson();
        }
    }
    
    /// <summary>
    /// Plays the person's FAIL state for its failDuration before FailEnd; with no person or no
    /// positive duration, the fail ends at once.
    /// </summary>
    void StartFailPerson() {
        busy = true;
        if (person != null && person.failDuration > 0f) {
            person.SetState(Person.State.FAIL, true);
            ieActionItem = IEFailStart(person.failDuration);
            Debug.Log(person.failDuration);
            StartCoroutine(ieActionItem);
        } else {
            FailEnd();
        }
    }
    IEnumerator IEFailStart(float delay) {
        yield return new WaitForSeconds(delay);
        ieActionItem = null;
        FailEnd();
    }
    /// <summary>
    /// Reports null as the id, which marks a failure for the callback, and returns the item to
    /// Idle.
    /// </summary>
    void FailEnd() {
        if (person != null && persParent != null) {
            person.transform.SetParent(persParent);
            person.transform.localPosition = persPos;
        }
        if (person != null) {
            // An active person stays active; showPersOnComplete decides only for a person hidden
            // earlier, e.g. by persHide.
            if (!person.gameObject.activeSelf) {
                person.gameObject.SetActive(showPersOnComplete);
            }
            person.SetStun(false);
        }
        if (onComplete != null) {
            onComplete(person, null);
        }
        SetAction(ActionType.Idle);
        busy = false;
    }
    IEnumerator IEHidePers(float delay) {
        yield return new WaitForSeconds(delay);
        // Callers start this only when persHide is set, so the person ends inactive.
        person.gameObject.SetActive(!persHide);
    }
    //--------------------------------
    void SpendTool() {
        // Removes the action's required tool from the account and saves; an action with the tool
        // NONE leaves the account untouched.
        if ((action != null) && (action.required_tool != ToolType.NONE)) {
            ACCOUNT.RemoveTool(action.required_tool);
            ACCOUNT.Save();
        }
    }

    /// <summary>
    /// True only when done_on_ids exists and each non-null id in it is completed. A null list or a
    /// missing action gives false, and an empty list gives true; the tool argument is not read.
    /// </summary>
    public bool CanAutoDone(ToolType tool) {
        if (action == null) {
            return false;
        }
        if (action.done_on_ids != null) {
            foreach(var aid in action.done_on_ids) {
                if (aid != null) {
                    if (!ACCOUNT.IsActionCompleted(aid)) {
                        return false;
                    }
                }
            }
        } else {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Works like CanAutoDone over activate_on_ids, but a null list falls back to the record's
    /// activate_on_ready flag.
    /// </summary>
    public bool CanAutoActivate(Person person, ToolType tool) {
        if (action == null) {
            return false;
        }
        if (action.activate_on_ids != null) {
            foreach(var aid in action.activate_on_ids) {
                if (aid != null) {
                    if (!ACCOUNT.IsActionCompleted(aid)) {
                        return false;
                    }
                }
            }
        } else {
            return action.activate_on_ready;
        }
        return true;
    }

    public bool CanActivate(Person person, ToolType tool) {
        if (!IsReady()) {
            return false;
        }
        // Unknown accepts any person, null included. Otherwise the person must match the type; the
        // one exception is Nobody with a null person, which returns true before the tool check.
        if (persType != Person.PersType.Unknown) {
            if (person == null || person.type != persType) {
                if ((persType == Person.PersType.Nobody) && (person == null)) {
                    return true;
                } else {
                    return false;
                }
            }
        }
        if (action != null) {
            // NONE needs no tool; any other requirement must equal the offered tool exactly.
            if ((action.required_tool != ToolType.NONE) && (action.required_tool != tool)) {
                return false;
            }
        }
        return true;
    }

    public void Activate(Person person, ToolType tool, System.Action<Person, string> onComplete) {
        bool ready = CanActivate(person, tool);
        // A busy item answers at once with a failure and keeps its current run, person and
        // callback.
        if(busy) {
            if (onComplete != null) {
                onComplete(person, null);
            }
            return;
        }
        // Success path: stun the person, optionally hide it, switch its mode, then run the timed
        // action.
        if (isAvailable && ready) {
            this.person = person;
            this.onComplete = onComplete;
            if (person != null) {
                person.SetStun(true);
                if (persHide && actionDuration > 0) {
                    StartCoroutine(IEHidePers(0.1f));
                }
                person.SetMode(persMode);
            }
            StartAction();
        } else {
            // The person and callback are stored on the fail path too, because FailEnd reports
            // through them.
            this.person = person;
            this.onComplete = onComplete;
            //fail
            if ((persFailType == Person.PersType.Unknown) || (person != null && person.type == persFailType)) {
                if (person != null && persHide && failDuration > 0) {
                    StartCoroutine(IEHidePers(0.1f));
                }
                if (person != null) {
                    person.SetStun(true);
                    person.SetMode(persFailMode);
                }
                StartFail();
            } else {
                StartFailPerson();
            }
        }
    }
    
    /// <summary>
    /// Marks the item Done without a timer, tool spending or a change to busy, and reports the id
    /// with no person.
    /// </summary>
    public void SetDone(System.Action<Person, string> onComplete) {
        SetAction(ActionType.Done);
        if (onComplete != null) {
            onComplete(null, action.id);
        }
    }

    /// <summary>
    /// World position of the BoxCollider centre, or of the object origin when there is no collider.
    /// The local centre is read once, so later collider changes are not seen.
    /// </summary>
    public Vector3 GetCore() {
        if (!core_ready) {
            BoxCollider box = GetComponent<BoxCollider>();
            if (box != null) {
                core = box.center;
            } else {
                core = Vector3.zero;
            }
            core_ready = true;
        }
        return transform.TransformPoint(core);
    }
}
