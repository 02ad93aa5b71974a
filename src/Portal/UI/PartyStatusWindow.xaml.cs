/*
 * Lists a party's members, rebuilding every row whenever the watched party state raises a property
 * change. Each public constructor supplies one source. A PartyState gives live per-member rows
 * enriched from its roster, while a ChatState gives one block of roster text. Refresh tries the
 * in-party state first, then the chat roster, then a hint. DescribeMember formats each row, and
 * FindRosterEntry supplies its level, race and profession.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Collections.Generic;
using Portal.Protocol;
using Portal.State;
using Wpf = System.Windows.Controls;

namespace Portal.UI;

public partial class PartyStatusWindow : Window
{
    private readonly ChatState? _chat;
    private readonly PartyState? _party;

    public PartyStatusWindow(ChatState chat)
        : this(chat, party: null)
    {
    }

    public PartyStatusWindow(PartyState party)
        : this(chat: null, party)
    {
    }

    /// <summary>
    /// Only one source is ever non-null, because each public constructor passes null for the other.
    /// </summary>
    private PartyStatusWindow(ChatState? chat, PartyState? party)
    {
        InitializeComponent();

        _chat = chat;
        _party = party;

        if (_party is not null)
        {
            // The matching unsubscribe in OnWindowClosed stops the state object from calling
            // Refresh on a closed window.
            _party.PropertyChanged += OnPartyStateChanged;
        }

        Closed += OnWindowClosed;
        // Fills the list right away, since no change event may arrive before the window is shown.
        Refresh();
    }

    private void OnPartyStateChanged(object? sender, PropertyChangedEventArgs e)
    {
        Refresh();
    }

    private void OnWindowClosed(object? sender, EventArgs e)
    {
        if (_party is not null)
        {
            _party.PropertyChanged -= OnPartyStateChanged;
        }

        Closed -= OnWindowClosed;
    }

    private void Refresh()
    {
        // Clearing first makes every refresh a full rebuild, so stale rows never survive a change.
        PartyList.Items.Clear();
        PartySummaryText.Text = string.Empty;

        // A PartyState that is not in a party has a null _chat, so it falls through to the final
        // hint.
        if (_party is { InParty: true })
        {
            IReadOnlyList<PartyStatusMember> members = _party.StatusMembers;
            // Three members give "3 members · Leader: " plus the leader name; a single member
            // drops the "s".
            PartySummaryText.Text = members.Count == 0
                ? "Waiting for the server's party details..."
                : $"{members.Count} member{(members.Count == 1 ? string.Empty : "s")} · Leader: {_party.LeaderName}";

            if (members.Count == 0)
            {
                PartyList.Items.Add("No party members.");
                return;
            }

            foreach (PartyStatusMember member in members)
            {
                PartyList.Items.Add(DescribeMember(member));
            }

            return;
        }

        if (_chat is { HasPartyRoster: true })
        {
            PartyList.Items.Add(_chat.PartyRosterText);
            return;
        }

        PartyList.Items.Add("No party members. Use 'party list' to query.");
    }

    private string DescribeMember(PartyStatusMember member)
    {
        var builder = new StringBuilder();
        builder.Append(string.IsNullOrWhiteSpace(member.CharacterName) ? "Unknown member" : member.CharacterName);

        if (member.IsLeader)
        {
            builder.Append(" (leader)");
        }

        // Level, race and profession come only from a matched roster entry, so each is omitted
        // when no entry matches.
        PartyMemberEntry? rosterEntry = FindRosterEntry(member);
        // A level of zero or less is treated as unknown and left out.
        if (rosterEntry is not null && rosterEntry.Level > 0)
        {
            builder.Append($" · Lv {rosterEntry.Level}");
        }

        if (rosterEntry is not null && !string.IsNullOrWhiteSpace(rosterEntry.Race))
        {
            builder.Append(' ').Append(rosterEntry.Race.Trim());
        }

        if (rosterEntry is not null && !string.IsNullOrWhiteSpace(rosterEntry.Profession))
        {
            builder.Append(' ').Append(rosterEntry.Profession.Trim());
        }

        // HP is always shown, but MP only when MaxMana is positive, so Hp 40/50 with MaxMana 0
        // yields " · HP 40/50" alone.
        builder.Append($" · HP {member.Hp}/{member.MaxHp}");
        if (member.MaxMana > 0)
        {
            builder.Append($" · MP {member.Mana}/{member.MaxMana}");
        }

        if (!string.IsNullOrWhiteSpace(member.State))
        {
            builder.Append(" · ").Append(member.State.Trim());
        }

        if (member.Resting)
        {
            builder.Append(" · resting");
        }

        if (!member.Online)
        {
            builder.Append(" · offline");
        }

        return builder.ToString();
    }

    private PartyMemberEntry? FindRosterEntry(PartyStatusMember member)
    {
        if (_party is null)
        {
            return null;
        }

        // Matching by id, ignoring case, comes first, and a name match is tried only when the id
        // is blank or unmatched.
        if (!string.IsNullOrWhiteSpace(member.CharacterId))
        {
            foreach (PartyMemberEntry entry in _party.Roster)
            {
                if (string.Equals(entry.CharacterId, member.CharacterId, StringComparison.OrdinalIgnoreCase))
                {
                    return entry;
                }
            }
        }

        if (string.IsNullOrWhiteSpace(member.CharacterName))
        {
            return null;
        }

        foreach (PartyMemberEntry entry in _party.Roster)
        {
            // Roster entries without a CharacterName are compared by their Name instead.
            var entryName = string.IsNullOrWhiteSpace(entry.CharacterName) ? entry.Name : entry.CharacterName;
            if (string.Equals(entryName, member.CharacterName, StringComparison.OrdinalIgnoreCase))
            {
                return entry;
            }
        }

        return null;
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
