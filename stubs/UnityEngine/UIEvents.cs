// Plain stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction) and the parts of the UI
// package's UnityEngine.EventSystems the scripts use. Listeners are plain delegates; nothing is drawn
// and no input module dispatches pointer events.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		// Stand-in only: the calls a scene wires in the inspector (Unity's persistent calls), as delegates:
		// a UnityAction with the event's arguments. Instantiate copies them (pointing at the clones; not for
		// an event class declared outside this library without [Serializable], whose clone has none) and
		// they run before the runtime listeners.
		public List<Delegate> persistentCalls = new List<Delegate>();

		// Listeners added by script; as in Unity, Instantiate does not copy them.
		[NonSerialized] List<Delegate> m_Calls;

		List<Delegate> calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

		protected void AddCall(Delegate call) { calls.Add(call); }

		// The calls of one Invoke, taken before any runs: listeners added meanwhile count from the next
		// Invoke. A call whose target object was destroyed is skipped, as in Unity.
		protected IEnumerable<Delegate> PrepareInvoke()
		{
			List<Delegate> all = new List<Delegate>(persistentCalls);
			all.AddRange(calls);
			foreach (Delegate call in all)
				if (call != null && !(call.Target is Object o && o == null))
					yield return call;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void Invoke()
		{
			foreach (Delegate call in PrepareInvoke())
				((UnityAction)call)();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in PrepareInvoke())
				((UnityAction<T0>)call)(arg0);
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate call in PrepareInvoke())
				((UnityAction<T0, T1>)call)(arg0, arg1);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour { }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
	}

	public struct RaycastResult { }

	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
	}
}
