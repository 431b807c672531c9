/*
 * Receives AIEvent instances through its single OnAIEvent callback.
 */
namespace BELNEZA.Simulation
{
    public interface IAIEventListener
    {
        void OnAIEvent(AIEvent e);
    }
}
