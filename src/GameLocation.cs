/*
 * Runs one playable location: it places and enables the characters on entry, turns a touch release
 * into a walk toward a tapped item, and activates that item when the walk ends. Selection state
 * (itemSelected, itemSelectedPerson, toolSelected, busyAction) is filled by UseAction, used by
 * OnPersonGoComplete and cleared by OnItemActionComplete. A completed action grants awards,
 * refreshes the items, and may enable another character or leave for a gate scene or a video
 * scene. It then re-runs CheckAutoItems so chained automatic actions fire one at a time. Each
 * frame, touch handling and the camera follow the active character.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameLocation : Game
{
    /// <summary>
    /// Set in Init to the running location; each newly initialised location overwrites it.
    /// </summary>
    public static GameLocation Instance;

	public List<Person> persons;
    public List<ItemAction> items;

    public Camera viewCam;
    public AudioSet audioSteps;

    /// <summary>
    /// Chosen by the latest UseAction together with the character sent and the tool; all three are
    /// reset in OnItemActionComplete.
    /// </summary>
    ItemAction itemSelected;
    Person itemSelectedPerson;
    ToolType toolSelected;

    /// <summary>
    /// Previous frame's touch point, or TouchObject.NULL_VECTOR2 when there was none; a touch is
    /// acted on only on the frame it disappears.
    /// </summary>
    Vector2 lastTouchPos = TouchObject.NULL_VECTOR2;
    bool busyAction;
    /// <summary>
    /// Set by OnTouchTool; while set, UpdateTouch ignores touch releases. UseAction clears it.
    /// </summary>
    bool locked;

    /// <summary>
    /// Location width in world units; the camera scrolls only when the visible width is smaller.
    /// </summary>
    public float locationWidth = 1024;

	/// <summary>
	/// First non-null character whose IsActive is true, or null; touch, camera and the public
	/// UseAction all act through it.
	/// </summary>
	private Person GetActivePers()
	{
		if (persons != null) foreach (Person person in persons) 
			{
				if (person != null && person.IsActive()) return person;
			}
		return null;
	}
	protected override void Init()
	{
        Instance = this;

        // When arriving from another location, the item whose action gates back to that location
        // becomes the spawn point.
        ItemAction action = Game.prevLocation!=null ? GetActionByLocationId(Game.prevLocation.id) : null;

        foreach (Person person in persons)
        {
            if (person != null)
            {
				bool enabled = ACCOUNT.IsPersEnabled(person.type);

                // Stunned characters keep their mode and position, but are still shown if the
                // account enables them.
                if (!person.IsStunned() && enabled)
                {
                    person.SetMode(Person.Mode.Front);
                    person.SetState(Person.State.IDLE);

                    // Without a gate item, or when GetNode returns null, characters keep their
                    // scene position.
                    Node node = action != null ? person.route.GetNode(action.transform.position) : null;
                    if (node != null) 
                    {
                        person.transform.position = node.point;
                    }
                }

                person.gameObject.SetActive(enabled);
            }
        }

        // Starts at most one automatic action right on entry.
        CheckAutoItems();

        if (Game.currLocation != null)
        {
            ACCOUNT.SetCurrentLocationId(Game.currLocation.id);
            ACCOUNT.Save();
        }
    }

    public bool HasPers(Person.PersType persType)
    {
        if (persons != null) foreach (Person pers in persons) 
        {
            if (pers != null && pers.type == persType) return true;
        }
        return false;
    }

    /// <summary>
    /// Starts at most one pending automatic action per call. It first tries items that can complete
    /// on their own with no tool, and otherwise items that can start themselves with no character.
    /// Busy items and actions already completed on the account are skipped. Both paths report to
    /// OnItemActionComplete, which calls this again, so a chain of automatic actions runs step by
    /// step.
    /// </summary>
    void CheckAutoItems()
    {
        if (items != null && items.Count > 0) 
        {
            foreach (ItemAction item in items) 
            {
                if (item != null && !item.IsBusy() && !ACCOUNT.IsActionCompleted(item.action_id))
                {
                    if (item.CanAutoDone(ToolType.NONE))
                    {
                        item.SetDone(OnItemActionComplete);
                        return;
                    }
                }
            }
            // Reached only when no item was auto-completed in the first pass.
            foreach (ItemAction item in items) 
            {
                if (item != null && !item.IsBusy() && !ACCOUNT.IsActionCompleted(item.action_id))
                {
                    if (item.CanAutoActivate(null, ToolType.NONE))
                    {
                        item.Activate(null, ToolType.NONE, OnItemActionComplete);
                        return;
                    }
                }
            }
        }
    }

	protected override void StartGame()
	{
        CheckPersSelected();
    }
    void CheckPersSelected()
    {
        if (Interface.Instance!=null && Interface.Instance.buttonsPers!=null)
        {
            Interface.Instance.CheckButtonsPers();
            // Only the first selected button counts.
            foreach (ButtonPerson bp in Interface.Instance.buttonsPers) 
            {
                if (bp!=null && bp.IsSelected()) 
                {
                    OnPerson(bp.persType);
                    break;
                }
            }
        }
    }

	/// <summary>
	/// Activates the character of persType and deactivates every other; if no character has that
	/// type, all are deactivated.
	/// </summary>
	public void OnPerson(Person.PersType persType)
	{
		foreach (Person pers in persons) 
		{
            if (pers != null)
            {
                pers.Activate(pers.type == persType);
            }
		}
	}

    /// <summary>
    /// Returns the item whose recorded action has gate_location_id equal to the given id, or null
    /// if none does.
    /// </summary>
    ItemAction GetActionByLocationId(string location_id)
    {
        if (items != null && items.Count > 0)
        {
            foreach(ItemAction it in items) 
            {
                if (it != null) 
                {
                    RecordAction action = ACTIONS.GetAction(it.action_id);
                    if (action != null && action.gate_location_id == location_id) return it;
                }
            }
        }
        return null;
    }

    Person GetPerson(Person.PersType personType)
    {
        if (persons != null) foreach (Person pers in persons) 
        {
            if (pers != null && pers.type == personType) return pers;
        }
        return null;
    }

    ItemAction GetItemAction(string action_id)
    {
        if (items != null) foreach (ItemAction it in items) 
        {
            if (it != null && it.action_id == action_id) return it;
        }
        return null;
    }

    /// <summary>
    /// If the walker is the character sent to the selected item, the item is activated with the
    /// chosen tool. Characters moved aside by CheckPersFollow, or a walk to bare ground, only turn
    /// to face front.
    /// </summary>
    void OnPersonGoComplete(Person person) 
    {
        if (itemSelected != null && person == itemSelectedPerson) 
        {
            busyAction = true;
            itemSelected.Activate(person, toolSelected, OnItemActionComplete);
        }
        else if (person != null)
        {
            person.SetMode(Person.Mode.Front);
        }
	}

    /// <summary>
    /// With an id, it marks the action completed, grants its tools and money, saves, and refreshes
    /// every item. A gate action closes this scene toward the gate's scene. Otherwise the actor
    /// takes the item's pose, and a character named by the record is enabled beside the item. A
    /// video name then closes to the video scene. In every case the selection is cleared and
    /// CheckAutoItems runs again.
    /// </summary>
    void OnItemActionComplete(Person person, string action_id)
    {
        if (action_id != null)
        {
            // Checked before AddActionCompleted, so this call happens only on the first completion
            // of an id.
            if (!ACCOUNT.IsActionCompleted(action_id)) FLURRY.ActionComplete(action_id);
            ACCOUNT.AddActionCompleted(action_id);

            RecordAction action = ACTIONS.GetAction(action_id);

            // 1) add tools, money
            if (action != null)
            {
                if (action.award_tools != null)
                {
                    ACCOUNT.AddTool(action.award_tools);
                }
                if (action.award != null)
                {
                    ACCOUNT.AddMoney(action.award);
                }
            }
            // Saved before any scene change below.
            ACCOUNT.Save();

            // 2) redraw non-locked items
            foreach (ItemAction it in items)
            {
                if (it != null) it.CheckState();
            }

            // 3) check location gate
            if (action != null && action.gate_location_id != null)
            {
                // 3) open gate
                RecordLocation gate = LOCATIONS.GetRecordLocation(action.gate_location_id);

                if (gate != null)
                {
                    // Gate actions skip steps 4 and 5.
                    Close(gate.scene_name);
                }
            }
            else
            {
                // 4) set person mode

                ItemAction item = GetItemAction(action_id);

                if (person != null)
                {
                    person.SetMode(item != null ? item.persMode : Person.Mode.Front);
                    person.SetState(Person.State.IDLE);
                }

                // 5) enable another person

                if (action != null && action.enabled_pers_type != Person.PersType.NONE)
                {
                    Person another_person = GetPerson(action.enabled_pers_type);

                    if (another_person!=null)
                    {
                        // The new character appears on its own route's node for the item's
                        // position.
                        if (item!=null) another_person.transform.position = another_person.route.GetNode(item.transform.position).point;

                        another_person.gameObject.SetActive(true);

                        another_person.SetMode(item != null ? item.persEnabledMode : Person.Mode.Front);
                        another_person.SetState(Person.State.IDLE);

                        // Refreshes the character buttons so the new character can be selected.
                        Interface.Instance.CheckButtonsPers();
                    }
                }
            }

            // 6) play video
            if (action != null && !string.IsNullOrEmpty(action.video_file_name))
            {
                // Static hand-off read by GameVideo.Init in the next scene.
                GameVideo.videoFileName = action.video_file_name;
                Close("video");
            }
        }
        else if (person != null)
        {
            // A null action id means the activation ended without completing; the character only
            // returns to idle.
            person.SetState(Person.State.IDLE);
        }
        
        busyAction = false;
		itemSelected = null;
        itemSelectedPerson = null;
        toolSelected = ToolType.NONE;

        Debug.Log("OnItemActionComplete: action="+action_id);

		Interface.Check();
        CheckAutoItems();
    }

	/// <summary>
	/// Locks touch-release handling until the next UseAction.
	/// </summary>
	public void OnTouchTool()
	{
		locked = true;
	}

    public void UseAction(ItemAction action, ToolType tool, Vector3 pos)
    {
        UseAction(GetActivePers(), action, tool, pos);
    }
	/// <summary>
	/// With no item given, the screen point of pos is hit-tested against the items, and a hit item
	/// replaces pos with its position. A touch on any other object is dropped and resets touch
	/// state. Otherwise the character walks to the item's point for its type, or to pos, after
	/// moving the other characters aside.
	/// </summary>
	private void UseAction(Person person, ItemAction action, ToolType tool, Vector3 pos)
	{
        itemSelected = action;
        itemSelectedPerson = person;
        toolSelected = tool;

        if (itemSelected == null && items != null)
        {
            Vector3 pt = Camera.main.WorldToScreenPoint(pos);
            GameObject obj_hit = TouchObjectController.hitObject(pt);
            foreach (ItemAction ac in items) 
            {
                if (ac!=null && ac.gameObject==obj_hit) 
                {
                    itemSelected = ac;
                    break;
                }
            }
        }

		if (itemSelected != null)
		{
            pos = itemSelected.transform.position;
		}

        if (itemSelected == null)
        {
            Interface.Check();

            Vector2 pt = Camera.main.WorldToScreenPoint(pos);
            GameObject obj_hit = TouchObjectController.hitObject(pt);
            if (obj_hit != null) 
            {
                locked = false;
                lastTouchPos = TouchObject.NULL_VECTOR2;
                return;
            }
        }

		// An item may define a standing point per character type; without one the walk targets the
		// item's position.
		ItemActionPoint point = itemSelected != null ? itemSelected.GetPoint(person.type) : null;
        Vector3 pos2 = point != null ? point.point.position : pos;

        Route route = person.route;
        List<Node> nodes = route.GetPath(person.transform.position, pos2);
        if (nodes != null && nodes.Count > 0)
        {
            // Other characters start moving before this one.
            CheckPersFollow(person, nodes);

            person.GoTo(nodes, OnPersonGoComplete, audioSteps!=null ? audioSteps.clips : null);
        }

		locked = false;
        lastTouchPos = TouchObject.NULL_VECTOR2;

		if (toolSelected != ToolType.NONE)
		{
			Interface.HideBag();
		}
	}

    /// <summary>
    /// Diagonal of the BoxCollider scaled by lossyScale, or 0 without a box. Example: a size of 2×4
    /// at scale 1 gives sqrt(20)≈4.47.
    /// </summary>
    float GetPersonSize(GameObject person)
    {
        Vector2 v = Vector2.zero;
        BoxCollider box = person.GetComponent<BoxCollider>();
        if (box != null) v = box.size;
        Vector3 s = person.transform.lossyScale;
        v = new Vector2(v.x * s.x, v.y * s.y);
        return v.magnitude;
    }
    /// <summary>
    /// For each other character, it measures the horizontal distance to the walker's destination.
    /// One closer than the walker's size steps aside at once. One at least half a screen away is
    /// brought along after 1.5 s. Anyone in between stays put. Example: a 1920×1080 screen with
    /// targetHeight 768 gives a width of ≈1365, so half a screen is ≈683.
    /// </summary>
    void CheckPersFollow(Person person, List<Node> nodes)
    {
        Vector3 point = nodes[nodes.Count - 1].point;
        float size = GetPersonSize(person.gameObject);

		foreach (Person pers2 in persons) 
		{
            if (pers2 != null && pers2 != person)
            {
                float screen_width = Screen.width * Camera2D.targetHeight / Screen.height;
				float dist = Mathf.Abs(point.x - pers2.transform.position.x);
                if (dist < size || dist >= screen_width / 2)
                {
                    float delay = dist >= screen_width / 2 ? 1.5f : 0;
                    Node node = GetFreeNode(point, pers2);
                    if (node != null)
                    {
                        List<Node> nodes2 = pers2.route.GetPath(pers2.transform.position, node.point);
                        pers2.GoTo(nodes2, OnPersonGoComplete, null, delay);
                    }
                }
            }
		}
	}
    /// <summary>
    /// Among the nodes listed by the character's current node, picks the one nearest target in x/y
    /// that is still at least the character's size away; null if none qualifies.
    /// </summary>
    Node GetFreeNode(Vector3 target, Person person)
    {
        float size = GetPersonSize(person.gameObject);

        Node cnode = person.route.GetNode(person.transform.position);
        Node[] nodes = cnode.getNodeList();

        Node result = null;
        float min = float.MaxValue;
        foreach (Node node in nodes) 
        { 
            float dist = ((Vector2)target - (Vector2)node.point).magnitude;
            if (dist < min && dist >= size)
            {
                min = dist;
                result = node;
            }
        }
        return result;
    }

    /// <summary>
    /// Acts on touch release: this frame has no touch but the previous one did, so the last touch
    /// point becomes the destination. When touch is locked or the character is stunned, the action
    /// is skipped but the position is still tracked.
    /// </summary>
    void UpdateTouch(Person person)
    {
	    // get touch position

        Vector2 pos = TouchObject.getTouchPoint();

        if (!locked && person != null && !person.IsStunned())
        {
            // fetch action before use!
            if (pos == TouchObject.NULL_VECTOR2 && lastTouchPos != TouchObject.NULL_VECTOR2)
            {
                UseAction(person, null, ToolType.NONE, lastTouchPos);
            }
        }

        lastTouchPos = pos;
    }

    /// <summary>
    /// Only when the location is wider than the view, eases the camera toward the character's x,
    /// clamped by the world x of half a screen so the view stays inside ±locationWidth/2.
    /// </summary>
    void UpdateCamera(Person pers)
    {
        float view_width = TouchObject.screenToWorldX(Screen.width);

        if (view_width < locationWidth)
        {
            float screen_width_half_left = TouchObject.screenToWorldX(-Screen.width / 2f);
            float screen_width_half_right = TouchObject.screenToWorldX(Screen.width / 2f);

            Vector3 pos = viewCam.transform.position;
            pos.x = Mathf.Min(Mathf.Max(pers.transform.position.x, -locationWidth/2 - screen_width_half_left), locationWidth/2 - screen_width_half_right);
            iTween.MoveUpdate(viewCam.gameObject, pos, 2f);
        }
    }

	protected override void Update_This_Always()
	{
		// touch
		Person person = GetActivePers();
		// Touch and camera run only with an active character while TouchObject is not locked.
		if (person != null && !TouchObject.IsLocked()) 
		{
	        UpdateTouch(person);
	
	        // camera position
	        UpdateCamera(person);
	    }
	}
}
