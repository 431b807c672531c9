/*
 * Base for all posted events; keeps the Unity object that raised one.
 */
using UnityEngine;

namespace Hail {
	public class EventBase  {
		public EventBase (Object source) {
			this.Source = source;
		}

		public Object Source { get; private set; }
	}
}
