/*
 * Builds the group feature's screens and popups in code. RegisterResources registers four screens
 * under Screens/ names, each made by Prefabs.ScreenPrefab with a set-up callback that wires the
 * screen's private fields and button handlers by name through Inspector. The public popup builders
 * each return one popup component for the PopupManager's list. They all go through the private
 * Popup helper, which adds the script, sets its PopupType before the callback runs, and gives the
 * object ease-in and ease-out transitions. Field and method names are passed as strings, so they
 * must match the target scripts' members exactly.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>The group screens the front end loads by name, and the group popups.</summary>
public static class GroupPrefabs
{
    public static void RegisterResources()
    {
        // The status-check screen's spinner gets its own ease-in and ease-out transitions,
        // separate from the screen's, and is stored in m_spinner.
        Resources.Register("Screens/GroupStatusCheck", Prefabs.ScreenPrefab<GroupStatusCheck>("GroupStatusCheck", screen =>
        {
            GameObject spinner = Inspector.Child(screen.transform, "Spinner");
            Inspector.Transition(spinner, Transition.Type.EaseIn, 0.25f, false);
            Inspector.Transition(spinner, Transition.Type.EaseOut, 0.25f, false);
            Inspector.Set(screen, "m_spinner", spinner);
        }));
        // The private GroupScreen method below is passed as the set-up callback, since its wiring
        // is too long for a lambda.
        Resources.Register("Screens/GroupScreen", Prefabs.ScreenPrefab<GroupScreen>("GroupScreen", GroupScreen));
        // Confirm and Cancel go into m_buttons in that order, and each Button also calls its named
        // handler on the screen.
        Resources.Register("Screens/LeaveGroup", Prefabs.ScreenPrefab<ConfirmLeaveGroup>("LeaveGroup", screen => Inspector.Set(screen, "m_buttons", new Button[]
        {
            Inspector.Button(screen.transform, "Confirm", screen, "OnConfirmSelected"),
            Inspector.Button(screen.transform, "Cancel", screen, "OnCancelSelected"),
        })));
        Resources.Register("Screens/LeftGroup", Prefabs.ScreenPrefab<LeftGroup>("LeftGroup", screen =>
            Inspector.Set(screen, "m_buttons", new Button[] { Inspector.Button(screen.transform, "OK", screen, "OnOKSelected") })));
    }

    private static void GroupScreen(GroupScreen screen)
    {
        // Each field name minus its two-character m_ prefix is the child's name: m_groupName looks
        // up a child named groupName, and m_memberCount one named memberCount.
        foreach (string text in new[] { "m_groupName", "m_groupArea", "m_groupLevel", "m_groupWins", "m_memberCount" })
        {
            Inspector.Set(screen, text, Inspector.Child<TextMeshProUGUI>(screen.transform, text.Substring(2)));
        }
        // The three lists are stored as Transforms, the parents that rows are placed under.
        Inspector.Set(screen, "m_memberList", Inspector.Child(screen.transform, "Members").transform);
        Inspector.Set(screen, "m_leaderboardList", Inspector.Child(screen.transform, "Leaderboard").transform);
        Inspector.Set(screen, "m_challengeList", Inspector.Child(screen.transform, "Challenges").transform);
        // The member row has no script, so Child is called here only for its effect on the row and
        // its results are kept nowhere.
        Inspector.Set(screen, "m_memberRowPrefab", StandInEngine.Prefab("MemberRow", go =>
        {
            Inspector.Child<TextMeshProUGUI>(go.transform, "Name");
            Inspector.Child<Button>(go.transform, "Remove");
        }, typeof(RectTransform)));
        // The field holds the row's LeaderboardEntry component rather than the GameObject;
        // GetComponent at the end picks the one added in the callback.
        Inspector.Set(screen, "m_leaderboardEntryPrefab", StandInEngine.Prefab("LeaderboardEntry", go =>
        {
            // The background Image is added to the row root itself, while the texts come from
            // named children.
            LeaderboardEntry entry = go.AddComponent<LeaderboardEntry>();
            Inspector.Set(entry, "m_backgroundImage", go.AddComponent<Image>());
            Inspector.Set(entry, "m_rankText", Inspector.Child<TextMeshProUGUI>(go.transform, "Rank"));
            Inspector.Set(entry, "m_nameText", Inspector.Child<TextMeshProUGUI>(go.transform, "Name"));
            // m_levelText takes an array, here holding a single text.
            Inspector.Set(entry, "m_levelText", new TextMeshProUGUI[] { Inspector.Child<TextMeshProUGUI>(go.transform, "Level") });
            Inspector.Set(entry, "m_numDiscsText", Inspector.Child<TextMeshProUGUI>(go.transform, "Wins"));
            Inspector.Set(entry, "m_thisPlayerEntryColour", new Color(1f, 0.8f, 0.2f));
            Inspector.Set(entry, "m_groupObjects", new GameObject[0]);
            Inspector.Set(entry, "m_individualObjects", new GameObject[0]);
        }, typeof(RectTransform)).GetComponent<LeaderboardEntry>());
        // The Accept and Cancel buttons call the notification row's own handlers, not the
        // screen's.
        Inspector.Set(screen, "m_challengePrefab", StandInEngine.Prefab("ChallengeNotification", go =>
        {
            ChallengeNotification row = go.AddComponent<ChallengeNotification>();
            Inspector.Set(row, "m_content", Inspector.Child<TextMeshProUGUI>(go.transform, "Message"));
            Inspector.Set(row, "m_acceptButton", Inspector.Button(go.transform, "AcceptChallenge", row, "OnAcceptPressed"));
            Inspector.Set(row, "m_cancelButton", Inspector.Button(go.transform, "CancelChallenge", row, "OnCancelPressed"));
            Inspector.Set(row, "m_spinner", Inspector.Child(go.transform, "Spinner"));
        }, typeof(RectTransform)).GetComponent<ChallengeNotification>());
        // Back passes the string TitleScreen as the argument of RequestScreenChange, while
        // Challenge and Leave call their handlers with no argument.
        Inspector.Set(screen, "m_buttons", new Button[]
        {
            Inspector.Button(screen.transform, "Challenge", screen, "OnChallengePressed"),
            Inspector.Button(screen.transform, "Leave", screen, "OnLeaveGroupPressed"),
            Inspector.Button(screen.transform, "Back", screen, "RequestScreenChange", "TitleScreen"),
        });
    }

    public static Popup CreateOrJoinGroup()
    {
        // Only the three buttons are wired; none of them is stored in a field.
        return Popup<CreateOrJoinGroupPopup>(PopupType.CreateOrJoinGroup, popup =>
        {
            Inspector.Button(popup.transform, "Create", popup, "OnCreate");
            Inspector.Button(popup.transform, "Join", popup, "OnJoin");
            Inspector.Button(popup.transform, "Cancel", popup, "OnCancel");
        });
    }

    public static Popup CreateGroup()
    {
        return Popup<CreateGroupPopup>(PopupType.CreateGroup, popup =>
        {
            // The name field reports every edit to OnGroupNameEntered through a persistent
            // listener.
            TMP_InputField name = Inspector.Child<TMP_InputField>(popup.transform, "Name");
            name.onValueChanged.AddPersistentListener(popup, "OnGroupNameEntered");
            Inspector.Set(popup, "m_groupNameText", name);
            TMP_Dropdown location = Inspector.Child<TMP_Dropdown>(popup.transform, "Location");
            // The caption text is assigned before the fields are set, so the dropdown's caption
            // and m_countryText are the same object.
            location.captionText = Inspector.Child<TextMeshProUGUI>(location.transform, "Country");
            Inspector.Set(popup, "m_locationDropdown", location);
            // The dropdown's caption and the privacy toggle's label.
            Inspector.Set(popup, "m_countryText", location.captionText);
            TextMeshProUGUI privacy = Inspector.Child<TextMeshProUGUI>(popup.transform, "Privacy");
            // The privacy label starts as OPEN.
            privacy.text = "OPEN";
            Inspector.Set(popup, "m_privacyText", privacy);
            // Only the Create button is kept, in m_createButton; Cancel is wired but not stored.
            Inspector.Set(popup, "m_createButton", Inspector.Button(popup.transform, "Create", popup, "OnCreateGroup"));
            Inspector.Button(popup.transform, "Cancel", popup, "OnCancelPressed");
        });
    }

    public static Popup CreateSuccess()
    {
        return Popup<CreateSuccessPopup>(PopupType.CreateGroupSuccess, popup => Inspector.Button(popup.transform, "OK", popup, "UserDismissedButtonHandler"));
    }

    public static Popup GroupAuthenticate()
    {
        return Popup<GroupAuthenticatePopup>(PopupType.GroupAuthenticate, popup =>
        {
            // SignIn maps to OnAccept and Cancel to OnReject.
            Inspector.Button(popup.transform, "SignIn", popup, "OnAccept");
            Inspector.Button(popup.transform, "Cancel", popup, "OnReject");
        });
    }

    public static Popup JoinGroup()
    {
        return Popup<JoinGroupPopup>(PopupType.JoinGroup, popup =>
        {
            // Group rows are placed under the Groups child's Transform.
            Inspector.Set(popup, "m_groupList", Inspector.Child(popup.transform, "Groups").transform);
            // A row: the button is the row itself, named after its group when listed.
            Inspector.Set(popup, "m_groupEntryPrefab", StandInEngine.Prefab("GroupListEntry", go =>
            {
                GroupListEntry entry = go.AddComponent<GroupListEntry>();
                // The same prefix rule applies here: m_groupRankText reads the child named
                // groupRankText.
                foreach (string text in new[] { "m_groupNameText", "m_memberCountText", "m_numberOfWinsText", "m_groupLevelText", "m_groupRankText" })
                {
                    Inspector.Set(entry, text, Inspector.Child<TextMeshProUGUI>(go.transform, text.Substring(2)));
                }
                // The available-text colour is given as a hex string.
                Inspector.Set(entry, "m_textColourAvailable", "#40FF40");
                // GetComponent finds a Button because typeof(Button) is among the types passed to
                // Prefab below, not because of AddComponent; its click goes to the entry's
                // OnClicked.
                go.GetComponent<Button>().onClick.AddPersistentListener(entry, "OnClicked");
            }, typeof(RectTransform), typeof(Button)).GetComponent<GroupListEntry>());
            Inspector.Button(popup.transform, "Cancel", popup, "OnCancel");
        });
    }

    public static Popup JoinSuccess()
    {
        return Popup<JoinSuccessPopup>(PopupType.JoinGroupSuccess, popup => Inspector.Button(popup.transform, "OK", popup, "UserDismissedButtonHandler"));
    }

    public static Popup ConfirmMemberAction()
    {
        return Popup<ConfirmMemberActionPopup>(PopupType.ConfirmGroupMemberAction, popup =>
        {
            // The Title and Message children fill the two text fields.
            Inspector.Set(popup, "m_titleText", Inspector.Child<TextMeshProUGUI>(popup.transform, "Title"));
            Inspector.Set(popup, "m_messageText", Inspector.Child<TextMeshProUGUI>(popup.transform, "Message"));
            Inspector.Button(popup.transform, "Confirm", popup, "OnConfirm");
            Inspector.Button(popup.transform, "Cancel", popup, "OnCancel");
        });
    }

    public static Popup Challenge()
    {
        return Popup<ChallengePopup>(PopupType.Challenge, popup =>
        {
            // The input field and its default text are set separately; the default is a fixed
            // string.
            Inspector.Set(popup, "m_inputField", Inspector.Child<TMP_InputField>(popup.transform, "Message"));
            Inspector.Set(popup, "m_defaultText", "Who's up for a battle?");
            Inspector.Button(popup.transform, "Send", popup, "OnChallengePressed");
            Inspector.Button(popup.transform, "Cancel", popup, "OnCancelPressed");
        });
    }

    /// <summary>
    /// Type is assigned before setUp, so the callback already sees the popup's PopupType. The
    /// prefab takes T's class name, for example JoinGroupPopup, and the transitions are added last.
    /// </summary>
    private static T Popup<T>(PopupType type, System.Action<T> setUp) where T : Popup
    {
        return StandInEngine.Prefab(typeof(T).Name, go =>
        {
            T popup = go.AddComponent<T>();
            popup.Type = type;
            setUp(popup);
            Inspector.Transition(go, Transition.Type.EaseIn, 0.25f);
            Inspector.Transition(go, Transition.Type.EaseOut, 0.25f);
        }, typeof(RectTransform)).GetComponent<T>();
    }
}
