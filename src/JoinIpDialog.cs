/*
 * A dialog for typing a server address: digits, dots and colons, up to 21 characters. Connect is
 * accepted only for an address that NetworkUtils considers valid, and it hands off to the
 * enter-race menu state to connect.
 */
using UnityEngine;

[RequireComponent(typeof(Dialog))]
public class JoinIpDialog : MonoBehaviour {
    public LocalizedText feedbackField;
    public LocalizedText ipField;
    public GUIItem connectItem;
    /// <summary>
    /// Set by a Connect attempt and used to decide when to show the invalid-address message.
    /// </summary>
    bool tryingToConnect = false;
    string address = string.Empty;
    int ipSize = 21;
    
    void Update() {
        // Reads the characters typed this frame directly from the keyboard.
        string inputstr = Input.inputString;
        foreach(char c in inputstr) {
            string cstr = c + "";
            
            int number;
            // Accepts single digits, dots and colons, and ignores every other character.
            if(int.TryParse(cstr, out number) || cstr == "." || cstr == ":") {
                AddToIP(cstr);
            } else if (c == 8)
            {
                address = RemoveLastChar(address);
            }
        }
        
        ipField.staticText = address;
        
        // Clears the flag once the address becomes valid, so the message does not come back
        // without a new attempt.
        if(tryingToConnect && NetworkUtils.IsValidAddress(address)) {
            tryingToConnect = false;
        }
        
        // The warning appears only after a failed Connect and lasts until the address is fixed.
        if(tryingToConnect && !NetworkUtils.IsValidAddress(address)) {
            feedbackField.stringId = "dialog/joinip/invalid_address";
        } else {
            feedbackField.stringId = string.Empty;
        }
        
        if(InputManager.GetButtonDown(ButtonType.MenuBack))
            Close();
    }
    
    string RemoveLastChar(string s) {
        if(s.Length > 0)
            s = s.Substring(0, s.Length - 1);
        
        return s;
    }
    
    void AddToIP(string s) {
        address += s;
        // Cuts off anything beyond ipSize characters.
        address = address.Length > ipSize ? address.Substring(0, ipSize) : address;
    }
    
    [Signal]
	void Connect() {
        // Set before validation, so an invalid address turns the warning on in Update.
        tryingToConnect = true;
        
        if(!NetworkUtils.IsValidAddress(address))
            return;
        
        GetComponent<Dialog>().Close();
        // The connect coroutine runs on the new state object, which lets it outlive this dialog.
        var state = Display.gui.fsm.SetState<GUIState_MenuEnterRace>();
        state.StartCoroutine(state.Connect_Coroutine(address));
    }
    
    [Signal]
    void Close() {
        GetComponent<Dialog>().Close();
    }
}
