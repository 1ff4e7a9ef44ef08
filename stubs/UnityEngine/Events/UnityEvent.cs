// Stand-in for the Unity engine: events that scripts expose and raise.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized]
        private List<UnityAction> listeners;

        public void AddListener(UnityAction call)
        {
            if (listeners == null) listeners = new List<UnityAction>();
            listeners.Add(call);
        }

        /// <summary>
        /// Only listeners added in code exist here; Unity also invokes persistent ones.
        /// </summary>
        public void Invoke()
        {
            if (listeners == null) return;
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}
