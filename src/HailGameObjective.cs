/*
 * Marks its game object as a player's objective and announces its lifetime on the shared event
 * manager: Init caches the sibling HailActor, stores owner and priority and posts START, and
 * destruction posts COMPLETE with this instance.
 */
using UnityEngine;

public class HailGameObjective : MonoBehaviour {
    public enum ObjectivePriority
    {
        PRIMARY,
        SECONDARY
    };

    public HailGameObjective()
    {
    }

    public HailGame.PlayerTags Owner
    {
        get;
        private set;
    }

    public HailActor Actor
    {
        get;
        private set;
    }

    public ObjectivePriority Priority
    {
        get;
        private set;
    }

    public void Init(HailGame.PlayerTags owner, ObjectivePriority priority)
    {
        this.Actor = gameObject.GetComponent<HailActor>();
        this.Owner = owner;
        this.Priority = priority;
        Hail.GameObjectiveEvent gameEvent = new Hail.GameObjectiveEvent(Hail.GameObjectiveEvent.EventTypes.START, this);
        Hail.EventManager.Instance.Post(gameEvent);
    }

    void Complete()
    {
        Hail.GameObjectiveEvent gameEvent = new Hail.GameObjectiveEvent(Hail.GameObjectiveEvent.EventTypes.COMPLETE, this);
        Hail.EventManager.Instance.Post(gameEvent);
    }
    
    /// <summary>
    /// Runs on any destroy, so COMPLETE is posted even if Init never ran.
    /// </summary>
    void OnDestroy()
    {
        Complete();
    }
}
