/*
 * Sets up the journal screen for the current profile's journal, with arrow buttons that page
 * through the Story tab and buttons that switch between the Story and Goals tabs. Start picks the
 * first tab and page, wires the handlers and sets the background picture, which is shown on Goals
 * and hidden on Story. DoUpdate re-enables or disables the buttons each frame from the tab and
 * page position. The goals-page handler is kept in a field so that OnLeave can unsubscribe that
 * same delegate.
 */
using UnityEngine;

public class JournalScreen : Screen
{
    Button m_lButton;
    Button m_rButton;
    Button m_gButton;
    Button m_sButton;
    Button m_ExitButton;
    System.Action m_onGoalsPage;
    public JournalScreen()
    {
    }

    public override void Start ()
    {
        // The tutorial window is created before base.Start, and its journal step runs only after
        // the page is shown at the end of Start.
        if (GameState.Has("tutorial_diary_load"))
        {
            Tutorial.ClearActiveResponders();
            Tutorial.SetCurrent(TutorialWindow.Create(this));
        }

        base.Start ();

        // Keeps the screen's x and y and sets only its depth to -8000.
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, -8000);

        m_lButton = this.GetComponentInChild<Button>("left_button");
        m_rButton = this.GetComponentInChild<Button>("right_button");
        m_gButton = this.GetComponentInChild<Button>("goals_button");
        m_sButton = this.GetComponentInChild<Button>("story_button");

        m_lButton.onMouseClick += (a) => {
            // Prev reports whether the page changed, and the page is redrawn only in that case.
            if (Profiles.current.journal.Prev())
            {
                Profiles.current.journal.ShowPage(Profiles.current.journal.CurrentTab, gameObject);
            }
        };

        m_rButton.onMouseClick += (a) => {
            if (Profiles.current.journal.Next())
            {
                Profiles.current.journal.ShowPage(Profiles.current.journal.CurrentTab, gameObject);
            }
        };

        m_gButton.onMouseClick += (a) => {

            // A click is ignored when Goals is already shown or there are no goals.
            if (Profiles.current.journal.CurrentTab != Journal.TabType.Goals && Profiles.current.journal.GoalsCount > 0)
            {
                Profiles.current.journal.CurrentTab = Journal.TabType.Goals;
                Profiles.current.journal.ShowPage(Profiles.current.journal.CurrentTab, gameObject);
                  
                this.GetObject<Sprite>("bgpicture").visible = true;
            }
        };

        m_sButton.onMouseClick += (a) => {

            if (Profiles.current.journal.CurrentTab != Journal.TabType.Story && Profiles.current.journal.PagesCount > 0)
            {
                Profiles.current.journal.CurrentTab = Journal.TabType.Story;
                Profiles.current.journal.ShowPage(Profiles.current.journal.CurrentTab, gameObject);

                this.GetObject<Sprite>("bgpicture").visible = false;
            }
        };

        m_ExitButton = gameObject.GetComponentInChild<Button>("exit_button");
        m_ExitButton.onMouseClick += (btn) => {
            // Mouse input is ignored after the pop so that a second click cannot pop the stack
            // again.
            screenStack.Pop();
            m_ExitButton.ignoreMouse = true;
            
        };

        // Story is the default tab, and Goals is used when no pages exist. When news is flagged,
        // the view jumps to the newest page and clears the flag, so the jump happens only once.
        Profiles.current.journal.CurrentTab = Journal.TabType.Story;
        if (Profiles.current.journal.PagesCount == 0)
        {
            Profiles.current.journal.CurrentTab = Journal.TabType.Goals;
        }
        else if (Profiles.current.journal.NowNews)
        {
            Profiles.current.journal.GoToPage(Profiles.current.journal.PagesCount - 1);
            Profiles.current.journal.NowNews = false;
        }
        Profiles.current.journal.ShowPage(Profiles.current.journal.CurrentTab, gameObject);

        if (Profiles.current.journal.CurrentTab == Journal.TabType.Story)
        {
            this.GetObject<Sprite>("bgpicture").visible = false;
        }
        else
        {
            this.GetObject<Sprite>("bgpicture").visible = true;
        }

        // The picture is hidden whenever the journal raises OnGoalsPage.
        m_onGoalsPage = () => {
            this.GetObject<Sprite>("bgpicture").visible = false;
        };
        Journal.OnGoalsPage += m_onGoalsPage;
        
        if (GameState.Has("tutorial_diary_load"))
        {
            Tutorial.Journal();
        }
    }

    public override void OnLeave()
    {
        base.OnLeave();
        Journal.OnGoalsPage -= m_onGoalsPage;
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        // On Goals both arrows are off and the story button keeps its last state.
        if (Profiles.current.journal.CurrentTab == Journal.TabType.Goals)
        {
            m_rButton.Disable();
            m_lButton.Disable();
            
            return;
        }

        if (Profiles.current.journal.PagesCount < 1)
        {
            m_sButton.Disable();
            m_rButton.Disable();
            m_lButton.Disable();
        }
        else
        {
            m_sButton.Enable();
        }

        // Example with 3 pages: page 0 has left off and right on, page 1 has both on, and page 2
        // falls to the last branch with right off. With one page, page 0 equals PagesCount - 1, so
        // both are off.
        if (Profiles.current.journal.CurrentPage == 0)
        {
            if (Profiles.current.journal.CurrentPage == Profiles.current.journal.PagesCount - 1)
            {
                m_rButton.Disable();
            }
            else 
            {
                m_rButton.Enable();
            }

            m_lButton.Disable();
        }
        else if (Profiles.current.journal.CurrentPage > -1 && Profiles.current.journal.CurrentPage < Profiles.current.journal.PagesCount - 1)
        {
            m_rButton.Enable();
            m_lButton.Enable();
        }
        else 
        {
            m_rButton.Disable();
            m_lButton.Enable();
        }
    }
}
