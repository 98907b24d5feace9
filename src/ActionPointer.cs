/*
 * Shows a hint pointer toward the item that performs the next game-flow action, for a limited time
 * after help is activated. Start registers the first instance and starts help if the account
 * reports a positive duration. Activate sets an end time in real seconds and forces a new target
 * lookup. While that time lies ahead, Update asks CheckTarget whether to pick a new target. It
 * then places the pointer on the target's core point, or pins it to the screen edge on the
 * target's side, and mirrors it to face that way.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionPointer : MonoBehaviour {

    public static ActionPointer Instance;
    public GameObject pointer;
    public DisplayPers displayPers;
    public DisplayTool displayTool;
    public Text textLog;

    private ItemAction targetItem;
    private RecordAction targetAction;

    void Start(){
        if (Instance == null) {
            Instance = this;
        }
        float duration = ACCOUNT.GetHelpDuration();
        if (duration > 0) {
            Activate(duration);
        }
    }

    /// <summary>
    /// Negative means help is inactive. Update shows the pointer only while endTime is positive and
    /// still ahead of Time.realtimeSinceStartup, which keeps running when the time scale is zero.
    /// </summary>
    private float endTime = -1.0f;

    private RecordAction GetNextAction(string location_id){
        return GameFlow.GetNext(location_id);
    }

    /// <summary>
    /// A new target is needed when there is none, or when an action in the current location is
    /// already completed. For an action gated by another location, one is needed whenever the
    /// current location is not the action's location.
    /// </summary>
    private bool IsNextTargetRequired(){
        if (targetItem == null) {
            return true;
        }

        targetAction = ACTIONS.GetAction(targetItem.action_id);

        if (targetAction.gate_location_id == null) { //цель - в текущей локации 
            return ACCOUNT.IsActionCompleted(targetAction.id);
        } else { //цель - находиться в next локации
            string currLocId = Game.CurrLocation != null ? Game.CurrLocation.id : null;
            return  targetAction.location_id != currLocId;
        }
    }

    /// <summary>
    /// With anyway set, the check is skipped and the target is always looked up again, as Activate
    /// needs when help starts.
    /// </summary>
    private void CheckTarget(bool anyway = false){
        if (anyway || IsNextTargetRequired()){

            string currLocId = Game.CurrLocation != null ? Game.CurrLocation.id : null;
            targetAction = GetNextAction(currLocId);

            GameLocation currLocation = GameLocation.Instance;
            if (targetAction != null && currLocation != null) {
                targetItem = null;
                // Only items of GameLocation.Instance are searched, and the first match wins. An
                // action with no item here leaves targetItem null, and both displays are reset to
                // Nobody and NONE.
                foreach (ItemAction ia in currLocation.items) {
                    if (ia != null && ia.action_id == targetAction.id) {
                        targetItem = ia;
                        break;
                    }
                }
            } else {
                targetItem = null;
            }

            if (targetItem != null) {
                displayPers.Set(targetItem.persType);
                displayTool.Set(targetAction.required_tool);
            } else {
                displayPers.Set(Person.PersType.Nobody);
                displayTool.Set(ToolType.NONE);
            }
        }
    }

    void Update(){

        if (endTime > 0 && Time.realtimeSinceStartup < endTime) {

            CheckTarget();

            if (targetItem != null) {
                // A busy item keeps being tracked, but the pointer is hidden until it is free.
                pointer.SetActive(!targetItem.IsBusy());
                // Gives half the visible width in world units, scaled from Camera2D.targetHeight
                // by the screen aspect. For example, targetHeight 10 on a 1920x1080 screen gives
                // 0.5*1920*10/1080, about 8.89.
                float halfWidth = 0.5f * Screen.width * Camera2D.targetHeight / Screen.height;
                Vector3 coreTargetPos = targetItem.GetCore();
                Vector3 offsetFromCam = coreTargetPos - Camera.main.transform.position;

                coreTargetPos.z = transform.position.z;
                if (Mathf.Abs(offsetFromCam.x) < halfWidth) {
                    transform.position = coreTargetPos;
                } else {
                    float posX = Camera.main.transform.position.x + halfWidth * Mathf.Sign(offsetFromCam.x);
                    float posY = coreTargetPos.y;
                    transform.position = new Vector3(posX, posY, coreTargetPos.z);
                }

                Vector3 locS = transform.localScale;
                // Flips the pointer toward the target side. Mathf.Sign returns 1 for zero, so a
                // target straight above the camera counts as right.
                locS.x = Mathf.Sign(offsetFromCam.x);
                transform.localScale = locS;

                if (textLog != null) {
                    textLog.text = targetItem.action_id;
                }
            } else {
                pointer.SetActive(false);
                if (textLog != null) {
                    textLog.text = "NULL";
                }
            }
        } else {
            pointer.SetActive(false);
            if (textLog != null) {
                textLog.text = "NULL";
            }
        }

    }

    public void Activate(){
        float duration = ACCOUNT.GetHelpDuration();
        Activate(duration);
    }

    public void Activate(float duration){
        if (duration > 0) {
            endTime = Time.realtimeSinceStartup + duration;
            CheckTarget(true);
        }
    }
}
