/*
 * Forwards strings to four LocalizedText fields through write-only properties;
 * GUIState_TrackEditor.UpdateFeedback sets all four every frame, so each field must be assigned in
 * the inspector.
 */
using UnityEngine;

public class TrackEditorFeedback : MonoBehaviour 
{
	[SerializeField]
	LocalizedText _modeText;
	[SerializeField]
	LocalizedText _attachmentText;
	[SerializeField]
	LocalizedText _allAttachmentText;
	[SerializeField]
	LocalizedText _selectedSpecialShape;

	public string modeText
	{
		set
		{
			_modeText.staticText = value;
		}
	}
	
	public string attachmentText
	{
		set
		{
			_attachmentText.staticText = value;
		}
	}
	
	public string allAttachmentText
	{
		set
		{
			_allAttachmentText.staticText = value;
		}
	}

    public string selectedSpecialShape
    {
        set
        {
            _selectedSpecialShape.staticText = value;
        }
    }
}
