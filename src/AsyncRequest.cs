using System;

/// <summary>
/// A request answered later through AsyncRequestManager by its uid: OnSuccess with the value, or
/// OnFailed with the error.
/// </summary>
public class AsyncRequest<T> {

	public int uid;
	public bool requiresLobbyConnection;

	public event Action<T> OnSuccess;
	public event Action<string> OnFailed;

	public void Succeed(T value) {
		if(OnSuccess != null) {
			OnSuccess(value);
		}
	}

	public void Fail(string error) {
		if(OnFailed != null) {
			OnFailed(error);
		}
	}
}
