/*
 * Runs the main menu. Awake wires the buttons, starts background video and music, and gives the
 * five sign animations random durations and start times. Start hides the game panels, blocks
 * buttons for half a second, and handles the collector's edition chain unlock. It then reports
 * corrupt profiles one dialog at a time before offering to create a profile, and subscribes to
 * profile notifications that OnDestroy removes. Play goes through a replay confirmation and a mode
 * choice before starting "00_intro".
 */
using System;
using UnityEngine;

public class MainMenuScreen : Screen
{
    [SerializeField]private Button m_playButton;
    [SerializeField]private Button m_optionsButton;
    [SerializeField]private Button m_exitButton;
    [SerializeField]private Button m_btnProfile;
    [SerializeField]private Button m_creditsButton;
    [SerializeField]private Button m_extrasButton;
    [SerializeField]private Button m_btnMoreInfo;
    [SerializeField]private Sprite m_background;
    [SerializeField]private TextMesh m_playerName;
    [SerializeField]private CompositionSequence m_sign1Anim;
    [SerializeField]private CompositionSequence m_sign2Anim;
    [SerializeField]private CompositionSequence m_sign3Anim;
    [SerializeField]private CompositionSequence m_sign4Anim;
    [SerializeField]private CompositionSequence m_sign5Anim;
    [SerializeField]private Sprite m_chain_anim;
    [SerializeField]private Sprite m_ceTitle;

    public MainMenuScreen()
    {
    }

    public override void Awake()
    {
        base.Awake();

        m_playButton.onMouseClick += OnPlayButton;
        m_exitButton.onMouseClick += OnExitButton;
        m_optionsButton.onMouseClick += OnOptionsButton;
        m_extrasButton.onMouseClick += OnExtrasButton;

        // The extras button shows only in collector's edition or reseller builds.
        if (!App.COLLECTORS_EDITION && !App.RESELLER)
        {
            m_extrasButton.Hide();
        }

        m_btnProfile.onMouseClick += (btnProfile) => {
            App.LoadScreen("profiles");
        };

        if (Profiles.current != null)
        {
            m_playerName.text = Profiles.current.name;
        }

        AudioSystem.PlayInternoise("common/menu_internoise");
        AudioSystem.PlayMusic("mayak_killer_2");

        m_background.PlayVideo(true);

        // Each sign gets its own 10-15 second duration and a start offset, so the signs do not
        // move together.
        m_sign1Anim.duration = Randomizer.Float(10, 15);
        m_sign2Anim.duration = Randomizer.Float(10, 15);
        m_sign3Anim.duration = Randomizer.Float(10, 15);
        m_sign4Anim.duration = Randomizer.Float(10, 15);
        m_sign5Anim.duration = Randomizer.Float(10, 15);

        m_sign1Anim.PlayAt(Randomizer.Float(1, 3));
        m_sign2Anim.PlayAt(Randomizer.Float(2, 6));
        m_sign3Anim.PlayAt(Randomizer.Float(3, 7));
        m_sign4Anim.PlayAt(Randomizer.Float(5, 10));
        m_sign5Anim.PlayAt(Randomizer.Float(5, 10));

        m_creditsButton.onMouseClick += OnCreditsButton;
    }

