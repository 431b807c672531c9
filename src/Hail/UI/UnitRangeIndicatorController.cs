/*
 * Draws a range ring that follows a target transform every frame and reacts to AI events of one
 * registered agent. The ring is hidden in Awake and shown after a fixed-update wait. Damage plays
 * the cast clip once and then destroys the indicator, and deactivation or death destroys it at
 * once. A spawned spell passes its lifetime to a radial timer on the battle canvas.
 */
using UnityEngine;
using System.Collections;
using BELNEZA.Simulation;

namespace Hail.UI
{
	public class UnitRangeIndicatorController : MonoBehaviour, IAIEventListener 
	{	
		private Transform originalTransform;
		/// <summary>
		/// Setting the target also moves the indicator onto it at once, without waiting for Update.
		/// </summary>
		public Transform OriginalTransform
		{
			get {return originalTransform;}
			set
			{
				originalTransform = value;
				Refresh();
			}
		}
		
		public Animation ac;
		public bool animOut = false;
		
		[SerializeField]
		private RectTransform IndicatorRect;

		[SerializeField]
		private GameObject SpellDropArea;
		
		[SerializeField]
		private SpawnIndicatorController RadialTimer;

		private BELNEZA.Simulation.AIAgent _agent;

		void Awake() {
			IndicatorRect.gameObject.SetActive(false);
		}
		
		void Start () {
			StartCoroutine(ShowRing());
		}
		
		public void RegisterRangeIndicator(AIAgent agent)
		{
			_agent = agent;
			AIEventManager.Instance.RegisterAgentEvents(_agent, this);
		}
		
		public void Init(float diameter, bool spawnPreview = false)
		{
			// The rect side is half the given diameter; for example, 4 gives a 2 by 2 rect.
			IndicatorRect.sizeDelta = new Vector2(diameter/2f, diameter/2f);
			
			if (spawnPreview == true)
			{
				IndicatorRect.transform.localEulerAngles = Vector3.zero;
			}
		}
		
		public void Toggle(bool on)
		{
			if (IndicatorRect.gameObject.activeInHierarchy != on)
				IndicatorRect.gameObject.SetActive(on);
		}
		
		public void StartPlayOutToDeath()
		{
			StartCoroutine(PlayAnimOutToDeath());
		}
		
		private void Refresh()
		{
			if (originalTransform != null)
				this.transform.position = originalTransform.position;
		}
		
		public void Update()
		{
			Refresh();
		}
		
		private IEnumerator ShowRing()
		{
			yield return new WaitForFixedUpdate();
			IndicatorRect.gameObject.SetActive(true);
		}
		
		private IEnumerator PlayAnimOutToDeath()
		{
			if (ac != null && ac.gameObject.activeInHierarchy)
			{
				ac.Play("SpellDropCast");
				while (ac.IsPlaying("SpellDropCast"))
					yield return null;
			}
			
			CleanUp();
		}

		/// <summary>
		/// This is the only place the indicator is destroyed, so the agent's events are always
		/// unregistered first.
		/// </summary>
		public void CleanUp() 
		{
			if(this.gameObject != null)
			{
				if (_agent != null)
					AIEventManager.Instance.UnregisterAgentEvents(_agent, this);
				GameObject.Destroy(this.gameObject);
			}
		}

		public void OnAIEvent(AIEvent e)
		{
			if (e == null)
				return;
			
			switch(e.EventType)
			{
			case AIEvent.AIEventTypes.PRESPAWN:
				OnUnitPreSpawn();
				break;
			case AIEvent.AIEventTypes.SPAWN:
				// A spawned spell gets a timer only with a positive lifetime, otherwise the
				// indicator stays; any other agent type ends the indicator.
				if (e.Agent.Registers.Data.AgentType == GameplayCommon.AgentTypes.SPELL)
				{
					ValidateSpellTimer(e.Agent.Registers);
				}
				else
				{
					CleanUp();
				}
				break;
			case AIEvent.AIEventTypes.DAMAGE:
				OnUnitDamage();
				break;
			case AIEvent.AIEventTypes.DEACTIVATE:
			case AIEvent.AIEventTypes.DEATH:
				CleanUp();
				break;
			}
		}

		void OnUnitPreSpawn()
		{
			this.gameObject.SetActive(true);
		}

		public void ValidateSpellTimer(AIRegisters reg)
		{
			if (reg.Data.Lifetime > 0) {
				gameObject.SetActive(true);
				SpellDropArea.SetActive(false);
				Vector3 position;
				// The simulation position goes to world space and then into the UI camera's space,
				// so the timer sits over the spell.
				HailGame.PositionToWorld(reg.PosX, reg.PosY, out position);
				Vector3 worldPosition = WindowsManager.SuperCamToUICam (position);
				ShowSpellTimer(worldPosition, reg.Data.Lifetime, AISystem.SlotToTeam (reg.Slot) == 0);
			}
		}

		void ShowSpellTimer(Vector3 worldPos, int duration, bool player)
		{
			if (RadialTimer != null) {
					RadialTimer.gameObject.SetActive(true);
					// Moved to the battle canvas so it outlives this indicator, which is destroyed
					// just after.
					WindowsManager.AddToCanvas(RadialTimer.gameObject, UILayer.BATTLE);
					RadialTimer.transform.position = worldPos;
					// The lifetime is divided by 1000 before it reaches the timer, so 2500 becomes
					// 2.5.
					RadialTimer.ShowSpawn(duration / 1000f, Color.white);
			} else {
				// With no timer attached, a standalone one is added to the battle canvas in the
				// same way.
				var newSpawnTimer = UIPrefabsManager.Load<SpawnIndicatorController>("Hail/1.0_Battle/Indicators/SpellTimer");
				WindowsManager.AddToCanvas(newSpawnTimer.gameObject, UILayer.BATTLE);
				newSpawnTimer.transform.position = worldPos;
				// The standalone timer takes !player, true when the slot's team is not 0, instead
				// of a color.
				newSpawnTimer.ShowSpawn(duration / 1000f, !player);
			}
			
			CleanUp();
		}

		void OnUnitDamage()
		{
			// The animOut flag lets only the first damage event start the out animation.
			if(!animOut)
			{
				animOut = true;
				StartCoroutine(PlayAnimOutToDeath());
			}
		}
	}
}
