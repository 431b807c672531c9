/*
 * Base for guild chat cells. Init keeps the ChatMessage in _message for subclasses and fills
 * whichever of the player, rank, message and time texts are assigned. OnClickShowProfile fills the
 * current profile tooltip with the sender's nickname.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using BELNEZA.Client.Service;
using BELNEZA.Client.Model;
using BELNEZA.Keystone.UI;

namespace Hail.UI
{

    public class GuildChatCellBaseController : UIMonoBehaviour 
	{
	    [SerializeField]
	    private Text _Player;
	    
	    [SerializeField]
	    private Text _Rank;
	    
	    [SerializeField]
	    private Text _Message;
	    
	    [SerializeField]
	    private Text _Time;

		/// <summary>
		/// Set by Init. Subclass click handlers read it, so Init must run before any of them.
		/// </summary>
		protected ChatMessage _message;

	    public virtual void Init(ChatMessage message)
	    {
			_message = message;

	        // Every text field is optional and skipped when unassigned; the name also needs a
	        // non-empty sender.
	        if (_Player != null && !string.IsNullOrEmpty(_message.From))
	        {
				_Player.text = BELNEZA.Client.Model.User.GetDisplayName(_message.From);
	        }
	        
	        if (_Rank != null)
	        {
				_Rank.text = GuildsHelper.GetLocalizedGuildUserStatus(_message.GuildStatus);
	        }
	        
	        if (_Message != null)
	        {
				_Message.text = _message.Message;
	        }
	        
	        if (_Time != null)
	        {
				_Time.text = _message.GetTimestampText();
	        }
	    }

		public void OnClickShowProfile()
		{
			StartCoroutine(ShowProfileRoutine());
		}

		private IEnumerator ShowProfileRoutine()
		{
			// Waits one frame, then uses whatever tooltip is current. If there is none, or it has
			// no profile component, nothing happens.
			yield return null;

			GlobalTooltipController tooltip = GlobalTooltipController.CURRENT_TOOLTIP;

			if(tooltip == null)
			{
				yield break;
			}

			ProfileTooltipController profile = tooltip.GetComponent<ProfileTooltipController>();
			
			if(profile != null)
			{
				ProfileTooltipController.Config c = new ProfileTooltipController.Config();
				c.Nickname = _message.From;
				profile.Init(c);
			}
		}
	}
}
