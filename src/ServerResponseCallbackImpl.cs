/*
 * Callback contracts for a server exchange: a response carrying a DATAPOOL, an error, or a retry
 * in progress, as separate interfaces or one combined interface.
 */
using UnityEngine.EventSystems;

public interface IServerResponseCallback {
	void OnServerResponse(DATAPOOL datapool);
}

public interface IServerResponseErrorCallback {
	void OnServerResponseError();
}

public interface IServerErrorRetryingCallback {
	void OnServerErrorRetrying();
}

public interface IServerResposeCallback {
	void OnServerResponse(DATAPOOL datapool);
	void OnServerResponseError();
	void OnServerErrorRetrying();
}

/// <summary>
/// Extends IEventSystemHandler, so Unity's ExecuteEvents can deliver OnReceiveResponse to
/// components that implement it.
/// </summary>
public interface IReceiveResponse : IEventSystemHandler {
	void OnReceiveResponse(DATAPOOL datapool, string filename);
}
