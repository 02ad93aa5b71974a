/*
 * Declares notification category and priority enums; priority values rise in declaration order
 * from Low to Critical.
 */
namespace Portal.UI;

public enum NotificationCategory
{
    PrivateMessage, PartyMessage, GuildMessage, ChannelMessage,
    FriendRequest, PartyInvitation, GuildInvitation,
    QuestUpdate, QuestCompletion, LevelUp,
    ServerAnnouncement, ConnectionProblem, ApplicationError
}

public enum NotificationPriority
{
    Low, Normal, High, Critical
}
