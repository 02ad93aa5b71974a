/*
 * Holds a fixed in-memory help manual and exposes it to a WPF Help screen as a topic list and a
 * filtered article list, plus a value converter that turns a hex colour string into a brush.
 * HelpViewModel builds the manual once in its constructor and derives the topic choices from it.
 * From then on only the two inputs, SearchText and SelectedTopic, change. Each change raises
 * notifications for itself and for the two computed properties, FilteredEntries and ResultSummary,
 * so bindings re-read them. Nothing is cached, so the filter runs again on every read.
 * HexToBrushConverter stands alone and shares nothing with the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Portal.UI
{
    /// <summary>Backs the native Help screen: searchable by topic.</summary>
    public sealed class HelpViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>The topic filter that shows everything.</summary>
        public const string AllTopics = "All topics";

        /// <summary>
        /// The full manual, filled once by BuildManual in the constructor and not changed by any
        /// shown code afterwards. FilteredEntries and the topic list both read this list, not
        /// Entries, so a change made to the Entries collection has no effect on searching or on the
        /// topics offered.
        /// </summary>
        private readonly System.Collections.Generic.List<HelpEntry> _all;
        /// <summary>
        /// Holds the raw text as the user typed it. The SearchText setter turns null into an empty
        /// string, so FilteredEntries can call Trim on it without a null check. An empty value
        /// means no text filter.
        /// </summary>
        private string _searchText = string.Empty;
        /// <summary>
        /// Starts at AllTopics so the first read of FilteredEntries returns the whole manual. The
        /// SelectedTopic setter turns null back into AllTopics, so this field is never null.
        /// </summary>
        private string _selectedTopic = AllTopics;

        /// <summary>Initialises a new instance.</summary>
        public HelpViewModel()
        {
            // The manual is built per instance; each HelpViewModel gets its own list of HelpEntry
            // objects from a fresh call.
            _all = BuildManual();
            // The ObservableCollection constructor copies the elements into its own list. Entries
            // and _all therefore start with the same articles in the same order, but they are
            // separate lists afterwards.
            Entries = new System.Collections.ObjectModel.ObservableCollection<HelpEntry>(_all);

            // AllTopics goes in first so the "show everything" choice heads the filter box, ahead
            // of the real topics.
            var topics = new System.Collections.Generic.List<string> { AllTopics };
            // Distinct with the ordinal comparer keeps each topic once, matched by exact
            // characters and case. LINQ to Objects yields the first occurrence of each topic in
            // source order, so the topics follow the order of the manual's sections. With the
            // shown manual that gives 13 topics, from "Getting started" to "Settings and
            // troubleshooting". Topic strings that differ only in case or spacing would each
            // appear as a separate choice.
            topics.AddRange(_all.Select(e => e.Topic).Distinct(System.StringComparer.Ordinal));
            // After construction the list holds 14 strings: AllTopics plus the 13 topics. No shown
            // code changes it later, so a topic can only be added by editing BuildManual.
            Topics = new System.Collections.ObjectModel.ObservableCollection<string>(topics);
        }

        /// <summary>Gets every article, whatever the search.</summary>
        public System.Collections.ObjectModel.ObservableCollection<HelpEntry> Entries { get; }

        /// <summary>Gets the topics the filter box offers, in manual order.</summary>
        public System.Collections.ObjectModel.ObservableCollection<string> Topics { get; }

        /// <summary>Gets or sets what the user typed.</summary>
        public string SearchText
        {
            // Never returns null, because the setter replaces null with an empty string.
            get => _searchText;
            // Setting this property is the only way the text filter changes. Bindings learn of the
            // new result through the notifications raised here, not through any change to a
            // collection.
            set
            {
                // Compares with the string equality operator, which is ordinal and case-sensitive.
                // Retyping the identical text raises nothing. Changing only the case, such as
                // "Bank" to "bank", passes this check and raises all three notifications, even
                // though the filter result does not change.
                if (_searchText == value) return;
                // Null is stored as an empty string. This keeps the Trim call in FilteredEntries
                // safe and treats a cleared box as "no text filter".
                _searchText = value ?? string.Empty;
                // SearchText is raised first, so the bound text box is in step before the two
                // computed properties are re-read.
                OnPropertyChanged(nameof(SearchText));
                // FilteredEntries has no backing field, so this notification is the only signal
                // that its result changed. Without it, a bound list would keep showing the
                // previous results.
                OnPropertyChanged(nameof(FilteredEntries));
                // ResultSummary is computed from FilteredEntries, so it must be re-raised whenever
                // the filter changes. Otherwise the count line would fall out of step with the
                // list.
                OnPropertyChanged(nameof(ResultSummary));
            }
        }

        /// <summary>Gets or sets the topic the user chose, or <see cref="AllTopics"/>.</summary>
        public string SelectedTopic
        {
            // Never returns null, because the setter replaces null with AllTopics.
            get => _selectedTopic;
            // Works like the SearchText setter, except that the null replacement is AllTopics. A
            // null selection therefore shows the whole manual instead of an empty list.
            set
            {
                // The comparison is exact and ordinal, matching the ordinal Distinct used to build
                // Topics. Choosing the topic that is already selected raises nothing.
                if (_selectedTopic == value) return;
                // The value is not checked against Topics. A string that matches no entry's Topic
                // filters everything out, and ResultSummary then reports that no article matches.
                _selectedTopic = value ?? AllTopics;
                // The same three notifications in the same order as the SearchText setter: the
                // input first, then the two properties computed from it.
                OnPropertyChanged(nameof(SelectedTopic));
                // Re-raised so a bound list re-reads the filter under the new topic.
                OnPropertyChanged(nameof(FilteredEntries));
                // Keeps the count line in step with the topic change.
                OnPropertyChanged(nameof(ResultSummary));
            }
        }

        /// <summary>Gets the articles the current search and topic leave in view.</summary>
        public System.Collections.Generic.IEnumerable<HelpEntry> FilteredEntries
        {
            // Each read returns a new deferred LINQ query over _all. The query runs only when
            // enumerated, and again on every enumeration, so no result is kept between reads.
            get
            {
                // The needle is trimmed and lowercased with the invariant culture. For example, "
                // Bank " becomes "bank", and text made only of spaces becomes empty, which turns
                // the text filter off. The needle is fixed at the moment the getter runs. The
                // topic, by contrast, is read from the field each time the returned sequence is
                // enumerated.
                string needle = _searchText.Trim().ToLowerInvariant();
                // Both conditions must hold. With AllTopics selected only the text test applies,
                // and with an empty needle only the topic test applies. The text test is an
                // ordinal Contains against each entry's SearchText, so a needle only matches where
                // SearchText holds those exact lowercase characters. Example: topic "Quests" with
                // an empty needle yields the three Quests articles in manual order.
                return _all.Where(e =>
                    (_selectedTopic == AllTopics || e.Topic == _selectedTopic) &&
                    (needle.Length == 0 || e.SearchText.Contains(needle, System.StringComparison.Ordinal)));
            }
        }

        /// <summary>
        /// Gets how many articles are left, so an empty list says why rather than
        /// showing nothing.
        /// </summary>
        public string ResultSummary
        {
            // Computed on every read with no cache. Each read enumerates the whole filter once.
            get
            {
                // Count() runs the deferred query from FilteredEntries to the end. The number
                // therefore reflects SearchText and SelectedTopic as they are at the time of this
                // read.
                int count = FilteredEntries.Count();
                // Three cases are chosen by count. Zero gives the explanatory sentence, so an
                // empty list is not left blank. One gives the singular form. Any other number is
                // interpolated: topic "Quests" with no search text reads "3 articles", and the
                // full manual with no filter reports the total number of entries.
                return count == 0 ? "No article matches the search."
                    : count == 1 ? "1 article"
                    : $"{count} articles";
            }
        }

        /// <inheritdoc />
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Raises the event on the calling thread and does not marshal to the dispatcher. The
        /// null-conditional call means a change made before any binding subscribes raises nothing
        /// and does not throw.
        /// </summary>
        private void OnPropertyChanged(string name) =>
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));

        // ── The manual itself ────────────────────────────────────────────────

        /// <remarks>
        /// <para>
        /// The two commands the server rejects ( <c>create</c> and <c>charcreate</c> )
        /// are marked unavailable rather than documented as though they worked, and
        /// <c>get</c>, <c>drop</c> and <c>give</c> are marked unavailable with the
        /// reason the server gives.
        /// </para>
        /// </remarks>
        private static System.Collections.Generic.List<HelpEntry> BuildManual() => new()
        {
            // ── Getting started ────────────────────────────────────────────────
            new HelpEntry
            {
                // Each entry's Topic string is what the topic list and the filter compare
                // ordinally. A new article joins an existing section only if its Topic matches
                // that section's text exactly. The order of entries here sets both the order of
                // the topics and the default order of the list. Two entries set IsAvailable to
                // false; the rest leave it unset in this list.
                Topic = "Getting started",
                Title = "Connecting to a realm",
                Body = "The header at the top of the window is where you connect. It shows " +
                       "the realm you are pointed at, the state of the session, how many " +
                       "characters are online and which character you are signed in as. " +
                       "Enter your account name and password in the header and choose " +
                       "Connect. Everything the server sends arrives in the terminal on " +
                       "the Gameplay screen.",
                Keywords = "login log in sign in connect password username",
            },
            new HelpEntry
            {
                Topic = "Getting started",
                Title = "What the header readouts mean",
                Body = "Server is the realm you are pointed at. Session shows whether " +
                       "the connection is live. Players Online is the count from the " +
                       "server's own roster, refreshed when you connect and on a timer " +
                       "while the session is up. Signed In is the character the session " +
                       "belongs to. The clock on the right is your own computer's local " +
                       "time and is never sent anywhere.",
            },
            new HelpEntry
            {
                Topic = "Getting started",
                Title = "Staying connected",
                Body = "If the connection drops, the client reconnects on its own when " +
                       "the Auto Reconnect preference is on. A reconnect restores the " +
                       "session and the server re-sends your character, quests and " +
                       "roster, so you land back where you were. When the session ends " +
                       "the client clears the character-specific state rather than " +
                       "leaving it on screen.",
                Keywords = "reconnect disconnect offline auto reconnect",
            },
            new HelpEntry
            {
                Topic = "Getting started",
                Title = "Where game messages appear",
                Body = "Every message the server sends appears in the terminal on the " +
                       "Gameplay screen. The navigation rail deliberately carries no " +
                       "message list, so nothing is ever hidden from you and nothing has " +
                       "to be read in two places.",
            },

            // ── Character creation ─────────────────────────────────────────────
            new HelpEntry
            {
                Topic = "Character creation",
                Title = "Character creation is not available in the client",
                Body = "The client cannot create an account or a character. The server " +
                       "rejects both requests and answers with the reason. Accounts and " +
                       "characters are made on the website; once one exists, you sign in " +
                       "here with the account that owns it.",
                Commands = "create (cre, cr) - rejected: account creation is a website-only feature.\n" +
                           "charcreate - rejected: character creation is a website-only feature.",
                IsAvailable = false,
                AvailabilityNote = "Not available. The server refuses these commands and says why.",
            },
            new HelpEntry
            {
                Topic = "Character creation",
                Title = "Choosing an existing character",
                Body = "Sign in with the account that already owns a character and the " +
                       "server sends that character to the client. The Character screen " +
                       "then shows the character exactly as the server reports it, and " +
                       "every later change the server makes is pushed into it.",
                Keywords = "select choose switch character",
            },

            // ── The interface ──────────────────────────────────────────────────
            new HelpEntry
            {
                Topic = "The interface",
                Title = "The five parts of the window",
                Body = "The header carries the panorama, the connection controls and " +
                       "the clock. The navigation rail on the left lists the " +
                       "destinations. The content frame in the middle holds the screen " +
                       "you chose. The right sidebar carries your character, your " +
                       "current target and your combat slots. The status bar along the " +
                       "bottom carries the brand, the connection state, the player " +
                       "count and the signed-in character.",
            },
            new HelpEntry
            {
                Topic = "The interface",
                Title = "The navigation rail",
                Body = "The rail lists every destination: Gameplay, Map, Character, " +
                       "Inventory, Spells and Abilities, Quests, Who, Social, Tools, " +
                       "Radio, Settings and Help. Choosing one opens it in the content " +
                       "frame; the rail keeps its place so you can come straight back.",
            },
            new HelpEntry
            {
                Topic = "The interface",
                Title = "The right sidebar",
                Body = "The sidebar always shows three panels. Character holds your " +
                       "portrait, level, hit points and mana. Current Target holds " +
                       "whoever you have selected. Combat Actions holds eighteen slots " +
                       "that carry the actions you have assigned. The sidebar never " +
                       "changes width and never hides itself.",
            },
            new HelpEntry
            {
                Topic = "The interface",
                Title = "The terminal",
                Body = "The terminal is the command line. Type a command and press " +
                       "Enter to send it. The server's answer comes back in the same " +
                       "place, so the conversation with the game is always in one " +
                       "window. The terminal keeps its scrollback, and you can review " +
                       "it with the wheel or the keyboard.",
                Keywords = "command console type input",
            },
            new HelpEntry
            {
                Topic = "The interface",
                Title = "The status bar",
                Body = "Along the bottom: the brand and the version, the connection " +
                       "state, how many characters are online, the realm you are " +
                       "pointed at, and the character you are signed in as. It is a " +
                       "readout only; it takes no input.",
            },

            // ── Movement and exploration ───────────────────────────────────────
            new HelpEntry
            {
                Topic = "Movement and exploration",
                Title = "Looking around",
                Body = "Look reads the room you are in, or a target in it, without " +
                       "revealing a passage that is meant to stay hidden.",
                Commands = "look - read the room or a target.",
            },
            new HelpEntry
            {
                Topic = "Movement and exploration",
                Title = "Following the exits",
                Body = "Track reads the ground and tells you where the exits lead. " +
                       "Search looks for a concealed passage in the room, or in one " +
                       "exit.",
                Commands = "track - read the ground and learn where the exits lead.\n" +
                           "search - search the room, or one exit, for a concealed passage.",
            },
            new HelpEntry
            {
                Topic = "Movement and exploration",
                Title = "Moving and portals",
                Body = "Portal moves you through a portal, pit, hole, arch, mirror or " +
                       "passage that the author has placed. The same command covers the " +
                       "ordinary ways of leaving a place.",
                Commands = "portal (go, enter, climb, dive, jump, ...) - use a source-authored way out.",
            },
            new HelpEntry
            {
                Topic = "Movement and exploration",
                Title = "Doors",
                Body = "Doors can be opened, closed, locked, unlocked, picked and " +
                       "forced. Locking needs a key you carry; picking needs the " +
                       "skill; bashing works on a locked door but is loud and slow.",
                Commands = "open - open a closed, unlocked door.\n" +
                           "close - close an open door.\n" +
                           "lock - lock a closed door you hold the key for.\n" +
                           "unlock - unlock a locked door you hold the key for.\n" +
                           "pick - pick the lock on a door.\n" +
                           "bash - force a locked door open.",
            },
            new HelpEntry
            {
                Topic = "Movement and exploration",
                Title = "Traps",
                Body = "Detect finds traps on doors and exits. Disarm removes a trap " +
                       "you have found.",
                Commands = "detect (detecttrap, detecttraps) - look for traps on doors and exits.\n" +
                           "disarm (disarmtrap) - disarm a detected trap.",
            },
            new HelpEntry
            {
                Topic = "Movement and exploration",
                Title = "Resting",
                Body = "Rest lets you recover. Meditate and stand are the other two " +
                       "forms of it, and the server decides how long any of them takes.",
                Commands = "rest (meditate, stand, sit) - rest, meditate or stand.",
            },
            new HelpEntry
            {
                Topic = "Movement and exploration",
                Title = "Speaking and acting",
                Body = "Say speaks aloud so that anyone in the room hears you, and " +
                       "quest NPCs can hear the exact words they need. Talk starts a " +
                       "conversation with an NPC and Reply answers it. Social is an " +
                       "emote, optionally aimed at somebody. Interact does a documented " +
                       "thing with an object in the room.",
                Commands = "say - speak aloud and let nearby quest NPCs hear the exact keyword.\n" +
                           "talk - speak with an NPC.\n" +
                           "reply - reply to an ongoing NPC conversation.\n" +
                           "social (emote) - perform a social emote, optionally directed at a target.\n" +
                           "interact (do, peruse, purify, pull, place, tip, pry, ask) - a documented room interaction.",
            },

            // ── Combat and targeting ───────────────────────────────────────────
            new HelpEntry
            {
                Topic = "Combat and targeting",
                Title = "Attacking",
                Body = "Attack hits a target who is in the same room as you. The " +
                       "server decides the outcome; the client only sends the intent.",
                Commands = "attack (kill) - attack a target in the same room.",
            },
            new HelpEntry
            {
                Topic = "Combat and targeting",
                Title = "Targeting",
                Body = "The Current Target panel in the right sidebar shows whoever " +
                       "you have selected. Double-clicking a name on the Who roster or " +
                       "in a message tries to make that character your target.",
            },
            new HelpEntry
            {
                Topic = "Combat and targeting",
                Title = "Using skills and spells",
                Body = "Use is the single command for anything you activate: a skill, " +
                       "a spell, an ability. The server checks cost, cooldown, target " +
                       "and readiness, and answers with the real reason when it refuses.",
                Commands = "use (cast) - use a skill or spell.",
            },
            new HelpEntry
            {
                Topic = "Combat and targeting",
                Title = "Your combat slots",
                Body = "The Combat Actions panel holds eighteen slots. The ones you " +
                       "assign are the actions you can reach without typing. The slot " +
                       "count is shown in the panel heading, and the slots can be " +
                       "cleared from the button beneath them.",
            },
            new HelpEntry
            {
                Topic = "Combat and targeting",
                Title = "After you fall",
                Body = "Respawn returns you to play after you have died. It is the " +
                       "server that decides where you come back.",
                Commands = "respawn (recover) - return to play after dying.",
            },
            new HelpEntry
            {
                Topic = "Combat and targeting",
                Title = "Your standing in fights",
                Body = "Pvp shows your own player-versus-player statistics as the " +
                       "server records them.",
                Commands = "pvp - display your PvP statistics.",
            },

            // ── Character statistics ───────────────────────────────────────────
            new HelpEntry
            {
                Topic = "Character statistics",
                Title = "Your character sheet",
                Body = "Score reads out your character sheet exactly as the server " +
                       "holds it.",
                Commands = "score (info) - display your character sheet.",
            },
            new HelpEntry
            {
                Topic = "Character statistics",
                Title = "Character points",
                Body = "Character points are the permanent stats you spend. The " +
                       "command shows what you have and what you can spend them on; " +
                       "the same spending is available on the Character screen.",
                Commands = "characterpoints (cp, statpoints) - view and spend your Character Points.",
            },
            new HelpEntry
            {
                Topic = "Character statistics",
                Title = "Faction reputation",
                Body = "Reputation shows how the factions regard you.",
                Commands = "reputation (rep) - show faction reputation.",
            },
            new HelpEntry
            {
                Topic = "Character statistics",
                Title = "Achievements",
                Body = "Achievements lists what you have earned and what is still open.",
                Commands = "achievements (ach) - show achievements.",
            },
            new HelpEntry
            {
                Topic = "Character statistics",
                Title = "Titles",
                Body = "Title lists the titles you may display and lets you set or " +
                       "clear the one you wear. The server has no runtime title " +
                       "system of its own, so a title you do not own is never offered.",
                Commands = "title (titles) - view and set display titles.",
            },
            new HelpEntry
            {
                Topic = "Character statistics",
                Title = "Your equipment",
                Body = "Equipment reads out what you are wearing, slot by slot.",
                Commands = "equipment (eq) - display your currently equipped items.",
            },

            // ── Inventory and equipment ────────────────────────────────────────
            new HelpEntry
            {
                Topic = "Inventory and equipment",
                Title = "Your inventory",
                Body = "Inventory lists everything you carry. The Inventory screen " +
                       "shows the same list as a grid, with the artwork the item owns " +
                       "and an honest empty frame where the artwork is still pending.",
                Commands = "inventory (inv, i) - list items in your inventory.",
            },
            new HelpEntry
            {
                Topic = "Inventory and equipment",
                Title = "Equipping and removing",
                Body = "Equip puts an item into a named slot. Unequip takes it back " +
                       "out and returns it to your inventory.",
                Commands = "equip (wear) - equip an item into a specified slot.\n" +
                           "unequip (remove) - remove an equipped item, returning it to your inventory.",
            },
            new HelpEntry
            {
                Topic = "Inventory and equipment",
                Title = "Repairing and enchanting",
                Body = "Repair mends all of your equipped gear. Enchant applies an " +
                       "enchantment stone to an equipped item.",
                Commands = "repair (mend) - repair all equipped gear.\n" +
                           "enchant (apply_stone) - enchant an equipped item with an enchantment stone.",
            },
            new HelpEntry
            {
                Topic = "Inventory and equipment",
                Title = "Money",
                Body = "Currency reads out what you are carrying.",
                Commands = "currency (money, gold) - display your current currency balance.",
            },
            new HelpEntry
            {
                Topic = "Inventory and equipment",
                Title = "Shops",
                Body = "Shop browses a shop's wares. Buy and sell move items and " +
                       "copper between you and the shop.",
                Commands = "shop - browse a shop's inventory.\n" +
                           "buy - buy an item from a shop.\n" +
                           "sell - sell an item to a shop.",
            },
            new HelpEntry
            {
                Topic = "Inventory and equipment",
                Title = "The bank",
                Body = "Bank shows both balances and moves copper between your pack " +
                       "and the bank. Deposit and withdraw are the two halves of it.",
                Commands = "bank - view your balances or move copper between your pack and the bank.\n" +
                           "deposit - deposit carried copper into the bank.\n" +
                           "withdraw - withdraw copper from the bank.",
            },
            new HelpEntry
            {
                Topic = "Inventory and equipment",
                Title = "Picking up, dropping and giving are not available",
                Body = "The server refuses all three and says why. Items live in your " +
                       "own inventory rather than lying on the ground, so there is " +
                       "nothing to pick up. Items never lie on the ground, so there is " +
                       "nothing to drop. Trading directly between characters is not " +
                       "supported; items move only through shops.",
                Commands = "get - rejected: items live in your inventory, not as room objects.\n" +
                           "drop - rejected: Keystone never places items on the ground.\n" +
                           "give - rejected: direct item trading between characters is unsupported.",
                IsAvailable = false,
                AvailabilityNote = "Not available. The server rejects these commands and says why.",
            },

            // ── Spells and abilities ───────────────────────────────────────────
            new HelpEntry
            {
                Topic = "Spells and abilities",
                Title = "Your spellbook",
                Body = "Spell lists the spells you know, and can learn and cast the " +
                       "ones you are able to. The Spells and Abilities screen shows " +
                       "the same book, split by category, with the cost, the cooldown " +
                       "and the target of each spell.",
                Commands = "spell (spells, magic) - view and learn spells.",
            },
            new HelpEntry
            {
                Topic = "Spells and abilities",
                Title = "Your abilities",
                Body = "Ability lists the non-magical abilities you have, and lets " +
                       "you learn and use them.",
                Commands = "ability (abilities) - view and use abilities.",
            },
            new HelpEntry
            {
                Topic = "Spells and abilities",
                Title = "Casting",
                Body = "Use is how a spell or an ability is actually set off. The " +
                       "server checks the cost, the cooldown, the target and your " +
                       "readiness, and tells you which of them stopped it.",
                Commands = "use (cast) - use a skill or spell.",
            },
            new HelpEntry
            {
                Topic = "Spells and abilities",
                Title = "Memorising and quick slots",
                Body = "The Spells and Abilities screen also keeps the five " +
                       "memorised slots, F1 to F5, and the eighteen combat slots. The " +
                       "server owns the readiness of every action; the client only " +
                       "stores where you put them.",
            },

            // ── Quests ─────────────────────────────────────────────────────────
            new HelpEntry
            {
                Topic = "Quests",
                Title = "Your quest journal",
                Body = "The Quests screen is the journal. It is split into active, " +
                       "available and completed quests, and every line of it - the " +
                       "objectives, the progress, the rewards and the prerequisites - " +
                       "comes from the server's own quest snapshot. The client never " +
                       "invents a quest.",
                Commands = "quest (quests) - manage your quests.",
            },
            new HelpEntry
            {
                Topic = "Quests",
                Title = "Acting on a quest",
                Body = "Each quest card offers what the server says is possible: " +
                       "accept, abandon, complete, details and track. A button appears " +
                       "only when the server says it is allowed, and the reason it is " +
                       "not appears in the detail pane.",
            },
            new HelpEntry
            {
                Topic = "Quests",
                Title = "Reading progress",
                Body = "Each objective shows what it wants, who or what it wants it " +
                       "from, and how far along you are. The count and the required " +
                       "amount are the server's.",
            },

            // ── Party and social ───────────────────────────────────────────────
            new HelpEntry
            {
                Topic = "Party and social",
                Title = "Your party",
                Body = "Party manages the group you are in. Party tell sends to the " +
                       "party only.",
                Commands = "party - party management.\n" +
                           "pt (ptell, partytell) - send a message to your party.",
            },
            new HelpEntry
            {
                Topic = "Party and social",
                Title = "Private messages",
                Body = "Tell sends a private message to one character, whisper sends " +
                       "one that is not answered by a reply, and r answers the last " +
                       "private message you received. The Who screen has ready-made " +
                       "Tell, Whisper and Reply boxes for the character you have " +
                       "selected.",
                Commands = "tell - send a private message to a character.\n" +
                           "whisper - send a private message that is not a reply.\n" +
                           "r (replypriv) - reply to the last private message.",
            },
            new HelpEntry
            {
                Topic = "Party and social",
                Title = "Friends and the ignore list",
                Body = "Friend keeps the list of characters you have marked as " +
                       "friends. Ignore keeps the list you have muted. The Social " +
                       "screen shows both.",
                Commands = "friend (friends) - manage friends.\n" +
                           "ignore - manage the ignore list.",
            },
            new HelpEntry
            {
                Topic = "Party and social",
                Title = "Guilds and sects",
                Body = "Guild reads out your guild membership, and Sect your sect " +
                       "membership.",
                Commands = "guild - view or manage your guild membership.\n" +
                           "sect - view or manage your sect membership.",
            },
            new HelpEntry
            {
                Topic = "Party and social",
                Title = "Channels",
                Body = "Broadcast lists the numbered channels, joins one and leaves " +
                       "it.",
                Commands = "broadcast (chan, channel) - list, join or leave a broadcast channel.",
            },
            new HelpEntry
            {
                Topic = "Party and social",
                Title = "The player directory",
                Body = "Players lists characters including the ones who are not " +
                       "online, so you can look up somebody you met yesterday.",
                Commands = "players (directory) - the player directory, including offline characters.",
            },

            // ── Map and navigation ─────────────────────────────────────────────
            new HelpEntry
            {
                Topic = "Map and navigation",
                Title = "Your map",
                Body = "Map shows the map you have discovered for yourself. The Map " +
                       "screen draws the same knowledge, adds the room entities the " +
                       "server publishes, and lets you move the view and fit the whole " +
                       "realm.",
                Commands = "map (worldmap) - show your own map knowledge.",
            },
            new HelpEntry
            {
                Topic = "Map and navigation",
                Title = "The Tools screen",
                Body = "The Tools screen is a working surface rather than a list of " +
                       "links. It carries Directional Movement, the Area Map, Room " +
                       "Information, Who Here, the Game Clock and Exits, each of which " +
                       "is fed by the live session.",
            },
            new HelpEntry
            {
                Topic = "Map and navigation",
                Title = "The utility commands",
                Body = "The Tools screen also carries six one-click utility " +
                       "commands, which send the same command you would type in the " +
                       "terminal.",
                Commands = "who - list who is online.\n" +
                           "where - show your surroundings.\n" +
                           "score - show your character sheet.\n" +
                           "time - show the in-game time.\n" +
                           "help - open the in-game help.\n" +
                           "motd - show the message of the day.",
            },

            // ── Who and online players ─────────────────────────────────────────
            new HelpEntry
            {
                Topic = "Who and online players",
                Title = "Who is online",
                Body = "The Who screen is the roster of every character currently " +
                       "connected, in the order the server puts them in. Each row " +
                       "carries the name, the level, the race, the profession, the " +
                       "guild, the sect and the faction, all as the server publishes " +
                       "them.",
                Commands = "who (doing) - list all characters currently online.",
            },
            new HelpEntry
            {
                Topic = "Who and online players",
                Title = "Finding somebody",
                Body = "The roster can be searched by name and filtered by faction, " +
                       "profession, race and guild. The sort control changes the " +
                       "order between name and level. The pager walks a long roster " +
                       "without ever loading it all at once.",
            },
            new HelpEntry
            {
                Topic = "Who and online players",
                Title = "Acting on somebody you found",
                Body = "Selecting a row opens that character's details on the right, " +
                       "and gives you Tell, Party Invite, Add Friend, Ignore and View " +
                       "Profile, plus quick Tell, Whisper and Reply boxes. " +
                       "Double-clicking a name tries to make that character your " +
                       "target.",
            },
            new HelpEntry
            {
                Topic = "Who and online players",
                Title = "What the roster does not show",
                Body = "The server publishes no room and no location for another " +
                       "character, so the roster cannot tell you where somebody is. " +
                       "The picture in the detail pane is the realm's image of that " +
                       "character's race, not a likeness of the person.",
            },

            // ── Settings and troubleshooting ───────────────────────────────────
            new HelpEntry
            {
                Topic = "Settings and troubleshooting",
                Title = "The settings screen",
                Body = "Settings are stored on this computer and scoped to your " +
                       "account. The screen is in nine sections: General, Account and " +
                       "Character, Server and Connection, Terminal Appearance and Text " +
                       "Colors, Chat and Communication, Sound, Notifications, " +
                       "Accessibility and Interface, and a live preview of the terminal " +
                       "colours. Choose Save to apply, or Reset to Default to put " +
                       "every preference back.",
            },
            new HelpEntry
            {
                Topic = "Settings and troubleshooting",
                Title = "Accessibility",
                Body = "Reduce Visual Effects, Tooltips, Keyboard Navigation, the " +
                       "interface scale and the high-contrast terminal are all under " +
                       "Accessibility and Interface. Keyboard Navigation keeps the game " +
                       "reachable without a mouse.",
            },
            new HelpEntry
            {
                Topic = "Settings and troubleshooting",
                Title = "Notifications",
                Body = "Notifications decide which events raise a message of their " +
                       "own: connecting and disconnecting, private messages, party " +
                       "messages and system messages. The master switch is in the same " +
                       "section as the four per-event switches.",
            },
            new HelpEntry
            {
                Topic = "Settings and troubleshooting",
                Title = "The terminal's appearance",
                Body = "Terminal Appearance and Text Colors sets the font, the size, " +
                       "the bold and letter spacing, the line spacing, the timestamp " +
                       "format, the scrollback limit, the background and the colour of " +
                       "every message kind. The preview at the foot of the screen shows " +
                       "the result as you change it.",
            },
            new HelpEntry
            {
                Topic = "Settings and troubleshooting",
                Title = "If the client says it is not connected",
                Body = "The client only sends commands while a session is up. Check " +
                       "the Session readout in the header, and that the account name " +
                       "and password are right. The Connect button in the header " +
                       "starts a session.",
            },
            new HelpEntry
            {
                Topic = "Settings and troubleshooting",
                Title = "If a command fails",
                Body = "The server refuses a command for a reason, and the client " +
                       "shows that reason. A command that needs a target will say so, a " +
                       "spell will say which cost, cooldown or readiness stopped it, " +
                       "and a command that is not available will say that too.",
            },
            new HelpEntry
            {
                Topic = "Settings and troubleshooting",
                Title = "If the roster looks out of date",
                Body = "The roster is refreshed when you connect and on a timer while " +
                       "the session is up. The Players Online count in the header comes " +
                       "from the same snapshot, so the two always agree.",
            },
            new HelpEntry
            {
                Topic = "Settings and troubleshooting",
                Title = "If a private message does not arrive",
                Body = "Check the Notifications section: private messages can be " +
                       "switched off there. The message itself, if the server sent it, " +
                       "is still in the terminal.",
            },
        };
    }

    /// <summary>
    /// Converts a hex colour ( <c>#RRGGBB</c> or <c>#AARRGGBB</c> ) to a
    /// <see cref="SolidColorBrush"/>. Returns a fallback on an invalid string.
    /// </summary>
    public sealed class HexToBrushConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Built once for the type and shared by every conversion that cannot produce a colour.
        /// Every such failure therefore returns the same brush instance rather than a new one.
        /// </summary>
        private static readonly SolidColorBrush Fallback =
            new((Color)ColorConverter.ConvertFromString("#E0E0E0"));

        /// <summary>
        /// Called by WPF bindings to turn a bound value into a brush. It has no failure path that
        /// reaches the binding: every bad input ends in the fallback brush.
        /// </summary>
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A value that is not a string, including null and boxed numbers, and a string that is
            // empty or only whitespace, returns the fallback without any parsing.
            if (value is not string hex || string.IsNullOrWhiteSpace(hex))
                return Fallback;
            // ColorConverter.ConvertFromString throws on text it cannot parse, such as "#GG0000".
            // The try block turns that exception into the fallback instead of letting it escape
            // into the binding.
            try
            {
                // The input is trimmed first, so " #FF0000 " parses the same as "#FF0000". WPF's
                // ColorConverter also accepts forms the summary does not list, such as named
                // colours and short hex. A new brush is created for each successful call.
                return new SolidColorBrush(
                    (Color)ColorConverter.ConvertFromString(hex.Trim()));
            }
            catch
            {
                // The catch-all covers any exception from parsing, not only format errors. Any
                // string that cannot be parsed yields the fallback.
                return Fallback;
            }
        }

        /// <summary>
        /// Conversion is one-way. A binding that tries to write a brush back to its source hits
        /// this NotSupportedException, so this converter only suits one-way bindings.
        /// </summary>
        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
            => throw new NotSupportedException();
    }
}
