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

	/// <summary>
	/// Invoke passes an argument of argumentType; a method's parameter is matched against the
	/// argument itself, since copies made by Instantiate hold only target and method.
	/// </summary>
	public Signal(System.Type argumentType) {
	}

	public void Invoke(object argument) {
		if(!target || string.IsNullOrEmpty(method)) {
			return;
		}

		foreach(MonoBehaviour component in target.GetComponents<MonoBehaviour>()) {
			for(System.Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType) {
				MethodInfo info = System.Array.Find(type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly), m => m.Name == method && m.IsDefined(typeof(SignalAttribute), true));
				if(info != null) {
					ParameterInfo[] parameters = info.GetParameters();
					if(parameters.Length == 0) {
						info.Invoke(component, null);
					} else if(parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(argument)) {
						info.Invoke(component, new object[] { argument });
					}
					return;
				}
			}
		}
		Debug.LogWarning(Console.Format(ConsoleMessageType.Gui, "No [Signal] method '{0}' on {1}", method, target.name));
	}
}
