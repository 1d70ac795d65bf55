/*
 * Runs the local splitscreen lobby, where up to four input devices join by pressing MenuOk and
 * leave with MenuBack. Joined devices live in a four-entry slot array: Join fills the first gap,
 * and Leave keeps the array packed at the front, so slot order is join order. RefreshButtons
 * redraws the slot icons and connecting lines from that array and from whether the join item is
 * selected, while Update moves each icon with its device's horizontal stick. Device events are
 * subscribed on entry and removed on exit, and the start action hands the joined devices, in slot
 * order, to the race entry state.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIState_MenuPlaySplitscreen : GUIState
{
    public GUIItem slotIconLeftTop;
    public GUIItem slotIconLeftBottom;
    public GUIItem slotIconRightTop;
    public GUIItem slotIconRightBottom;
    
    public GameObject lineTop;
    public GameObject lineBottom;
    
    public GUIItem joinItem;

    /// <summary>
    /// Icons in slot order, filled in Awake: index 0 is left top, 1 left bottom, 2 right top and 3
    /// right bottom.
    /// </summary>
    private GUIItem[] slotIcons;
    /// <summary>
    /// Joined devices, where null means a free slot. Indices match slotIcons.
    /// </summary>
    InputDevice[] slots = new InputDevice[4];
    
    private void Awake()
    {
        slotIcons = new GUIItem[] { slotIconLeftTop, slotIconLeftBottom, slotIconRightTop, slotIconRightBottom };
    }
    
    #region State
    
    public override void OnEnterState(ObjectFSMState previousState)
    {
        // Back leaves the lobby only once nobody is joined; while devices are joined, their
        // MenuBack presses are handled in Update as leaving.
        SetBackAction(() =>
        {
            if (GetJoinedCount() == 0)
            {
                fsm.SetState<GUIState_MenuPlay>();
            }
        });
        
        InputManager.OnDeviceAdded += OnDeviceAdded;
        InputManager.OnDeviceRemoved += OnDeviceRemoved;
        InputManager.useDisabledDevices = true;
        
        // Slots are cleared on every entry, so no device stays joined from an earlier visit.
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = null;
        }
        
        RefreshButtons();
        
        Display.gui.SelectItem(defaultSelectedItem, SelectDirection.None);
        
        base.OnEnterState(previousState);
    }
    
    public override void OnExitState(ObjectFSMState nextState)
    {
        base.OnExitState(nextState);
        
        InputManager.OnDeviceAdded -= OnDeviceAdded;
        InputManager.OnDeviceRemoved -= OnDeviceRemoved;
        InputManager.useDisabledDevices = false;
    }
    
    public override void Update()
    {
        base.Update();

        // update horizontal joystick movement
        for (int i = 0; i < slots.Length; i++)
        {
            // Only the icon's content sprite is offset, not the slot itself, so the column layout
            // set by RefreshButtons is kept. An axis value of 1 moves the sprite by 16 pixels,
            // converted to GUI units.
            Vector3 pos = slotIcons[i].contentSprite.transform.localPosition;
            
            if (slots[i] != null)
            {
                pos.x = GUICamera.PixelsToGUI(slots[i].GetAxisRaw(AxisType.Horizontal) * 16);
            }
            else
            {
                pos.x = 0;
            }

            slotIcons[i].contentSprite.transform.localPosition = pos;
        }
        
        foreach (InputDevice device in InputManager.inputDevices)
        {
            // A device joins only if it is not already in a slot and a free slot exists.
            if (device.GetButtonDown(ButtonType.MenuOk) &&
                System.Array.IndexOf(slots, device) == -1 &&
                GetJoinedCount() < slots.Length)
            {
                Join(device);
            }
            
            if (device.GetButtonDown(ButtonType.MenuBack) &&
                System.Array.IndexOf(slots, device) != -1)
            {
                Leave(device);
                // After a leave, the start item may be hidden because too few devices remain, so
                // selection returns to the join item.
                Display.gui.SelectItem(joinItem, SelectDirection.None);
            }
        }
        
        UpdateStartButton();
    }
    
    #endregion
    
    #region Items

    [Signal]
    private void OnItemPressed_Join()
    {
    }
    
    [Signal]
    private void OnItemSelected_Join()
    {
        RefreshButtons();
    }
    
    [Signal]
    private void OnItemDeselected_Join()
    {
        RefreshButtons();
    }
    
    [Signal]
    private void OnItemPressed_Start()
    {
        // Because Leave keeps the slots packed, this list follows join order.
        List<InputDevice> joinedDevices = new List<InputDevice>();
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null)
            {
                joinedDevices.Add(slots[i]);
            }
        }
    
        // The coroutine is started on the new race entry state through the callback, which
        // receives that state.
        fsm.SetState<GUIState_MenuEnterRace>((ObjectFSMState obj) =>
        {
            (obj as GUIState_MenuEnterRace).StartCoroutine((obj as GUIState_MenuEnterRace).StartSplitscreenGame_Coroutine(joinedDevices));
        } );
    }
    
    #endregion
    
    void OnDeviceAdded(InputDevice device)
    {
        RefreshButtons();
    }
    
    void OnDeviceRemoved(InputDevice device)
    {
        // Removal of a device that never joined is ignored.
        if (System.Array.IndexOf(slots, device) != -1)
        {
            Leave(device);
        }
    }
    
    void Join(InputDevice device)
    {
        Debug.Log(Console.Format(ConsoleMessageType.Gui, "Player with device '{0}' joined", device));

        // Takes the first free slot; the caller has already checked that one exists.
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] == null)
            {
                slots[i] = device;
                break;
            }
        }

        // With all four slots filled there is nothing left to join, so selection moves to the item
        // below join, which is the item UpdateStartButton shows or hides.
        if (GetJoinedCount() == slots.Length)
        {
            Display.gui.SelectItem(joinItem.nextItemDown, SelectDirection.None);
        }
        
        RefreshButtons();
    }
    
    void Leave(InputDevice device)
    {
        Debug.Log(Console.Format(ConsoleMessageType.Gui, "Player with device '{0}' left", device));

        for(int i = 0; i < slots.Length; i++)
        {
            // Clears every slot that holds this device.
            if (slots[i] == device)
            {
                slots[i] = null;
            }
        }
        
        // Packs the remaining devices to the front in their old order. For example, [A, B, C,
        // empty] with B leaving becomes [A, empty, C, empty] and then [A, C, empty, empty].
        InputDevice[] temp = new InputDevice[slots.Length];
        int newIndex = 0;
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null)
            {
                temp[newIndex] = slots[i];
                newIndex++;
            }
        }
        System.Array.Copy(temp, slots, slots.Length);

        RefreshButtons();
    }
    
    void RefreshButtons()
    {
        // joined counts every icon shown, including the join placeholder. firstEmptyIndex makes
        // only the first free slot show that placeholder, and only while the join item is
        // selected.
        int joined = 0;
        int firstEmptyIndex = -1;
        
        for (int i = 0; i < slots.Length; i++)
        {
            string spriteName = null;
            if (slots[i] != null)
            {
                spriteName = slots[i].config.iconSprite;
            }
            else if (firstEmptyIndex == -1 && joinItem.isSelected)
            {
                firstEmptyIndex = i;
                spriteName = "icon_join";
            }
            
            if (spriteName != null)
            {
                slotIcons[i].contentSprite.SetSprite(spriteName);
                joined++;
            }
                
            // A slot with neither a device nor the placeholder hides its sprite.
            slotIcons[i].contentSprite.gameObject.SetActive(spriteName != null);
            slotIcons[i].pulsate = false;
        }
        
        bool emptyFoundSelected = joinItem.isSelected;
        
        Vector3 pos = slotIcons[0].transform.localPosition;
        // The left column stays centred at x = 0 until a right-hand icon is needed, and then
        // mirrors the right column. For example, with two joined and join unselected, joined = 2,
        // so both left icons stay centred and both lines hide; a third device moves slot 0 to the
        // negative of slot 2's x and shows the top line.
        pos.x = joined > 2 || emptyFoundSelected ? -slotIcons[2].transform.localPosition.x : 0;
        slotIcons[0].transform.localPosition = pos;

        lineTop.SetActive(joined > 2 || emptyFoundSelected);
        
        pos = slotIcons[1].transform.localPosition;
        pos.x = joined > 3 || emptyFoundSelected ? -slotIcons[3].transform.localPosition.x : 0;
        slotIcons[1].transform.localPosition = pos;

        lineBottom.SetActive(joined > 3 || emptyFoundSelected);

        UpdateStartButton();
    }
    
    void UpdateStartButton()
    {
        // The start item shows for two or more joined devices, or for one device while LeftShift
        // is held.
        joinItem.nextItemDown.gameObject.SetActive(GetJoinedCount() > 1 || GetJoinedCount() == 1 && Input.GetKey(KeyCode.LeftShift));
    }
    
    int GetJoinedCount()
    {
        int count = 0;
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null)
            {
                count++;
            }
        }
        
        return count;
    }
}
