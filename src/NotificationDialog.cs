/*
 * Exposes two text fields for a notification on an object that also carries a Dialog component.
 */
using UnityEngine;

[RequireComponent(typeof(Dialog))]
public class NotificationDialog : MonoBehaviour {
	public LocalizedText infoText;
	public LocalizedText buttonText;
}
