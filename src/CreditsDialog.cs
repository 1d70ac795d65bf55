/*
 * Steps through a list of credit pages one at a time with the back or OK button, and closes the
 * dialog after the last page.
 */
using UnityEngine;
using jboy;
using System.Collections.Generic;

[RequireComponent(typeof(Dialog))]
public class CreditsDialog : MonoBehaviour {
    public List<GameObject> pages;
    int pageId = -1;

	// ---------- BASE METHODS
	void Start() {
        // pageId starts at -1, so this first call shows page 0.
        NextPage();
    }

    void Update()
    {
        if(InputManager.GetButtonDown(ButtonType.MenuBack) ||
            InputManager.GetButtonDown(ButtonType.MenuOk))
        {
            OnButtonPressedHandler();
        }
    }

    [Signal]
    void OnButtonPressedHandler() {
        // Advances while pages remain. On the last page the same press closes the dialog.
        if (pageId < pages.Count - 1)
            NextPage();
        else
            GetComponent<Dialog>().Close();
    }

    void NextPage()
    {
        pageId++;

        for(int i=0; i<pages.Count; i++) {
            // Activates only the current page and deactivates every other one.
            pages[i].SetActive(i == pageId);
        }
    }
}
