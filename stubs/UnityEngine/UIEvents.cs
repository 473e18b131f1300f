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
		// a UnityAction with the event's arguments, or a plain UnityAction. Instantiate copies them (pointing
		// at the clones; not for an event class declared outside this library, whose clone has none), they
		// run before the runtime listeners and RemoveAllListeners keeps them.
		public List<Delegate> persistentCalls = new List<Delegate>();

		// Listeners added by script; as in Unity, Instantiate does not copy them.
		[NonSerialized] List<Delegate> m_Calls;

		List<Delegate> calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

		protected void AddCall(Delegate call) { calls.Add(call); }
		protected void RemoveCall(Delegate call) { calls.RemoveAll(c => c.Equals(call)); }
		public void RemoveAllListeners() { calls.Clear(); }

		// The calls of one Invoke, taken before any runs: listeners added or removed meanwhile count from
		// the next Invoke. A call whose target object was destroyed is skipped, as in Unity.
		protected IEnumerable<Delegate> PrepareInvoke()
		{
			List<Delegate> all = new List<Delegate>(persistentCalls ?? new List<Delegate>());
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
		public void RemoveListener(UnityAction call) { RemoveCall(call); }
		public void Invoke()
		{
			foreach (Delegate call in PrepareInvoke())
				((UnityAction)call)();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in PrepareInvoke())
			{
				if (call is UnityAction<T0> action) action(arg0);
				else ((UnityAction)call)();
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate call in PrepareInvoke())
			{
				if (call is UnityAction<T0, T1> action) action(arg0, arg1);
				else ((UnityAction)call)();
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnValidate() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

		// The first enabled event system, as in Unity.
		public static EventSystem current
		{
			get { return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; }
			set
			{
				if (m_EventSystems.Remove(value)) m_EventSystems.Insert(0, value);
			}
		}

		protected override void OnEnable() { base.OnEnable(); m_EventSystems.Add(this); }
		protected override void OnDisable() { m_EventSystems.Remove(this); base.OnDisable(); }
	}

	public class BaseEventData
	{
		readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
	}

	public struct RaycastResult
	{
		GameObject m_GameObject;
		public GameObject gameObject { get { return m_GameObject; } set { m_GameObject = value; } }
		public BaseRaycaster module;
		public float distance;
		public float index;
		public int depth;
		public Vector2 screenPosition;
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
		public abstract Camera eventCamera { get; }
	}
}
