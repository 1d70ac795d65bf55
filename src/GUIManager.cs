/*
 * Runs menu navigation, dialogs and the loading overlay for the current ObjectFSM state. Update
 * presses the selected item on MenuOk and moves the selection each frame through
 * Display.gui.SelectItem with InputManager.selectDirection; SelectItem also remembers the last
 * item chosen inside the state and inside the active dialog. Dialogs sit in a list whose last
 * entry is the one shown and selected; closing it destroys it and shows the one below, and an
 * empty list returns the selection to the state's last item. LateUpdate eases the state's root
 * back and smaller while a dialog or loading is active, and toggles the overlay and footer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using setup;
using UnityEngine.SocialPlatforms;

public class GUIManager : MonoBehaviour
{

    public ObjectFSM fsm;


    public GameObject footer;
    public LocalizedText footerText;

    public GameObject loadingOverlay;

    public GameObject notificationDialogPrefab;
    public GameObject settingsDialogPrefab;
    public GameObject debugDialogPrefab;
    public GameObject creditsDialogPrefab;
    public GameObject helpDialogPrefab;
    public GameObject twoOptionsDialogPrefab;
    public GameObject joinIpDialogPrefab;
    public GameObject gameModeDialogPrefab;
    public GameObject practiceEndDialog;
    public GameObject practiceMedalDialog;

    public GameObject trackEditorMenuDialogPrefab;

    /// <summary>
    /// The dialog being shown; null means none, which is what IsDialogActive reports.
    /// </summary>
    public Dialog activeDialog;
    /// <summary>
    /// The last entry is the top dialog; the ones below stay in the list but hidden.
    /// </summary>
    List<Dialog> dialogQueue = new List<Dialog>();

    public GUIItem selectedItem { get; private set; }
    /// <summary>
    /// Restored when the last dialog closes and the list is empty.
    /// </summary>
    public GUIItem lastStateSelectedItem { get; protected set; }
    public GUIItem lastDialogSelectedItem { get; protected set; }

    void Start()
    {
        Screen.showCursor = false;
        
    }

    void Update()
    {
        // The press comes before navigation, so it acts on the item selected last frame.
        if (InputManager.GetButtonDown(ButtonType.MenuOk) && selectedItem)
        {
            selectedItem.Press();
        }

        // Runs every frame; with no direction the current item just stays selected.
        Display.gui.SelectItem(selectedItem, InputManager.selectDirection);
    }

    /// <summary>
    /// Show the current (top in dialog queue) dialog
    /// Animate all other states/dialogs to a "not active" state
    /// </summary>
    void LateUpdate()
    {
        // Each frame moves a share of deltaTime * 10 toward the target. With a dialog or loading,
        // the target is ViewportPointToGUI(0.5, 0.5, 10), which is GUI (0, 0, 10): the center,
        // pushed 10 along z, at three quarters of the scale.
        fsm.currentState.gameObject.transform.position = Vector3.Lerp(fsm.currentState.gameObject.transform.position, 
            !IsLoading && !IsDialogActive ? Vector3.zero : GUICamera.ViewportPointToGUI(new Vector3(0.5f, 0.5f, 10f)), Time.deltaTime * 10);
        fsm.currentState.gameObject.transform.localScale = Vector3.Lerp(fsm.currentState.gameObject.transform.localScale,
            !IsLoading && !IsDialogActive ? Vector3.one : Vector3.one * 0.75f, Time.deltaTime * 10);

        // The overlay stays hidden while a dialog is up, even during loading.
        loadingOverlay.SetActive(IsLoading & !IsDialogActive);

		footer.SetActive(!loadingOverlay.activeSelf && (fsm.currentState as GUIState).showFooter);
    }

    #region item selection
    /// <summary>
    /// Moves from currentItem in the given direction. The target must exist, be selectable and be
    /// active in the hierarchy; a pressOnSelect target is pressed and the selection stays put. A
    /// null currentItem clears the selection. Returns the resulting selection.
    /// </summary>
    public GUIItem SelectItem(GUIItem currentItem, SelectDirection selectDirection = SelectDirection.None)
    {
        if (currentItem)
        {
            GUIItem nextItem = null;
            switch (selectDirection)
            {
                case SelectDirection.Right:
                    nextItem = currentItem.nextItemRight;
                    break;
                case SelectDirection.Left:
                    nextItem = currentItem.nextItemLeft;
                    break;
                case SelectDirection.Up:
                    nextItem = currentItem.nextItemUp;
                    break;
                case SelectDirection.Down:
                    nextItem = currentItem.nextItemDown;
                    break;
                case SelectDirection.None:
                    // With no direction the item is its own target, so a pressOnSelect item passed
                    // here is pressed.
                    nextItem = currentItem;
                    break;
            }

            if (nextItem && nextItem.isSelectable && nextItem.gameObject.activeInHierarchy)
            {
                if (nextItem.pressOnSelect)
                {
                    nextItem.Press();
                }
                else
                {
                    currentItem = nextItem;
                }
            }
        }

        // The old item is deselected before the new one is selected, so the footer is cleared
        // before the new item sets its text.
        if (currentItem != selectedItem)
        {
            if (selectedItem)
            {
                selectedItem.OnDeselect();
            }
            selectedItem = currentItem;
            if (selectedItem)
            {
                selectedItem.OnSelect();
            }
        }

        if (selectedItem)
        {
            // An item is remembered by where it sits: under the state's root, under the active
            // dialog, or neither.
            if (selectedItem.transform.IsChildOf(fsm.currentState.transform))
            {
                lastStateSelectedItem = selectedItem;
                (fsm.currentState as GUIState).lastSelectedItem = lastStateSelectedItem;
            }
            else if (activeDialog && selectedItem.transform.IsChildOf(activeDialog.transform))
            {
                lastDialogSelectedItem = selectedItem;
            }
        }
        else
        {
            lastStateSelectedItem = null;
            lastDialogSelectedItem = null;
        }
        return selectedItem;
    }
    #endregion item selection

    #region loading
    public bool IsLoading
    {
        get;
        private set;
    }

    public void SetLoading(bool isLoading, string message = "gui/loading", params string[] messageArgs)
    {
        IsLoading = isLoading;
        // The true argument includes inactive children, so the overlay's first LocalizedText gets
        // the message even while hidden.
        loadingOverlay.GetComponentsInChildren<LocalizedText>(true)[0].stringId = message;
        loadingOverlay.GetComponentsInChildren<LocalizedText>(true)[0].args = messageArgs;
    }
    #endregion loading

    #region dialogs
    public bool IsDialogActive
    {
        get
        {
            return activeDialog != null;
        }
    }

    public Dialog ShowInstantiatedDialog(Dialog dialogInstance)
    {
        // The dialog stays hidden until ActivateLastDialog shows it as the top entry.
        dialogInstance.transform.localPosition = Vector3.zero;
        dialogInstance.transform.rotation = Quaternion.identity;
        dialogInstance.gameObject.SetActive(false);

        dialogQueue.Add(dialogInstance);
        // Closing destroys the dialog and reactivates the next on the stack at the end of the
        // frame, after this close has finished. Added once, not each time the dialog is shown again.
        dialogInstance.OnClose += () =>
        {
            Destroy(dialogInstance.gameObject);
            activeDialog = null;
            this.DoActionAtEndOfFrame(() => ActivateLastDialog());
            dialogQueue.Remove(dialogInstance);  
        };
        ActivateLastDialog();

        return dialogInstance;
    }

    void ActivateLastDialog()
    {
        // With no dialogs left, the selection returns to the state's last item.
        if (dialogQueue.Count == 0)
        {
            activeDialog = null;

            Display.gui.SelectItem(lastStateSelectedItem);
            return;
        }
        Dialog dialog = dialogQueue[dialogQueue.Count-1];
        dialog.gameObject.SetActive(true);

        // The previous dialog is hidden but stays listed: show A and then B, and A is hidden;
        // close B, and A is shown again at the end of that frame.
        if (activeDialog)
        {
            activeDialog.gameObject.SetActive(false);
        }
        activeDialog = dialog;
        Display.gui.SelectItem(dialog.defaultSelectedItem);

        Debug.Log(Console.Format(ConsoleMessageType.Gui, "Show Dialog: {0}", dialog));
    }

    public void CloseAllDialogs()
    {
        for (int i = 0; i < dialogQueue.Count; i++)
        {
            dialogQueue[i].Close();
        }
        activeDialog = null;
    }

    /// <summary>
    /// Instanciate a dialog, given the prefab
    /// </summary>
    public Dialog ShowDialogFromPrefab(GameObject dialogPrefab)
    {
        // The prefab needs a Dialog component on its root object.
        GameObject obj = Instantiate(dialogPrefab) as GameObject;
        Dialog dialog = obj.GetComponent<Dialog>();
        ShowInstantiatedDialog(dialog);
        return dialog;
    }

    public NotificationDialog ShowNotificationDialog()
    {
        return ShowDialogFromPrefab(notificationDialogPrefab).GetComponent<NotificationDialog>();
    }

    public TwoOptionsDialog ShowTwoOptionsDialog()
    {
        return ShowDialogFromPrefab(twoOptionsDialogPrefab).GetComponent<TwoOptionsDialog>();
    }
    #endregion dialogs
}
