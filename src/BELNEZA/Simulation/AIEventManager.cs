/*
 * Dispatches posted AI events, first to listeners registered for every event, then to listeners
 * registered for the event's own agent. The constructor publishes itself as the static Instance
 * and CleanUp clears it.
 */
using System.Collections.Generic;

namespace BELNEZA.Simulation
{
	public class AIEventManager {
		public delegate void AIEventDel(AIEvent e);
		private event AIEventDel _allEvents;
		private Dictionary<AIAgent, AIEventDel> _agentEvents = new Dictionary<AIAgent, AIEventDel>();

		public AIEventManager() {
			Instance = this;
		}
		public static AIEventManager Instance { get; private set; }

		public void RegisterForAllEvents(IAIEventListener l) {
			// Removing before adding stops a listener that registers twice from being subscribed
			// twice, so it still receives each event once.
			_allEvents -= l.OnAIEvent;
			_allEvents += l.OnAIEvent;
		}

		public void UnRegisterForAllEvents(IAIEventListener l) {
			_allEvents -= l.OnAIEvent;
		}

		public void RegisterAgentEvents(AIAgent agent, IAIEventListener l) {
			if (_agentEvents.ContainsKey(agent)) {
				_agentEvents[agent] -= l.OnAIEvent;
				_agentEvents[agent] += l.OnAIEvent;
			}
			else _agentEvents.Add(agent, l.OnAIEvent);

		}

		public void UnregisterAgentEvents(AIAgent agent, IAIEventListener l) {
			if (!_agentEvents.ContainsKey(agent)) return;

			_agentEvents[agent] -= l.OnAIEvent;
		}

		public void Post(AIEvent e) {
			if (_allEvents != null) _allEvents(e);
			if (e.Agent == null) return;
			if (!_agentEvents.ContainsKey(e.Agent)) return;
			// Unregistering an agent's last listener leaves a null delegate under its key instead
			// of removing the entry, so this check is needed.
			if (_agentEvents[e.Agent] == null) return;
			_agentEvents[e.Agent](e);
		}

		public void CleanUp() {
			Instance = null;
		}
	}
}
