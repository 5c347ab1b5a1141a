// Stand-in for the Unity engine's events (UnityEngine.Events) and event triggers
// (UnityEngine.EventSystems): listeners are kept and called in order by Invoke. There is no
// event system; the host fires the triggers itself.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		private List<UnityAction>	listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray())
				call();
		}
	}

	public class UnityEvent<T0>
	{
		private List<UnityAction<T0>>	listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in listeners.ToArray())
				call(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	using UnityEngine.Events;

	public enum EventTriggerType
	{
		Drag,
		BeginDrag,
		EndDrag
	}

	public class BaseEventData
	{
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2				position;
		public List<GameObject>		hovered = new List<GameObject>();
	}

	public class EventTrigger : MonoBehaviour
	{
		public class Entry
		{
			public EventTriggerType					eventID;
			public UnityEvent<BaseEventData>		callback = new UnityEvent<BaseEventData>();
		}

		public List<Entry>	triggers = new List<Entry>();

		internal override Component CloneFor(GameObject go)
		{
			EventTrigger	copy = (EventTrigger)base.CloneFor(go);
			copy.triggers = new List<Entry>();
			return copy;
		}
	}
}
