/*
 * NONE is 0, so a default value means no category; the others follow in order from QUESTS = 1 to
 * NEW_ABILITIES = 15.
 */
namespace BELNEZA.Events
{
    public enum NotificationType
    {
        NONE,

        QUESTS,
        DAILY_QUESTS,
        STORY_QUESTS,
        GEM_CRAFTING,
        GACHA,
        PRISM_SHOP,
        MAIL,
        STORE,
        GUILDS,

        GUILD_QUEST,

        CHAT,
        NEWS,
        UPGRADABLE_CARDS,

        NEW_TOWERS,
        NEW_ABILITIES
    }
}