    public override void Start()
    {
        base.Start();

        GenericPanel<InventoryPanel>.Hide();
        GenericPanel<HiddenObjectPanel>.Hide();
        GenericPanel<MinigamePanel>.Hide();
        // MovieFadeOut runs only when HideDynamically returns false.
        if (!IngamePanel.HideDynamically())
        {
            IngamePanel.MovieFadeOut();
        }

        // All buttons ignore the mouse for the first 0.5 seconds after Start.
        SetButtonState(true);
        AddTimer(0.5f, (t) => {
            SetButtonState(false);
        });

        if (!App.COLLECTORS_EDITION)
        {
            m_ceTitle.Hide();
        }

        if (Profiles.current != null)
        {
            // For a collector's edition profile that finished the standard game, the unlock runs
            // once. After 1 s a message is shown, and 1 s after it closes the chain animation
            // plays. The flag is set as soon as the dialog is shown.
            if (GameState.Has("STANDART_GAME_HAS_COMPLETE") && App.COLLECTORS_EDITION)
            {
                if (!GameState.Has("EXTRA_BUTTON_HAS_UNLOCKED"))
                {
                    AddTimer(1f, (a) => {
                        MessageDialog.DoShow(
                            "message_dialog", 
                            Localization.GetString("standart_game_finished", "common"), 
                            (c) => {
                                AddTimer(1f, (b) => {
                                    m_chain_anim.PlayAnimation(ChangeType.StartToEnd);
                                    m_chain_anim.ignoreMouse = true;
                                });
                        },
                        9);

                        GameState.Set("EXTRA_BUTTON_HAS_UNLOCKED", true);
                    });
                }
                else
                {
                    // Once the extras are unlocked, the chain jumps to its last frame and takes no
                    // clicks.
                    m_chain_anim.frame = m_chain_anim.framesCount - 1;
                    m_chain_anim.ignoreMouse = true;
                }
            }
        }

        // Both paths end in ShowNewProfileDialog, because the corrupt report calls it after its
        // last dialog.
        if (Profiles.corruptProfiles.Count > 0)
        {
            ReportCorruptedProfiles();
        }
        else
        {
            ShowNewProfileDialog();
        }

        Profiles.ApplyCurrent();

        UpdateChain();
        
        // The name is cleared when the last profile is deleted, and the chain is refreshed when a
        // profile is chosen.
        NotificationCenter.AddObserver("LastProfileDelete", (notify) => {
            m_playerName.text = string.Empty;
        });

        NotificationCenter.AddObserver("ProfileChoosed", (n) => {
            UpdateChain();
        });
    }

    void OnPlayButton(MouseResponder button)
    {
        // Buttons stay blocked from here on and are freed only if the player declines to replay.
        SetButtonState(true);
        if (GameState.Has("STANDART_GAME_HAS_COMPLETE"))
        {
             RequestDialog<bool>.DoShow("yesno_dialog", (dialog) => {
                if (dialog.result)
                {
                    // Confirming a replay resets the game state and sets gameType to -1, so
                    // PlayGame asks for the mode again.
                    GameState.Reset();
                    Profiles.current.options.gameType = -1;
                    Profiles.current.lastLevel = string.Empty;
                    Profiles.current.Save();
                    PlayGame();
                }
                else
                {
                    SetButtonState(false);
                }
            }, Localization.GetString("want_play_again", "common"));
        }
        else
        {
            PlayGame();
        }
    }

    private void PlayGame()
    {
        // A gameType of -1 means no mode is chosen yet, and the dialog's result is stored before
        // the game starts.
        if (Profiles.current.options.gameType == -1)
        {
            RequestDialog<int>.DoShow("modeselect", (d) => {
                Profiles.current.options.gameType = d.result;
                App.StartPlaying("00_intro");
            });
        }
        else
        {
            App.StartPlaying("00_intro");
        }
    }

    private void OnCreditsButton(MouseResponder button)
    {
        App.LoadScreen("main_menu_credits");
        // The credits button is blocked for 1 second, and a TimeBomb frees it again.
        m_creditsButton.m_ignoreMouse = true;
        m_creditsButton.gameObject.AddComponent<TimeBomb>().Initialize(1f).OnTime += () => { m_creditsButton.m_ignoreMouse = false; };
    }

    void OnExitButton(MouseResponder button)
    {
        RequestDialog<bool>.DoShow(
            "yesno_dialog", 
            (dialog) => {
                if (dialog.result)
                {
                    m_exitButton.ignoreMouse = true;

                    // Survey and demo builds go to the outro screen instead of quitting.
                    if (App.SURVEY || App.DEMO)
                    {
                        m_screenStack.Clear();
                        App.LoadScreen("outro_screen");
                    }
                    else
                        Application.Quit();
                }
            },
            Localization.GetString("want_to_exit"));
    }

    void OnOptionsButton(MouseResponder button)
    {
        App.LoadScreen("options");
    }

    void OnExtrasButton(MouseResponder button)
    {
        App.LoadLevel("extras");
    }

