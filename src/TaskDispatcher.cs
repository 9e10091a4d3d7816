using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lets other threads queue callbacks that then run on the main thread from a coroutine.
/// </summary>
public class TaskDispatcher : Singleton <TaskDispatcher>
{
	#region Types

	public delegate void ResponseCallback (bool success, System.Object param);

	private struct Response
	{
		public void Call () {

			if (callback != null)
				callback(success, param);
		}
	    public ResponseCallback callback;
	    public bool success;
	    public object param;
	};

	#endregion

	public static TaskDispatcher Instance {
		get { return _instance; }
	}

	#region Private members

	private Queue<Response> _responseQueue;
	private static TaskDispatcher _instance;
	private static object _lock = new object();
	private object _queueLock = new object();

	#endregion

	#region MonoBehaviour Methods

	void OnDestroy ()
	{
		if (_instance == this) {
			StopCoroutine("CheckQueueCoroutine");
			_instance = null;
		}
	}

	void Awake()
	{
		// First we check if there are any other instances conflicting
		if(_instance == null)
		{
			// If not, we set our singleton for this game
			_instance = this;			
			_responseQueue = new Queue<Response>();
			StartCoroutine(CheckQueueCoroutine());
		}
		
		// If there is a Singleton already, and it's not this one, auto-destruct		
		else if(_instance != null && _instance != this)
		{
			// Removes only this component, leaving its GameObject in place.
			Destroy(this);
		}
	}

	#endregion

	#region Public  methods

	/// <summary>
	/// Can be called from any thread; the lock guards the queue shared with the coroutine.
	/// </summary>
	public void EnqueueResponse (ResponseCallback callback, bool success, object param)
	{
		lock (_queueLock) {

			Response response = new Response ();
			response.callback = callback;
			response.success = success;
			response.param = param;
            	
			_responseQueue.Enqueue (response);
		}
	}

	#endregion

	#region Coroutine	
	
	IEnumerator CheckQueueCoroutine ()
	{
		while (true) {
			lock (_queueLock) {
				// Runs every callback queued before this pass; any they queue wait for the next.
				for (var i = _responseQueue.Count; i > 0; i--) {
					_responseQueue.Dequeue ().Call ();
				}
			}
			yield return new WaitForSeconds (0.1f);
		}
	}

	#endregion
}
