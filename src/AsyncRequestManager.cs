using System.Collections.Generic;

/// <summary>
/// Hands out request ids and completes each request once, when its answer arrives. Requests that
/// require the lobby fail when the lobby connection is lost.
/// </summary>
public static class AsyncRequestManager {

	private static int nextUid = 1;
	private static Dictionary<int, object> requests = new Dictionary<int, object>();

	static AsyncRequestManager() {
		LobbyClient.OnDisconnected += () => {
			foreach(KeyValuePair<int, object> pair in new List<KeyValuePair<int, object>>(requests)) {
				if(((dynamic)pair.Value).requiresLobbyConnection) {
					RespondError(pair.Key, "disconnected");
				}
			}
		};
	}

	public static AsyncRequest<T> CreateRequest<T>() {
		AsyncRequest<T> request = new AsyncRequest<T>();
		request.uid = nextUid++;
		requests.Add(request.uid, request);
		return request;
	}

	public static void RespondSuccess<T>(int requestId, T value) {
		object request;
		if(requests.TryGetValue(requestId, out request) && requests.Remove(requestId)) {
			((AsyncRequest<T>)request).Succeed(value);
		}
	}

	public static void RespondError(int requestId, string error) {
		object request;
		if(requests.TryGetValue(requestId, out request) && requests.Remove(requestId)) {
			((dynamic)request).Fail(error);
		}
	}
}