    public override void OnBecameTop()
    {
        // The name is refreshed on each return to the top, since the profile may have changed
        // meanwhile.
        m_playerName.text = Profiles.current != null ? Profiles.current.name : string.Empty; 
        base.OnBecameTop();
    }
    public override void FadeIn()
    {
        base.FadeIn();
        if (m_playerName != null)
        m_playerName.FadeInOldWay(1, 0.25f);
    }

    public override void FadeOut()
    {
        base.FadeOut();
        if (m_playerName != null)
        m_playerName.FadeOutOldWay(0.25f);
    }

    public override void FadeOut(float from = 1)
    {
        base.FadeOut(from);
        if (m_playerName != null)
        m_playerName.FadeOutOldWay(0.25f);
    }

    public virtual void OnDestroy()
    {
        // Removes all observers registered under these names, not only this screen's.
        NotificationCenter.RemoveAllObserversByNotifiName("LastProfileDelete");
        NotificationCenter.RemoveAllObserversByNotifiName("ProfileChoosed");
    }

    private void SetButtonState(bool isDisable)
    {
        m_playButton.ignoreMouse = isDisable;
        m_optionsButton.ignoreMouse = isDisable;
        m_exitButton.ignoreMouse = isDisable;
        m_btnProfile.ignoreMouse = isDisable;
        m_creditsButton.ignoreMouse = isDisable;
        m_extrasButton.ignoreMouse = isDisable;

        // The chain also stays unclickable while a profile has the extras unlocked.
        m_chain_anim.ignoreMouse = isDisable || (Profiles.current != null && GameState.Has("EXTRA_BUTTON_HAS_UNLOCKED"));
    }

    private void UpdateChain()
    {
        // Without a current profile the chain is reset to frame 0 and made clickable.
        if (Profiles.current != null && GameState.Has("EXTRA_BUTTON_HAS_UNLOCKED"))
        {
            m_chain_anim.frame = m_chain_anim.framesCount - 1;
            m_chain_anim.ignoreMouse = true;
        }
        else
        {
            m_chain_anim.frame = 0;
            m_chain_anim.ignoreMouse = false;
        }
    }

    /// <summary>
    /// Shows one dialog per corrupt profile, in a chain. Each dialog's close callback is the same
    /// delegate, and the last one gets a callback that frees input, asks for a new profile and
    /// clears the list. Example with 2 entries: the dialog for index 0 chains to the next, i
    /// becomes 1, and its close shows index 1 with the final callback.
    /// </summary>
    private void ReportCorruptedProfiles()
    {
        int cnt = Profiles.corruptProfiles.Count;
        int i = 0;

        Action<MessageDialog> showNextCorruptProfile = null;
        showNextCorruptProfile = a => {
            string corruptProfile = Profiles.corruptProfiles[i]; 

            MessageDialog.DoShow(
                "message_dialog", 
                "\"" + corruptProfile  + "\" " + Localization.GetString("PROFILE_CORRUPT", "common"), 
                i == cnt - 1 ? m => {
                    m_inputBlocker.Hide();
                    ShowNewProfileDialog();
                    Profiles.corruptProfiles.Clear();
                } : showNextCorruptProfile,
                9);

            // The increment comes after DoShow, so the check against cnt - 1 uses the index being
            // shown.
            i++;
        };

        // Input stays blocked for the whole chain, and the first dialog appears after 0.5 s.
        m_inputBlocker.Show();

        AddTimer(0.5f, timer => {
            showNextCorruptProfile(null);
        });
    }

    private void ShowNewProfileDialog()
    {
        // A new profile is requested only when none is current, and an empty name adds nothing.
        if (Profiles.current == null)
        {
            m_inputBlocker.Show();

            AddTimer(0.5f, timer => {
                RequestDialog<string>.DoShow("newProfile", dialog => {
                    m_inputBlocker.Hide();

                    if (dialog.result != string.Empty)
                    {
                        Profiles.AddProfile(dialog.result, true);
                        Profiles.Save();
                    }
                }, null, true);
            });
        }
        else
        {
            m_playerName.text = Profiles.current.name;
            // Copies the current screen mode into the profile's options.
            Profiles.current.options.fullScreen = UnityEngine.Screen.fullScreen;
        }
    }
}
