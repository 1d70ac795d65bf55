using UnityEngine;
using System.Reflection;

/// <summary>
/// Calls the [Signal] method named method on the components of target, with the argument where the
/// method takes one. Nothing happens without a target or method.
/// </summary>
[System.Serializable]
public class Signal {

	public GameObject target;
	public string method;

	private System.Type argumentType;

	public Signal(System.Type argumentType) {
		this.argumentType = argumentType;
	}

	public void Invoke(object argument) {
		if(!target || string.IsNullOrEmpty(method)) {
			return;
		}

		foreach(MonoBehaviour component in target.GetComponents<MonoBehaviour>()) {
			for(System.Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType) {
				MethodInfo info = type.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if(info != null && info.IsDefined(typeof(SignalAttribute), true)) {
					ParameterInfo[] parameters = info.GetParameters();
					if(parameters.Length == 0) {
						info.Invoke(component, null);
					} else if(parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(argumentType)) {
						info.Invoke(component, new object[] { argument });
					}
					return;
				}
			}
		}
		Debug.LogWarning(Console.Format(ConsoleMessageType.Gui, "No [Signal] method '{0}' on {1}", method, target.name));
	}
}
